using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;
using VisualStudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AttachToLazy.Tests
{
    /// <summary>
    /// One Connect class loaded into its own stand-in host, as the host loads it, once for the
    /// whole run: the add-in's ActionsHelper keeps the first application object that it is handed.
    /// </summary>
    public sealed class LoadedAddIn
    {
        private static readonly Dictionary<Type, LoadedAddIn> loaded = new Dictionary<Type, LoadedAddIn>();

        private readonly IDTCommandTarget commandTarget;
        private readonly string progId;

        private LoadedAddIn(Type connectType)
        {
            progId = connectType.FullName;
            object connect = Activator.CreateInstance(connectType);
            Array custom = new object[0];
            ((IDTExtensibility2)connect).OnConnection(Host.Proxy, ext_ConnectMode.ext_cm_UISetup, new VisualStudio.AddIn(progId).Proxy, ref custom);
            commandTarget = (IDTCommandTarget)connect;
            Helper = connectType.Assembly.GetType(connectType.Namespace + ".CustomActions.ActionsHelper")
                .GetMethod("GetInstance").Invoke(null, new object[] { Ide });
        }

        public static LoadedAddIn Of(Type connectType)
        {
            if (!loaded.ContainsKey(connectType))
                loaded[connectType] = new LoadedAddIn(connectType);
            return loaded[connectType];
        }

        public Dte Host { get; } = new Dte();

        public DTE2 Ide
        {
            get { return (DTE2)Host.Proxy; }
        }

        /// <summary>
        /// The version's ActionsHelper, which reads and saves the user settings.
        /// </summary>
        public dynamic Helper { get; }

        public CommandBar Bar
        {
            get { return ((CommandBars)Ide.CommandBars)["AttachToProcess"]; }
        }

        public vsCommandStatus QueryStatus(string action)
        {
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object commandText = null;
            commandTarget.QueryStatus(progId + "." + action, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
            return status;
        }

        /// <summary>
        /// Runs a command as the host does. A WinForms timer hands a modal form that it opens to
        /// onDialog, or closes it when it is a message box; the message box's text is returned.
        /// </summary>
        public string Press(string action, Action<Form> onDialog = null)
        {
            string message = null;
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    if (onDialog != null)
                    {
                        onDialog(dialog);
                        return;
                    }
                    // Mono's message box keeps its text in this field only.
                    message = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
                    dialog.Close();
                };
                timer.Start();
                object varIn = null;
                object varOut = null;
                bool handled = false;
                commandTarget.Exec(progId + "." + action, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
                Assert.True(handled);
            }
            return message;
        }

        public int TimesAttached(string processName)
        {
            return Ide.Debugger.DebuggedProcesses.Cast<EnvDTE.Process>().Count(p => p.Name == processName);
        }
    }
}
