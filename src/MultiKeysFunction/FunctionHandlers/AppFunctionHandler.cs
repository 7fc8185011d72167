/*
 * Starts a program from the group's parameters through the shell, so Path may also name a document
 * the shell opens with its associated program.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Starts the program Parameters["Path"], with Parameters["Arguments"] when given.
/// </summary>
public class AppFunctionHandler : IFunctionHandler, ITransientDependency
{
    public Task HandleAsync(KeyboardHookerConfig config)
    {
        // A missing Path key makes the indexer throw; a missing Arguments gives null.
        Process.Start(new ProcessStartInfo(config.Parameters["Path"], config.Parameters.GetValueOrDefault("Arguments")) { UseShellExecute = true });
        return Task.CompletedTask;
    }
}
