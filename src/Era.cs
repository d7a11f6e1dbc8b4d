/// <summary>
/// The era a card's creature lived in. None comes first; the values index CarousselView's era
/// images, so that array keeps this order.
/// </summary>
public enum Era
{
    None,
    Paleozoic,
    Mesozoic,
    Cenozoic
}
