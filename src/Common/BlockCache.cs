using System;

/// <summary>
/// The cache entry that ReflectionCache keeps for one set of layout settings.
/// </summary>
internal sealed class BlockCache
{
    private readonly LayoutSettings settings;

    public BlockCache(LayoutSettings settings)
    {
        if (settings == null)
        {
            throw new ArgumentNullException(nameof(settings));
        }
        this.settings = settings;
    }
}
