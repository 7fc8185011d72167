using CommunityToolkit.Mvvm.Messaging.Messages;

namespace MultiKeysFunction.Messages;

/// <summary>
/// Sent when the shortcuts in appsettings.json change, so the running hooks reload.
/// </summary>
public class AppconfigChangeMessage : ValueChangedMessage<KeyboardHookerOptions>
{
    public AppconfigChangeMessage(KeyboardHookerOptions value) : base(value)
    {
    }
}
