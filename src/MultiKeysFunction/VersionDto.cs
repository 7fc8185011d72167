namespace MultiKeysFunction;

/// <summary>
/// The upgrade server's answer to CheckVersionAsync.
/// </summary>
public class VersionDto
{
}
