/*
 * Flips the mute state of the default console capture device each time the shortcut fires; config
 * is not read.
 */
using NAudio.CoreAudioApi;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Toggles mute of the default capture device.
/// </summary>
public class MicrophoneFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        // The enumerator and the device are disposed before the method returns.
        using var enumerator = new MMDeviceEnumerator();
        using var microphone = enumerator.GetDefaultAudioEndpoint(DataFlow.Capture, Role.Console);
        // Reads the current mute state and writes its opposite.
        microphone.AudioEndpointVolume.Mute = !microphone.AudioEndpointVolume.Mute;
        return Task.CompletedTask;
    }
}
