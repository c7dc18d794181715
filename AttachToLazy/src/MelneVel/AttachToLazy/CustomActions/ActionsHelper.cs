/*
 * Keeps one shared helper that turns button actions into calls on a ProcessAttacher, using the
 * process name and wait timeout from user settings. The optimistic variants call the attacher
 * directly on the calling thread. The pessimistic variants show a WaitToAttach countdown overlay
 * and run the attacher method asynchronously, closing the overlay from the completion callback.
 * Callers reach the helper only through GetInstance, since the constructor is private.
 */
using System;
using System.Windows.Forms;
using DorraNia;
using DorraNia.AttachToLazy;
using EnvDTE80;

namespace MelneVel.AttachToLazy.CustomActions
{
    public class ActionsHelper
    {
        /// <summary>
        /// Created lazily under padlock, so concurrent first calls still build only one helper.
        /// </summary>
        private static ActionsHelper instance = null;
        private static readonly object padlock = new object();

        private readonly ProcessAttacher processAttacher;

        #region Properties

        public string ProcessName
        {
            get
            {
                return Properties.Settings.Default.ProcessName;
            }
            set
            {
                // Each assignment saves all settings at once, so setting both properties in turn
                // saves twice.
                Properties.Settings.Default.ProcessName = value;
                Properties.Settings.Default.Save();
            }
        }

        public int WaitTimeout
        {
            get
            {
                // Used both as the overlay's countdown start, one step per second, and as the
                // argument passed to the pessimistic attach.
                return Properties.Settings.Default.WaitTimeout;
            }
            set
            {
                Properties.Settings.Default.WaitTimeout = value;
                Properties.Settings.Default.Save();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Runs the attach delegate on a thread-pool thread, with the current process name and
        /// timeout, so the UI stays responsive while the overlay counts down.
        /// </summary>
        private void AttachWithWaitingForm(Action<string, int> attach)
        {
            WaitToAttach waitForm = new WaitToAttach(WaitTimeout);
            waitForm.Show();
            // The callback runs off the UI thread, hence SafeClose. EndInvoke rethrows any
            // exception from the attach; it is shown to the user and the overlay still closes.
            AsyncCallback callback = delegate(IAsyncResult ar)
                {
                    try
                    {
                        attach.EndInvoke(ar);
                    }
                    catch (Exception x)
                    {
                        MessageBox.Show(x.Message);
                    }
                    waitForm.SafeClose();
                };
            // ProcessName and WaitTimeout are read here on the UI thread before the attach starts,
            // so later settings changes do not affect a running wait.
            attach.BeginInvoke(ProcessName, WaitTimeout, callback, null);

        }
        #endregion

        #region Internal methods

        private ActionsHelper(DTE2 applicationObject)
        {
            processAttacher = new ProcessAttacher(applicationObject);
        }
        
        public static ActionsHelper GetInstance(DTE2 applicationObject)
        {
            lock(padlock)
            {
                // Only the first call's applicationObject is used; later calls return the existing
                // helper and ignore their argument.
                if(instance == null)
                {
                    instance = new ActionsHelper(applicationObject);
                }
                return instance;
            }
        }
        #endregion

        #region Actions

        public void OptimisticManaged()
        {
            // Runs synchronously with no overlay, so any exception from the attacher reaches the
            // calling action.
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

        public void Options()
        {
            Options fOptions = new Options(ProcessName, WaitTimeout);
            // Settings change only when the dialog returns OK; any other result leaves both values
            // as they were.
            if (fOptions.ShowDialog() == DialogResult.OK)
            {
                ProcessName = fOptions.ProcessName;
                WaitTimeout = fOptions.WaitTimeout;
            }
            fOptions.Dispose();
        }

        #endregion
    }
}
