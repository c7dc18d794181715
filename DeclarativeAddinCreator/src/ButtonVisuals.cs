/*
 * Chooses how IconUtils renders a placed button on its bar.
 */
namespace DeclarativeAddinCreator
{
    public enum ButtonVisuals
    {
        StartsNewGroup = 0,
        None = 1,
        IconAndCaption = 2
    }
}
