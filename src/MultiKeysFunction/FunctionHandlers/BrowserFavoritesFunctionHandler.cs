/*
 * Opens a saved address in Edge by handing the shell a microsoft-edge: URI built from the group's
 * parameters.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Opens the favourite Parameters["Url"] in Microsoft Edge.
/// </summary>
public class BrowserFavoritesFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        // The prefix sends the address to Edge and not to the default browser; a missing Url key
        // throws.
        Process.Start(new ProcessStartInfo("microsoft-edge:" + config.Parameters["Url"]) { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
