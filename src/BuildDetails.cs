using System.Reflection;

/// <summary>
/// Version, build number and build date, written into the assembly as metadata attributes by the
/// build (see Assembly-CSharp.csproj); empty when the build did not write one.
/// </summary>
public static class BuildDetails
{
    public static string Version
    {
        get { return GetMetadata("Version"); }
    }

    public static string BuildNumber
    {
        get { return GetMetadata("BuildNumber"); }
    }

    public static string BuildDate
    {
        get { return GetMetadata("BuildDate"); }
    }

    private static string GetMetadata(string key)
    {
        foreach (AssemblyMetadataAttribute attribute in typeof(BuildDetails).Assembly.GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
        {
            if (attribute.Key == key)
            {
                return attribute.Value;
            }
        }

        return string.Empty;
    }
}
