/*
 * Defines the toolbar actions and the shared helper they call. Each action's Execute gets the
 * single ActionsHelper and calls one of its methods. The helper passes the process name and wait
 * timeout, both read from and saved to the user settings, to a ProcessAttacher it creates once.
 * The optimistic methods call the attacher directly on the calling thread. The pessimistic ones
 * run it asynchronously behind a countdown WaitToAttach form, with one such wait allowed at a
 * time. The Options action edits the two settings through a dialog.
 */
using System.Windows.Forms;
using DeclarativeAddinCreator;
using DorraNia.AttachToLazy.Properties;

//All actions inside same cs for clarity (and are syntax suggar, no need to create multiple cs)
//Plugin attributes to write: Button caption name, Button Icon Name
namespace DorraNia.AttachToLazy.CustomActions
{
    /// <summary>
    /// Each action here forwards Execute to one ActionsHelper method. The helper is created on
    /// first use with this action's ApplicationObject and reused after that.
    /// </summary>
    [AddinButtonCaption("Attach Managed", "Attach Managed"), AddinButtonIconName("man.png")]
    class AttachManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).OptimisticManaged();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    [AddinButtonCaption("Attach Native", "Attach Native"), AddinButtonIconName("nat.png")]
    class AttachNativeAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).OptimisticNative();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    [AddinButtonCaption("Attach Managed And Native", "Attach Managed And Native"), AddinButtonIconName("man_nat.png")]
    class AttachNativeAndManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).OptimisticNativeAndManaged();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    /// <summary>
    /// The Wait And Attach actions go through AttachWithWaitingForm, so a click while an earlier
    /// wait is still running does nothing.
    /// </summary>
    [AddinButtonCaption("Wait And Attach Managed", "Wait And Attach Managed"), AddinButtonIconName("wait_man.png")]
    class WaitAndAttachManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).PessimisticManaged();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    [AddinButtonCaption("Wait And Attach Native", "Wait And Attach Native"), AddinButtonIconName("wait_nat.png")]
    class WaitAndAttachNativeAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).PessimisticNative();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    [AddinButtonCaption("Wait And Attach Managed And Native", "Wait And Attach Managed And Native"),
     AddinButtonIconName("wait_man_nat.png")]
    class WaitAndAttachNativeAndManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject).PessimisticNativeAndManaged();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    [AddinButtonCaption("Options", "Options"), AddinButtonIconName("options.png")]
    class OptionsAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper helper = ActionsHelper.GetInstance(ApplicationObject);
            Options options = new Options(helper.ProcessName, helper.WaitTimeout);            
            // Settings are written back only when the dialog returns OK, and Cancel leaves them as
            // they were. Each setter saves at once, so OK causes two saves.
            if (options.ShowDialog() == DialogResult.OK)
            {
                helper.ProcessName = options.ProcessName;
                helper.WaitTimeout = options.WaitTimeout;                                
            }
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            options.Dispose();
        }

        public override void OnDisconnect()
        {
            //No need to do things
        }
    }

    /// <summary>
    /// Process-wide singleton holding the ProcessAttacher. It is created on the first GetInstance
    /// call and never replaced.
    /// </summary>
    public class ActionsHelper
    {
        private ProcessAttacher processAttacher;
        private static ActionsHelper instance = null;
        private static readonly object padlock = new object();
        /// <summary>
        /// True while a wait-and-attach is in flight. It is set under the lock and cleared by the
        /// completion callback.
        /// </summary>
        bool isWaiting = false;

        /// <summary>
        /// Reads come straight from Settings.Default, and each set calls Save, so a new value
        /// persists for the user immediately.
        /// </summary>
        public string ProcessName
        {
            get { return Settings.Default.ProcessName; }
            set
            {
                Settings.Default.ProcessName = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Counted in seconds by WaitToAttach, which lowers it once per 1000 ms tick. The settings
        /// default is 60.
        /// </summary>
        public int WaitTimeout
        {
            get { return Settings.Default.WaitTimeout; }
            set
            {
                Settings.Default.WaitTimeout = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Starts attach on a thread-pool thread through the delegate's BeginInvoke and shows a
        /// countdown form until the callback closes it. The isWaiting check under the lock drops a
        /// second request while one is pending instead of queueing it.
        /// </summary>
        void AttachWithWaitingForm(System.Action<string, int> attach)
        {
            lock (this)
            {
                if (!isWaiting)
                {
                    isWaiting = true;
                    // The form is created and shown on the calling thread, which is why the
                    // callback, running on another thread, closes it through SafeClose.
                    WaitToAttach waitForm = new WaitToAttach(WaitTimeout);
                    waitForm.Show();
                    System.AsyncCallback callback = result =>
                    {
                        try
                        {
                            // EndInvoke rethrows any exception from the attach; it is shown to
                            // the user here, on the thread-pool thread, instead of ending the host.
                            attach.EndInvoke(result);
                        }
                        catch (System.Exception exception)
                        {
                            MessageBox.Show(exception.Message);
                        }
                        finally
                        {
                            // Closed and cleared even when the attach fails, so a later
                            // wait-and-attach is not blocked for good.
                            waitForm.SafeClose();
                            isWaiting = false;
                        }
                    };

                    // Both arguments are read here, so a settings change made during the wait does
                    // not affect this attempt.
                    attach.BeginInvoke(ProcessName, WaitTimeout, callback, null);
                }                
            }
        }

        /// <summary>
        /// Locks on every call, so two threads cannot both create an instance. The
        /// applicationObject argument is used only by the first call, and later calls return the
        /// existing instance whatever they pass.
        /// </summary>
        public static ActionsHelper GetInstance(EnvDTE80.DTE2 applicationObject)
        {            
            lock (padlock)
            {
                if (instance == null)
                {
                    instance = new ActionsHelper(applicationObject);
                }
                return instance;
            }
        }

        private ActionsHelper(EnvDTE80.DTE2 applicationObject)
        {
            processAttacher = new ProcessAttacher(applicationObject);
        }

        /// <summary>
        /// The optimistic variants call the attacher synchronously with the current process name
        /// and no timeout, so the caller waits until the attacher returns.
        /// </summary>
        public void OptimisticManaged()
        {
            processAttacher.OptimisticAttachManaged(ProcessName);
        }

        public void PessimisticManaged()
        {
            AttachWithWaitingForm(processAttacher.PessimisticAttachManaged);
        }

        public void OptimisticNative()
        {
            processAttacher.OptimisticAttachNative(ProcessName);
        }

        public void PessimisticNative()
        {
            AttachWithWaitingForm(processAttacher.PessimisticAttachNative);
        }

        public void OptimisticNativeAndManaged()
        {
            processAttacher.OptimisticAttachManagedAndNative(ProcessName);
        }

        public void PessimisticNativeAndManaged()
        {
            AttachWithWaitingForm(processAttacher.PessimisticAttachManagedAndNative);
        }

        /// <summary>
        /// Same flow as OptionsAction.Execute: settings change only on OK, and the modal form is
        /// disposed afterwards.
        /// </summary>
        public void Options()
        {            
            Options optionsForm = new Options(ProcessName, WaitTimeout);
            if (optionsForm.ShowDialog() == DialogResult.OK)
            {
                ProcessName = optionsForm.ProcessName;
                WaitTimeout = optionsForm.WaitTimeout;                
            }
            optionsForm.Dispose();
        }        
    }
}
