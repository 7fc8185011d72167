/*
 * Hands Parameters["Url"] to the shell, which opens it with the handler registered for its scheme.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Opens Parameters["Url"] in the default browser.
/// </summary>
public class OpenUrlFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        // A missing Url key makes the indexer throw.
        Process.Start(new ProcessStartInfo(config.Parameters["Url"]) { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
