/*
 * Toolbar button captioned Attach Managed; Execute asks the shared ActionsHelper to attach managed
 * to the configured process at once, with no waiting overlay.
 */
using DorraNia;
using DeclarativeAddinCreator;

namespace MelneVel.AttachToLazy.CustomActions
{
    [AddinButtonIconName("boldhs.bmp")]
    [AddinButtonCaption("Attach Managed", "Attach Managed")] 
    internal class AttachManagedAction : AddinActionBase
    {
        public override void Execute()
        {
            ActionsHelper.GetInstance(ApplicationObject)
                .OptimisticManaged();   
        }

        public override void OnDisconnect()
        {
        }
    }
}
