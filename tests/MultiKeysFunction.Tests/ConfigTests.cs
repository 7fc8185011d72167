/*
 * Checks the appsettings.json beside the test binaries. Each group under Hooks must have a
 * matching IFunctionHandler type in KeyboardHookerOptions, and SaveConfigurationToFile must write
 * back only what its action changed.
 */
using Microsoft.Extensions.Configuration;
using MultiKeysFunction.FunctionHandlers;
using MultiKeysFunction.Plugin;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

// SaveConfigurationToFile rewrites the appsettings.json that the other tests read.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiKeysFunction.Tests;

public class ConfigTests
{
    private static readonly string SettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");

    // Bound the way MultiKeysFunctionModule and the Reset button bind the "Hooks" section.
    private static Dictionary<string, HooksConfig> ReadHooks() =>
        new ConfigurationBuilder().AddJsonFile(SettingsPath).Build().GetRequiredSection("Hooks").Get<Dictionary<string, HooksConfig>>();

    [Fact]
    public void EveryShippedGroup_MapsToAFunctionHandler()
    {
        var handlers = new KeyboardHookerOptions().FunctionHandlerDic;
        var hooks = ReadHooks();

        // Sorting compares the sets of names only, so a group without a handler, or a handler
        // without a group, fails here.
        Assert.Equal(handlers.Keys.Order(), hooks.Keys.Order());
        // The group name is the failure message, so a failure names that group.
        Assert.All(hooks.Keys, name => Assert.True(typeof(IFunctionHandler).IsAssignableFrom(handlers[name]), name));
        Assert.True(hooks["Battery"].IsEnable);
    }

    [Fact]
    public void SaveConfigurationToFile_ChangesOnlyWhatTheActionChanges()
    {
        var original = File.ReadAllText(SettingsPath);
        try
        {
            // Alt stays false, so the tuple check below also covers an unset flag.
            var battery = new KeyboardHookerConfig { ScanCode = 37, Control = true, Shift = true, OtherKey = "K", DisplayText = "Control + Shift + K" };
            CommonHelper.SaveConfigurationToFile(obj => obj["Hooks"]["Battery"]["Config"] = JArray.FromObject(new[] { battery }));

            var saved = Assert.Single(ReadHooks()["Battery"].Config);
            Assert.Equal((37, true, false, true, "K", "Control + Shift + K"), (saved.ScanCode, saved.Control, saved.Alt, saved.Shift, saved.OtherKey, saved.DisplayText));
            var expected = JObject.Parse(original);
            var actual = JObject.Parse(File.ReadAllText(SettingsPath));
            // Copies the new Config into the original tree, so DeepEquals fails only if anything
            // else in the file changed.
            expected["Hooks"]["Battery"]["Config"] = actual["Hooks"]["Battery"]["Config"];
            Assert.True(JToken.DeepEquals(expected, actual));
        }
        finally
        {
            // Runs on failure too, so a failed assertion does not leave the changed Battery entry
            // for later tests.
            File.WriteAllText(SettingsPath, original);
        }
    }
}
