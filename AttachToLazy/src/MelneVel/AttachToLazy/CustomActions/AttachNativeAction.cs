/*
 * Toolbar button captioned Attach Native; Execute asks the shared ActionsHelper to attach native
 * to the configured process at once, with no waiting overlay.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Attach Native", "Attach Native")]   
    internal class AttachNativeAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .OptimisticNative();
        }

        public override void OnDisconnect()
        {
        }
    }
}
