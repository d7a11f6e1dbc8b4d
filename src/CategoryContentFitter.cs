using System;

/// <summary>
/// One group of a category's cards; CategoryView lays out the groups one after another.
/// </summary>
[Serializable]
public class CategoryContentFitter
{
    public CategoryContentData[] CategoryContentData;
}
