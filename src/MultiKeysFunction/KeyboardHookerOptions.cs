/*
 * Options for the keyboard hooks: the customer value, hook groups keyed by name, and a table from
 * hook names to the handler types that are resolved when a bound key fires.
 */
using MultiKeysFunction.FunctionHandlers;
using System;
using System.Collections.Generic;

namespace MultiKeysFunction;

public class KeyboardHookerOptions
{
    public ECustomer Customer { get; set; }

    public Dictionary<string, HooksConfig> Hooks { get; set; } = new Dictionary<string, HooksConfig>();

    public Dictionary<string, Type> FunctionHandlerDic { get; set; }

    public KeyboardHookerOptions()
    {
        // Keys must match the hook names in configuration exactly, because MainWindow indexes this
        // table by hook name; an enabled hook with no entry here throws KeyNotFoundException when
        // its key is pressed.
        FunctionHandlerDic = new Dictionary<string, Type>()
        {
            { "App", typeof(AppFunctionHandler) },
            { "Appx", typeof(AppxFunctionHandler) },
            { "Url", typeof(OpenUrlFunctionHandler) },
            { "Edge", typeof(BrowserFavoritesFunctionHandler) },
            { "Wifi", typeof(WifiFunctionHandler) },
            { "Microphone", typeof(MicrophoneFunctionHandler) },
            { "Battery", typeof(BatteryFunctionHandler) },
            { "Airplanemode", typeof(AirplaneModeFunctionHandler) },
        };
    }
}
