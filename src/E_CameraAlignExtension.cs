/// <summary>
/// Steps an E_CameraAlign value forward or backward in declared order. At the ends of the
/// Left…Bottom range it wraps, either to the other end or, when the flags allow, into the
/// predefined views (from Axonometric to Predefined) or to Custom.
/// </summary>
public static class E_CameraAlignExtension
{
    /// <summary>
    /// For example, Left with allowCustom false and allowPredefined true gives Axonometric. Any
    /// value other than Custom or Left simply steps back one.
    /// </summary>
    public static E_CameraAlign Previous(this E_CameraAlign @this,
                                         bool allowCustom = false,
                                         bool allowPredefined = false)
    {
        if (@this == E_CameraAlign.Custom)
            return allowPredefined ? E_CameraAlign.Axonometric : E_CameraAlign.TopAlign;
        else if (@this == E_CameraAlign.Left)
            return allowCustom ? E_CameraAlign.Custom : (allowPredefined ? E_CameraAlign.Axonometric : E_CameraAlign.TopAlign);

        return @this - 1;
    }

    /// <summary>
    /// For example, Bottom with both flags false wraps to Left. Predefined goes to Custom when
    /// allowCustom is set.
    /// </summary>
    public static E_CameraAlign Next(this E_CameraAlign @this,
                                     bool allowCustom = false,
                                     bool allowPredefined = false)
    {
        if (@this == E_CameraAlign.Predefined)
            return allowCustom ? E_CameraAlign.Custom : E_CameraAlign.Left;
        else if (@this == E_CameraAlign.Bottom)
            return allowPredefined ? E_CameraAlign.Axonometric : (allowCustom ? E_CameraAlign.Custom : E_CameraAlign.Left);

        return @this + 1;
    }

    /// <summary>
    /// The text ID is the enum's underlying integer, so reordering or inserting members changes
    /// which text each value maps to.
    /// </summary>
    public static int ToTextID(this E_CameraAlign @this)
    {
        return (int)@this;
    }
}
