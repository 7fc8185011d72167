using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace MultiKeysFunction.Plugin;

public static class CommonHelper
{
    /// <summary>
    /// Loads the program's appsettings.json, lets the action change it and writes it back.
    /// </summary>
    public static void SaveConfigurationToFile(Action<JObject> action)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        var obj = JObject.Parse(File.ReadAllText(path));
        action(obj);
        File.WriteAllText(path, obj.ToString());
    }
}
