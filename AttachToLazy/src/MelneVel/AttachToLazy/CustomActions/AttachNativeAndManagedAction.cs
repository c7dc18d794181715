/*
 * Toolbar button captioned Attach Managed And Native; Execute asks the shared ActionsHelper to
 * attach both managed and native to the configured process at once, with no overlay.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonCaption("Attach Managed And Native", "Attach Managed And Native")]
    [AddinButtonIconName("boldhs.bmp")]
    internal class AttachNativeAndManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .OptimisticNativeAndManaged(); 
        }

        public override void OnDisconnect()
        {
        }
    }
}
