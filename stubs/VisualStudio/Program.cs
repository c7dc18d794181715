// Stands in for Visual Studio: loads one add-in the way an .AddIn file names it, and shows its
// command bars in one main window.
using System;
using System.Reflection;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;

namespace VisualStudio
{
    public static class Program
    {
        /// <summary>
        /// VisualStudio.exe ADDIN-ASSEMBLY CONNECT-CLASS
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: VisualStudio.exe ADDIN-ASSEMBLY CONNECT-CLASS");
                return 2;
            }
            object connect = Assembly.LoadFrom(args[0]).CreateInstance(args[1]);
            if (connect == null)
            {
                Console.Error.WriteLine("{0} holds no class {1}", args[0], args[1]);
                return 2;
            }
            IDTExtensibility2 addIn = (IDTExtensibility2)connect;
            Dte dte = new Dte();
            Array custom = new object[0];
            // This stub always connects with ext_cm_UISetup, which Visual Studio passes only on
            // the first start after an add-in is installed; later starts there pass
            // ext_cm_Startup.
            addIn.OnConnection(dte.Proxy, ext_ConnectMode.ext_cm_UISetup, new AddIn(args[1]).Proxy, ref custom);
            addIn.OnStartupComplete(ref custom);
            Application.Run(new MainWindow(dte, addIn, (IDTCommandTarget)connect));
            return 0;
        }
    }

    /// <summary>
    /// One tool strip for each visible command bar; a click runs the control's command through the
    /// add-in's QueryStatus and Exec.
    /// </summary>
    public class MainWindow : Form
    {
        private readonly IDTExtensibility2 addIn;
        private readonly IDTCommandTarget commandTarget;

        public MainWindow(Dte dte, IDTExtensibility2 addIn, IDTCommandTarget commandTarget)
        {
            this.addIn = addIn;
            this.commandTarget = commandTarget;
            Text = "Visual Studio (stand-in)";
            Width = 1250;
            Height = 300;
            foreach (Bar bar in dte.Bars)
            {
                if (!bar.Visible)
                    continue;
                ToolStrip strip = new ToolStrip { Name = bar.Name, Dock = DockStyle.Top };
                AddItems(strip.Items, bar);
                Controls.Add(strip);
                strip.BringToFront();
            }
        }

        private void AddItems(ToolStripItemCollection items, Bar bar)
        {
            foreach (BarControl control in bar.All)
            {
                if (control.BeginGroup)
                    items.Add(new ToolStripSeparator());
                if (control.PopupBar != null)
                {
                    ToolStripDropDownButton dropDown = new ToolStripDropDownButton(control.Caption);
                    AddItems(dropDown.DropDownItems, control.PopupBar);
                    items.Add(dropDown);
                    continue;
                }
                Command command = control.Command;
                ToolStripItem item = items.Add(control.Caption);
                item.ToolTipText = control.TooltipText;
                item.Click += (sender, e) => Run(command.Name);
            }
        }

        private void Run(string commandName)
        {
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object commandText = null;
            commandTarget.QueryStatus(commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
            // A command without the Enabled flag is skipped silently on click, whereas Visual
            // Studio shows such an item greyed out.
            if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
                return;
            object varIn = null;
            object varOut = null;
            bool handled = false;
            commandTarget.Exec(commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Array custom = new object[0];
            addIn.OnBeginShutdown(ref custom);
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            base.OnFormClosed(e);
        }
    }
}
