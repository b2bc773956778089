/*
 * Names the easing curves (bounce, cubic, linear, sine, spring) and their directions.
 */
namespace RalroLin.Helpers
{
    public enum EasingType
    {
        BounceIn,
        BounceOut,
        CubicIn,
        CubicInOut,
        CubicOut,
        Linear,
        SinIn,
        SinInOut,
        SinOut,
        SpringIn,
        SpringOut
    }
}
