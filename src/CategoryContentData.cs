using System;

/// <summary>
/// One card slot of a CategoryContentFitter.
/// </summary>
[Serializable]
public class CategoryContentData
{
    public CollectibleItem CollectibleItem;
}
