/*
 * Serves as the Visual Studio add-in entry point. The host calls OnConnection, which keeps the
 * DTE2 and AddIn objects. In UI setup mode it also declares a toolbar layout that AddinReflector
 * turns into buttons. When one of those commands runs, the host calls QueryStatus and Exec, and
 * Exec routes the command name to an action object taken from AddinRegistry.
 */
namespace MelneVel.AttachToLazy
{
    using System;
    using DeclarativeAddinCreator;
    using DeclarativeAddinCreator.Helpers;
    using EnvDTE;
    using EnvDTE80;
    using global::MelneVel.AttachToLazy.CustomActions;
    using Extensibility;
    using System.Windows.Forms;

    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        private const string ToolbarName = "AttachToLazy";
        /// <summary>
        /// Assigned in OnConnection on every connect mode; the action objects read the host through
        /// the context built from it.
        /// </summary>
        private DTE2 applicationObject;
        private AddIn addInInstance;

        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            // Every command, whatever its name or the text asked for, is reported as supported and
            // enabled.
            status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
        }

        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            handled = false;
            // Only the default execute option runs an action; any other option leaves handled
            // false.
            if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                // The command name is mapped back to its action; handled becomes true only after
                // Execute returns without throwing.
                AddinActionBase action = AddinRegistry.GetActionByName(commandName);
                action.Execute();

                handled = true;
            }
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            // Stored before the mode check, so the host objects are kept for every connect mode,
            // not just UI setup.
            applicationObject = (DTE2)application;
            addInInstance = (AddIn)addInInst;
            if (connectMode == ext_ConnectMode.ext_cm_UISetup)
            {
                try
                {
                    Microsoft.VisualStudio.CommandBars.CommandBars commandBars = (Microsoft.VisualStudio.CommandBars.CommandBars)applicationObject.CommandBars;
                    Commands2 commands = (Commands2)applicationObject.Commands;

                    AddinCreatorContext context = new AddinCreatorContext(
                        applicationObject,
                        addInInstance,
                        commands,
                        commandBars); 

                    ButtonLocationConfigurator locationConfigurator = new ButtonLocationConfigurator();
                    // Buttons are declared under the AttachToProcess command bar in this chain
                    // order; only OptionsAction asks for icon and caption, the others use
                    // PlaceButton's default visuals.
                    locationConfigurator
                        .UnderCommandBar("AttachToProcess")
                        .PlaceButton<AttachManagedAction>()
                        .PlaceButton<AttachNativeAction>()
                        .PlaceButton<AttachNativeAndManagedAction>()
                        .PlaceButton<WaitAndAttachManagedAction>()
                        .PlaceButton<WaitAndAttachNativeAction>()
                        .PlaceButton<WaitAndAttachNativeAndManagedAction>()
                        .PlaceButton<OptionsAction>(ButtonVisuals.IconAndCaption);
                    
                    AddinReflector.LoadButtonsByConfiguration(locationConfigurator, context);
                }
                catch(Exception e)
                {
                    // Shows the message, stack trace and source in one box, then rethrows so the
                    // host still sees the failure.
                    MessageBox.Show(e.Message + " " + e.StackTrace + " "+ e.Source);
                    throw;
                }
            }

        }
        
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            if (disconnectMode == ext_DisconnectMode.ext_dm_UserClosed)
            {
            }
        }
        
        public void OnAddInsUpdate(ref Array custom)
        {

        }
        public void OnStartupComplete(ref Array custom)
        {
        }
        
        public void OnBeginShutdown(ref Array custom)
        {
        }
        
    }
}
