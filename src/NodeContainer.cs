using System;

/// <summary>
/// Pairs a navigation node of a creature's world with the card it stands for.
/// </summary>
[Serializable]
public class NodeContainer
{
    public NavigationNode Node;
    public CollectibleItem Item;
}
