using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Windows.Devices.Radios;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Turns every radio off when any is on, else every radio on.
/// </summary>
public class AirplaneModeFunctionHandler : IFunctionHandler, ITransientDependency
{
    public async Task HandleAsync(KeyboardHookerConfig config)
    {
        await Radio.RequestAccessAsync();
        var radios = await Radio.GetRadiosAsync();
        var state = radios.Any(t => t.State == RadioState.On) ? RadioState.Off : RadioState.On;
        foreach (var radio in radios)
            await radio.SetStateAsync(state);
    }
}
