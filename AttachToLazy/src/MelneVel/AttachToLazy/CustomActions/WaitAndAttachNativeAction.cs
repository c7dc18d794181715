/*
 * Toolbar button captioned Wait And Attach Native; Execute shows the countdown overlay and has
 * ActionsHelper attach native asynchronously, waiting up to the configured timeout.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Wait And Attach Native", "Wait And Attach Native")]
    internal class WaitAndAttachNativeAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .PessimisticNative();
        }

        public override void OnDisconnect()
        {
        }
    }
}
