/*
 * One key binding: hardware scan code, Control/Alt/Shift flags, the main key name, the shown text
 * (also used to find duplicate shortcuts) and parameters passed to its handler.
 */
using System.Collections.Generic;

namespace MultiKeysFunction;

public class KeyboardHookerConfig
{
    public int ScanCode { get; set; }

    public bool Control { get; set; }

    public bool Alt { get; set; }

    public bool Shift { get; set; }

    public string OtherKey { get; set; }

    public string DisplayText { get; set; }

    public Dictionary<string, string> Parameters { get; set; }
}
