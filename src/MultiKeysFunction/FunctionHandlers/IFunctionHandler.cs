using System.Threading.Tasks;

namespace MultiKeysFunction.FunctionHandlers;

/// <summary>
/// Runs the function of a "Hooks" group when one of its shortcuts fires.
/// </summary>
public interface IFunctionHandler
{
    Task HandleAsync(KeyboardHookerConfig config);
}
