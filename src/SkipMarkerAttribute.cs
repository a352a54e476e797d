/// <summary>
/// An attribute with no members, applied to its own class.
/// </summary>
[SkipMarker]
internal sealed class SkipMarkerAttribute : System.Attribute
{
    public SkipMarkerAttribute()
    {
    }
}
