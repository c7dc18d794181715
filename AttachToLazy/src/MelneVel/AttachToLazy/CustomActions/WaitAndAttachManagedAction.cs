/*
 * Toolbar button captioned Wait And Attach Managed; Execute shows the countdown overlay and has
 * ActionsHelper attach managed asynchronously, waiting up to the configured timeout.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Wait And Attach Managed", "Wait And Attach Managed")]
    internal class WaitAndAttachManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .PessimisticManaged();
        }

        public override void OnDisconnect()
        {
        }
    }
}
