/*
 * Toolbar button captioned Wait And Attach Managed And Native; Execute shows the countdown overlay
 * and has ActionsHelper attach both kinds asynchronously, waiting up to the configured timeout.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Wait And Attach Managed And Native",
        "Wait And Attach Managed And Native")]
    internal class WaitAndAttachNativeAndManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .PessimisticNativeAndManaged();  
        }

        public override void OnDisconnect()
        {
        }
    }
}
