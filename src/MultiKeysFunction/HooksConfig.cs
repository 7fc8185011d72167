/*
 * One hook group: description, enable switch and its list of key bindings.
 */
using System.Collections.Generic;

namespace MultiKeysFunction;

public class HooksConfig
{
    public string Desc { get; set; }

    public bool IsEnable { get; set; }

    public List<KeyboardHookerConfig> Config { get; set; }
}
