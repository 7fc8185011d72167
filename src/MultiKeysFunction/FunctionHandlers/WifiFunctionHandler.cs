using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Windows.Devices.Radios;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Turns the Wi-Fi radio off when it is on, on when it is off.
/// </summary>
public class WifiFunctionHandler : IFunctionHandler, ITransientDependency
{
    public async Task HandleAsync(KeyboardHookerConfig config)
    {
        await Radio.RequestAccessAsync();
        var wifi = (await Radio.GetRadiosAsync()).FirstOrDefault(t => t.Kind == RadioKind.WiFi);
        if (wifi != null)
            await wifi.SetStateAsync(wifi.State == RadioState.On ? RadioState.Off : RadioState.On);
    }
}
