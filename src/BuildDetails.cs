/// <summary>
/// Version, build number and build date, as the build writes them.
/// </summary>
public static class BuildDetails
{
    public const string Version = "1.0.0";
    public const string BuildNumber = "0";
    public const string BuildDate = "2026-12-14";
}
