using System.Diagnostics;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Starts the Store app whose AppUserModelId is Parameters["AppId"].
/// </summary>
public class AppxFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        Process.Start("explorer.exe", @"shell:AppsFolder\" + config.Parameters["AppId"]);
        return Task.CompletedTask;
    }
}
