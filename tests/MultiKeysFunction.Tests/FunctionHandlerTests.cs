/*
 * Runs the handler that the App group names and checks, by the file the started program writes,
 * that it started Path with Arguments.
 */
using MultiKeysFunction.FunctionHandlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace MultiKeysFunction.Tests;

public class FunctionHandlerTests
{
    [Fact]
    public async Task AppHandler_StartsPathWithArguments()
    {
        var output = Path.Combine(Path.GetTempPath(), $"MultiKeysFunction.Tests.{Guid.NewGuid()}.txt");
        // Made the way MainWindow gets it: by the type that the "App" group names.
        var handler = (IFunctionHandler)Activator.CreateInstance(new KeyboardHookerOptions().FunctionHandlerDic["App"]);

        // The shell writes a .part file and then renames it, so the test never reads a
        // half-written file.
        await handler.HandleAsync(new KeyboardHookerConfig
        {
            Parameters = new Dictionary<string, string> { ["Path"] = "/bin/sh", ["Arguments"] = $"-c \"echo started > {output}.part && mv {output}.part {output}\"" },
        });

        // HandleAsync does not wait for the process, so the test polls up to 100 times at 100 ms,
        // about ten seconds.
        for (var i = 0; i < 100 && !File.Exists(output); i++)
            await Task.Delay(100);
        Assert.Equal("started", File.ReadAllText(output).Trim());
        File.Delete(output);
    }
}
