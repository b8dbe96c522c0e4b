/*
 * Lists easing curve kinds: Linear, then ten families, each with Out, In, InOut and OutIn variants
 * in that order.
 */
namespace DG.Tweening.Core.Easing
{
    /// <summary>
    /// Values are implicit, so Linear is 0, and inserting or reordering members changes the number
    /// of every member after it.
    /// </summary>
    public enum EasingEquation
    {
        Linear,

        QuadEaseOut,
        QuadEaseIn,
        QuadEaseInOut,
        QuadEaseOutIn,

        ExpoEaseOut,
        ExpoEaseIn,
        ExpoEaseInOut,
        ExpoEaseOutIn,

        CubicEaseOut,
        CubicEaseIn,
        CubicEaseInOut,
        CubicEaseOutIn,

        QuartEaseOut,
        QuartEaseIn,
        QuartEaseInOut,
        QuartEaseOutIn,

        QuintEaseOut,
        QuintEaseIn,
        QuintEaseInOut,
        QuintEaseOutIn,

        CircEaseOut,
        CircEaseIn,
        CircEaseInOut,
        CircEaseOutIn,

        SineEaseOut,
        SineEaseIn,
        SineEaseInOut,
        SineEaseOutIn,

        ElasticEaseOut,
        ElasticEaseIn,
        ElasticEaseInOut,
        ElasticEaseOutIn,

        BounceEaseOut,
        BounceEaseIn,
        BounceEaseInOut,
        BounceEaseOutIn,

        BackEaseOut,
        BackEaseIn,
        BackEaseInOut,
        BackEaseOutIn
    }
}
