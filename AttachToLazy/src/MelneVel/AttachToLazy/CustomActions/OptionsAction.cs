/*
 * Toolbar button that opens the Options dialog filled with the stored process name and wait
 * timeout. Both values are written back, each save happening immediately, only when the dialog
 * closes with OK. The dialog is disposed either way.
 */
using System.Windows.Forms;
using DeclarativeAddinCreator;
using DorraNia.AttachToLazy;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Options", "Options")]
    internal class OptionsAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper aHelper = ActionsHelper.GetInstance(ApplicationObject);
            Options fOptions = new Options(aHelper.ProcessName, aHelper.WaitTimeout);
            if (fOptions.ShowDialog() == DialogResult.OK)
            {
                aHelper.ProcessName = fOptions.ProcessName;
                aHelper.WaitTimeout = fOptions.WaitTimeout;
            }
            fOptions.Dispose();
        }

        public override void OnDisconnect()
        {
        }
    }
}
