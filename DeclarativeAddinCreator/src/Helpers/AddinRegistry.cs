using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.CommandBars;

namespace DeclarativeAddinCreator.Helpers
{
    /// <summary>
    /// Provides static resources to other assemblies when ran
    /// </summary>
    public static class AddinRegistry
    {
        /// <summary>
        /// Keyed by full command name; re-registering the same name replaces the earlier action.
        /// </summary>
        private static Dictionary<string, AddinActionBase> map = new Dictionary<string, AddinActionBase>();

        /// <summary>
        /// Assigns an AddinActionBase instance to a button and a command
        /// </summary>
        /// <param name="actionType">Extension of AddinActionBase to be instantieted</param>
        /// <param name="button">Button clicked</param>
        /// <param name="mainCommand">EnvDTE assigned command AddinName.Connect.ActionName</param>
        /// <param name="addinInstance">the instance of the add-in externsion</param>
        /// <param name="appObj">the application instance</param>
        public static void SetRelatedAction(Type actionType, CommandBarButton button, EnvDTE.Command mainCommand, EnvDTE.AddIn addinInstance, EnvDTE80.DTE2 appObj)
        {
            // Needs a public parameterless constructor, or this throws.
            AddinActionBase action = (AddinActionBase)Activator.CreateInstance(actionType);
            action.RelatedButton = button;
            action.AddinInstance = addinInstance;
            action.ApplicationObject = appObj;

            // The command's full name is used, so lookups must pass the same fully qualified name.
            map[mainCommand.Name] = action;
        }

        /// <summary>
        /// Returns the  AddinActionBase inherited instance that is linked to a command
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static AddinActionBase GetActionByName(string commandName)
        {
            // Throws KeyNotFoundException for a command that was never registered.
            return map[commandName];
        }

        /// <summary>
        /// Gets the icons directory
        /// </summary>
        /// <returns></returns>
        public static string GetIconsDirectory()
        {
            // Icons are resolved next to the library assembly, not next to the host process.
            string path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            return path + @"\icons";
        }
    }
}
