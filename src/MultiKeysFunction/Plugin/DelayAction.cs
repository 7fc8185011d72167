namespace MultiKeysFunction.Plugin;

/// <summary>
/// Held by MainWindow; it calls no member of it.
/// </summary>
public class DelayAction
{
}
