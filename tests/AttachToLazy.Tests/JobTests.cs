using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualStudio.CommandBars;
using Xunit;

namespace AttachToLazy.Tests
{
    /// <summary>
    /// Each job of the add-in, pressed through Connect.Exec in the stand-in host, for both versions.
    /// Every test puts back the settings it changes and ends the processes it starts.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Static so the numbering continues across the new JobTests instance that xUnit creates
        /// for every test, and Interlocked.Increment keeps two concurrent callers from getting the
        /// same number.
        /// </summary>
        private static int processCount;

        private readonly List<Process> started = new List<Process>();
        private readonly List<Action> restore = new List<Action>();
        private readonly StringWriter output = new StringWriter();
        /// <summary>
        /// The field initializer runs before the constructor body redirects Console.Out, so this
        /// holds the real writer for Dispose to put back.
        /// </summary>
        private readonly TextWriter originalOutput = Console.Out;

        public static TheoryData<Type> Connects = new TheoryData<Type>
        {
            typeof(DorraNia.AttachToLazy.Connect),
            typeof(MelneVel.AttachToLazy.Connect)
        };

        public JobTests()
        {
            Console.SetOut(TextWriter.Synchronized(output));
        }

        public void Dispose()
        {
            foreach (Process process in started)
            {
                process.Kill();
                process.WaitForExit();
                File.Delete(process.StartInfo.FileName);
            }
            // Runs after the processes are gone, and each action writes back the Helper values
            // that its add-in had when Use loaded it.
            restore.ForEach(undo => undo());
            Console.SetOut(originalOutput);
        }

        private LoadedAddIn Use(Type connectType)
        {
            LoadedAddIn addIn = LoadedAddIn.Of(connectType);
            string processName = addIn.Helper.ProcessName;
            int waitTimeout = addIn.Helper.WaitTimeout;
            restore.Add(() =>
            {
                addIn.Helper.ProcessName = processName;
                addIn.Helper.WaitTimeout = waitTimeout;
            });
            return addIn;
        }

        /// <summary>
        /// A name that no other process of the run has, nor holds as a part of its own name.
        /// </summary>
        private static string NewProcessName()
        {
            // For process id 4120, the third call in the run gives lazy4120n003, because D3 pads
            // the counter to at least three digits.
            return string.Format("lazy{0}n{1:D3}", Process.GetCurrentProcess().Id, Interlocked.Increment(ref processCount));
        }

        /// <summary>
        /// Starts a sleep under the given name, from a copy of the sleep program.
        /// </summary>
        private Process StartProcess(string name)
        {
            string directory = Path.Combine(Path.GetTempPath(), "attachtolazy-tests");
            Directory.CreateDirectory(directory);
            string path = Path.Combine(directory, name);
            // The copy under the new name makes the started process report that name, and true
            // overwrites a copy left behind by an earlier run.
            File.Copy("/bin/sleep", path, true);
            Process process = Process.Start(path, "600");
            started.Add(process);
            // Waits until a fresh lookup by id reports the new name, so the add-in's search by
            // name can find the process.
            PumpUntil(() => Process.GetProcessById(process.Id).ProcessName == name);
            return process;
        }

        private static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // Fails the test after 20 seconds instead of hanging, and DoEvents lets forms and
                // timers on this thread run between checks.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Theory, MemberData(nameof(Connects))]
        public void LoadingPlacesTheSevenButtonsInOrder(Type connectType)
        {
            LoadedAddIn addIn = Use(connectType);
            string[] captions =
            {
                "Attach Managed", "Attach Native", "Attach Managed And Native", "Wait And Attach Managed",
                "Wait And Attach Native", "Wait And Attach Managed And Native", "Options"
            };

            // Positions are 1-based, as the CommandBarControls indexer takes them, and each
            // button's tooltip must equal its caption.
            for (int position = 1; position <= captions.Length; position++)
            {
                CommandBarButton button = (CommandBarButton)addIn.Bar.Controls[position];
                Assert.Equal(captions[position - 1], button.Caption);
                Assert.Equal(captions[position - 1], button.TooltipText);
            }
            // Position 8 must throw, so the bar holds exactly these seven controls.
            Assert.ThrowsAny<Exception>(() => addIn.Bar.Controls[captions.Length + 1]);

            // The two versions differ in how the Options button is set: DorraNia starts a group
            // with it and uses msoButtonAutomatic, while MelneVel uses msoButtonIconAndCaption
            // without a group.
            bool programVersion = connectType == typeof(DorraNia.AttachToLazy.Connect);
            CommandBarButton options = (CommandBarButton)addIn.Bar.Controls["Options"];
            Assert.Equal(programVersion, options.BeginGroup);
            Assert.False(((CommandBarButton)addIn.Bar.Controls[1]).BeginGroup);
            Assert.Equal(programVersion ? MsoButtonStyle.msoButtonAutomatic : MsoButtonStyle.msoButtonIconAndCaption, options.Style);
            Assert.Equal(EnvDTE.vsCommandStatus.vsCommandStatusSupported | EnvDTE.vsCommandStatus.vsCommandStatusEnabled, addIn.QueryStatus("OptionsAction"));
        }

        [Theory, MemberData(nameof(Connects))]
        public void AttachButtonsAttachTheRunningProcessWithTheirEngine(Type connectType)
        {
            LoadedAddIn addIn = Use(connectType);
            var buttons = new[]
            {
                new { Action = "AttachManagedAction", Engine = "Managed" },
                new { Action = "AttachNativeAction", Engine = "Native" },
                new { Action = "AttachNativeAndManagedAction", Engine = "Managed/Native" }
            };

            // Each engine gets its own new process, so a count of one per name shows that each
            // button attached exactly once.
            foreach (var button in buttons)
            {
                string name = NewProcessName();
                Process process = StartProcess(name);
                addIn.Helper.ProcessName = name;

                Assert.Null(addIn.Press(button.Action));

                Assert.Equal(1, addIn.TimesAttached(name));
                Assert.Contains(string.Format("Attached to {0} ({1}) with {2}", name, process.Id, button.Engine), output.ToString());
            }
        }

        [Theory, MemberData(nameof(Connects))]
        public void WaitAndAttachWaitsUnderTheOverlayForTheProcessToStart(Type connectType)
        {
            LoadedAddIn addIn = Use(connectType);
            string name = NewProcessName();
            addIn.Helper.ProcessName = name;
            addIn.Helper.WaitTimeout = 30;

            Assert.Null(addIn.Press("WaitAndAttachManagedAction"));
            // Single fails unless exactly one WaitToAttach form is open, found by type name, and
            // pressing must show that form while attaching nothing yet.
            Form overlay = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "WaitToAttach");
            Assert.True(overlay.Visible);
            Assert.Equal(0, addIn.TimesAttached(name));

            Process process = StartProcess(name);
            PumpUntil(() => overlay.IsDisposed);

            Assert.Equal(1, addIn.TimesAttached(name));
            Assert.Contains(string.Format("Attached to {0} ({1}) with Managed", name, process.Id), output.ToString());
        }

        [Theory, MemberData(nameof(Connects))]
        public void OptionsSavesOnOkAndKeepsTheSettingsOnCancel(Type connectType)
        {
            LoadedAddIn addIn = Use(connectType);
            addIn.Helper.ProcessName = "before.exe";
            addIn.Helper.WaitTimeout = 7;
            string shownName = null;
            int shownTimeout = 0;

            // The callback receives the open dialog, and the shown values are read before Fill to
            // check that the dialog starts from the current settings.
            addIn.Press("OptionsAction", dialog =>
            {
                shownName = ((DorraNia.AttachToLazy.Options)dialog).ProcessName;
                shownTimeout = ((DorraNia.AttachToLazy.Options)dialog).WaitTimeout;
                // Fill followed by a click on AcceptButton closes the dialog with DialogResult.OK,
                // which is the path on which the add-in saves.
                Fill(dialog, "after.exe", 42);
                ((Button)dialog.AcceptButton).PerformClick();
            });

            Assert.Equal("before.exe", shownName);
            Assert.Equal(7, shownTimeout);
            Assert.Equal("after.exe", SavedSetting(connectType, "ProcessName"));
            Assert.Equal(42, SavedSetting(connectType, "WaitTimeout"));

            addIn.Press("OptionsAction", dialog =>
            {
                Fill(dialog, "discarded.exe", 99);
                ((Button)dialog.CancelButton).PerformClick();
            });

            // After Cancel, both the live Helper values and the stored ones must still be those
            // from the OK round.
            Assert.Equal("after.exe", addIn.Helper.ProcessName);
            Assert.Equal(42, addIn.Helper.WaitTimeout);
            Assert.Equal("after.exe", SavedSetting(connectType, "ProcessName"));
        }

        private static void Fill(Form dialog, string processName, int waitTimeout)
        {
            // Single throws if the dialog gains a second text box or number box, which would make
            // the fill ambiguous.
            dialog.Controls.OfType<TextBox>().Single().Text = processName;
            dialog.Controls.OfType<NumericUpDown>().Single().Value = waitTimeout;
        }

        /// <summary>
        /// A setting as it is stored, read through a new instance of the version's settings class.
        /// </summary>
        private static object SavedSetting(Type connectType, string name)
        {
            // For DorraNia.AttachToLazy.Connect this looks up
            // DorraNia.AttachToLazy.Properties.Settings, and true lets Activator use a non-public
            // constructor.
            Type settingsType = connectType.Assembly.GetType(connectType.Namespace + ".Properties.Settings");
            object settings = Activator.CreateInstance(settingsType, true);
            return settingsType.GetProperty(name).GetValue(settings);
        }

        [Theory, MemberData(nameof(Connects))]
        public void AttachRefusesAProcessThatIsNotRunningOrAlreadyDebugged(Type connectType)
        {
            LoadedAddIn addIn = Use(connectType);
            string name = NewProcessName();
            addIn.Helper.ProcessName = name;

            // The process does not exist yet, so the add-in must refuse with exactly this text and
            // attach nothing.
            Assert.Equal("The process is not running", addIn.Press("AttachManagedAction"));
            Assert.Equal(0, addIn.TimesAttached(name));

            StartProcess(name);
            Assert.Null(addIn.Press("AttachNativeAction"));
            // Once the process is attached natively, a managed attach is refused and the count
            // stays at one.
            Assert.Equal("The process is already being debbuged", addIn.Press("AttachManagedAction"));
            Assert.Equal(1, addIn.TimesAttached(name));
        }
    }
}
