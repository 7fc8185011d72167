/*
 * Opens the battery saver page of Windows Settings through its ms-settings URI; config is not
 * read.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Opens the system battery settings page.
/// </summary>
public class BatteryFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        // The shell is needed because a URI is not an executable file.
        Process.Start(new ProcessStartInfo("ms-settings:batterysaver") { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
