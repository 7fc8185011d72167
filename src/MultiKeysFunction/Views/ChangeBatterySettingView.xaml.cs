/*
 * Lets the user record up to two shortcuts for the battery hook. A global keyboard hook keeps the
 * hardware scan code of the latest key down, while WPF key events build the readable shortcut
 * text. Both are written into the options object, saved to the configuration file and broadcast,
 * so the main window rebuilds its hooks. Reset reloads the battery bindings from a defaults file
 * and saves them the same way.
 */
using KeyboardHook;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using MultiKeysFunction.Messages;
using MultiKeysFunction.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.Configuration;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json.Linq;

namespace MultiKeysFunction.Views;

/// <summary>
/// Interaction logic for ChangeBatterySettingView.xaml
/// </summary>
public partial class ChangeBatterySettingView : UserControl
{
    [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
    private static extern int MapVirtualKey(uint uCode, uint uMapType);

    public ChangeBatterySettingView()
    {
        InitializeComponent();
        Loaded += ChangeBatterySettingView_Loaded;
        // Unsubscribing on unload stops the global hook from calling into this view after it
        // leaves the screen.
        Unloaded += (s, e) => GlobalKeyHook.Singleton.OnKeyDown -= Singleton_OnKeyDown;
        // Uses the static container in DISource, which must already be set when this view is
        // constructed.
        _keyboardHookerOptions = DISource.ServiceProvider.GetRequiredService<IOptions<KeyboardHookerOptions>>().Value;
        // Runs in the constructor, so the text boxes show the saved shortcuts before the view is
        // loaded.
        LoadKeyConfig();
    }

    #region Init & Config

    private void ChangeBatterySettingView_Loaded(object sender, RoutedEventArgs e)
    {
        // 绑定响应键盘
        GlobalKeyHook.Singleton.OnKeyDown += Singleton_OnKeyDown;
    }

    #region HotKey the key

    /// <summary>
    /// SaveConfig stores whatever value was last recorded here, which is the scan code of the most
    /// recent key down the global hook saw.
    /// </summary>
    private void Singleton_OnKeyDown(object sender, GlobalKeyEventArgs e)
    {
        // 主要记录一下键盘扫描码
        _scanCode = e.HardwareScanCode;
    }

    #endregion
    private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        // Blocks typed characters, so the box shows only text set by PreviewKeyDown.
        e.Handled = true;
    }

    private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        e.Handled = true;
        var textBox = (TextBox)sender;
        // Any box other than txtKey1 is treated as the second shortcut.
        var key = textBox == txtKey1 ? "Key1" : "Key2";
        // With Alt held, WPF gives the pressed key in SystemKey.
        var pressedKey = e.Key == Key.System ? e.SystemKey : e.Key;
        // Only the second shortcut can be cleared; Back or Delete in the first box is recorded as
        // a shortcut like any other key.
        if (key == "Key2" && (pressedKey == Key.Back || pressedKey == Key.Delete))
        {
            textBox.Text = "";
            SaveConfig(key, "", 0);
            return;
        }
        // A modifier pressed on its own is not a shortcut, so the code waits for the key that
        // completes it.
        if (pressedKey is Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt or Key.RightAlt or Key.LeftShift or Key.RightShift)
            return;

        // Holding Control and Shift while pressing F5 gives "Control + Shift + F5"; the modifiers
        // always appear in the order Control, Alt, Shift.
        var shortcutKey = "";
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            shortcutKey += "Control + ";
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            shortcutKey += "Alt + ";
        if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
            shortcutKey += "Shift + ";
        shortcutKey += pressedKey;

        // Checks every hook, including this binding's current text, so pressing the shortcut that
        // is already set shows the message.
        if (IsShortcutKeyExists(shortcutKey))
        {
            MessageBox.Show($"{shortcutKey} is already used.");
            return;
        }
        textBox.Text = shortcutKey;
        SaveConfig(key, shortcutKey, _scanCode);
    }

    #endregion

    private bool IsShortcutKeyExists(string shortcutKey)
    {
        foreach (var item in _keyboardHookerOptions.Hooks)
        {
            if (item.Value.Config.Any(t => t.DisplayText == shortcutKey))
                return true;
        }
        return false;
    }

    /// <summary>
    /// 是否已设置快捷键
    /// </summary>
    /// <returns></returns>
    private bool IsSetConfig()
    {
        return _keyboardHookerOptions.Hooks[BatteryConfigName].Config.Any(t => !t.DisplayText.IsNullOrWhiteSpace());
    }

    private void SaveConfig(string key, string shortcutKey, int scanCode)
    {
        KeyboardHookerConfig config = null;
        // Key1 edits the first battery binding in place, so that list needs at least one entry.
        if (key == "Key1")
            config = _keyboardHookerOptions.Hooks[BatteryConfigName].Config[0];
        else if (key == "Key2")
        {
            // Clearing the second shortcut removes the second binding instead of keeping an empty
            // one.
            if (shortcutKey.IsNullOrWhiteSpace())
            {
                // 把Config集合里第二项Remove
                if (_keyboardHookerOptions.Hooks[BatteryConfigName].Config.Count == 2)
                    _keyboardHookerOptions.Hooks[BatteryConfigName].Config.RemoveAt(1);
                SaveConfig();
                return;
            }
            // 如果有Command Remove就会报错，索引 1 超出界限
            if (_keyboardHookerOptions.Hooks[BatteryConfigName].Config.Count == 1 && !shortcutKey.IsNullOrWhiteSpace())
                _keyboardHookerOptions.Hooks[BatteryConfigName].Config.Add(new KeyboardHookerConfig());

            config = _keyboardHookerOptions.Hooks[BatteryConfigName].Config[^1];
        }

        config.DisplayText = shortcutKey;
        config.ScanCode = scanCode;

        // "Control + Alt + F5" splits into Control, Alt and F5, which sets Control and Alt and
        // leaves OtherKey as "F5".
        var split = shortcutKey.Split("+", StringSplitOptions.TrimEntries);
        config.Control = split.Contains("Control");
        config.Alt = split.Contains("Alt");
        config.Shift = split.Contains("Shift");
        config.OtherKey = shortcutKey.Replace("Control + ", "").Replace("Alt + ", "").Replace("Shift + ", "");
        SaveConfig();
    }

    private void SaveConfig()
    {
        CommonHelper.SaveConfigurationToFile(obj =>
        {
            // The callback replaces only Hooks.Battery.Config in the JSON object and leaves the
            // other entries as they are.
            obj["Hooks"][BatteryConfigName]["Config"] = JArray.FromObject(_keyboardHookerOptions.Hooks[BatteryConfigName].Config);
        });

        // 发布修改配置消息
        WeakReferenceMessenger.Default.Send(new AppconfigChangeMessage(_keyboardHookerOptions));
    }

    private void LoadKeyConfig()
    {
        // When the key is missing, FirstOrDefault returns a default pair whose Value is null, and
        // the check below handles that case.
        var kvp = _keyboardHookerOptions.Hooks.FirstOrDefault(t => t.Key == BatteryConfigName);
        if (kvp.Value != null && kvp.Value.Config != null)
        {
            txtKey1.Text = kvp.Value.Config[0].DisplayText;
            // Fills the second box only when exactly two bindings exist, which matches how
            // SaveConfig keeps at most two.
            if (kvp.Value.Config.Count == 2)
                txtKey2.Text = kvp.Value.Config[1].DisplayText;
            else
                txtKey2.Text = "";
        }
    }

    private void Reset_Click(object sender, RoutedEventArgs e)
    {
        // The defaults file is optional and not watched; if it has no Hooks section,
        // GetRequiredSection throws.
        IConfigurationRoot configuration = new ConfigurationBuilder().AddJsonFile("appsettings_origin.json", true, false).Build();
        var hooksConfigs = configuration.GetRequiredSection("Hooks").Get<Dictionary<string, HooksConfig>>();
        // Replaces the whole list object with the defaults.
        _keyboardHookerOptions.Hooks[BatteryConfigName].Config = hooksConfigs[BatteryConfigName].Config;

        // Saving before LoadKeyConfig makes the file, the broadcast and the text boxes all show
        // the defaults.
        SaveConfig();
        LoadKeyConfig();
    }

    #region Attribute
    private readonly KeyboardHookerOptions _keyboardHookerOptions;
    /// <summary>
    /// This name is both the key in Hooks and the JSON property written under "Hooks".
    /// </summary>
    private const string BatteryConfigName = "Battery";

    // Keyboard scan code
    private int _scanCode;
    #endregion
}
