/// <summary>
/// Only the type of CollectibleTrackerOceans' public field; nothing reads that field, so it has no
/// values yet.
/// </summary>
public enum ARAmbienceRange
{
}
