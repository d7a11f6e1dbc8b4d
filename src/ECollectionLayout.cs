/// <summary>
/// The menu layout a scene switch returns to: the home menu, the collection book, or the AR card
/// timeline (Dinos, Oceans).
/// </summary>
public enum ECollectionLayout
{
    Home,
    CollectionBook,
    Dinos,
    Oceans
}
