// Stand-in for the KeyboardHook library, which no registry here serves: a global low-level
// keyboard hook (user32 WH_KEYBOARD_LL) with only the members MultiKeysFunction calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace KeyboardHook;

public enum TriggerMethod
{
    /// <summary>
    /// Runs once, when the key is released after it was pressed with exactly its modifiers held.
    /// </summary>
    Press,
}

public class GlobalKeyEventArgs : EventArgs
{
    public GlobalKeyEventArgs(int hardwareScanCode)
    {
        HardwareScanCode = hardwareScanCode;
    }

    public int HardwareScanCode { get; }
}

/// <summary>
/// The one hook of the process, installed on the thread that first reads Singleton; that thread's
/// message loop delivers it. Keys still pass on to other programs.
/// </summary>
public class GlobalKeyHook
{
    private const int WH_KEYBOARD_LL = 13;
    private const int WM_KEYUP = 0x0101;
    private const int WM_SYSKEYUP = 0x0105;

    private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

    private static GlobalKeyHook singleton;

    // Kept in a field so the delegate lives as long as the hook.
    private readonly LowLevelKeyboardProc proc;

    public static GlobalKeyHook Singleton => singleton ??= new GlobalKeyHook();

    public event EventHandler<GlobalKeyEventArgs> OnKeyDown;

    internal event EventHandler<GlobalKeyEventArgs> OnKeyUp;

    private GlobalKeyHook()
    {
        proc = HookProc;
        SetWindowsHookEx(WH_KEYBOARD_LL, proc, GetModuleHandle(null), 0);
    }

    internal static bool IsDown(int virtualKey) => (GetAsyncKeyState(virtualKey) & 0x8000) != 0;

    private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
    {
        if (nCode >= 0)
        {
            // KBDLLHOOKSTRUCT: vkCode, then scanCode.
            var args = new GlobalKeyEventArgs(Marshal.ReadInt32(lParam, 4));
            if ((int)wParam == WM_KEYUP || (int)wParam == WM_SYSKEYUP)
                OnKeyUp?.Invoke(this, args);
            else
                OnKeyDown?.Invoke(this, args);
        }
        return CallNextHookEx(IntPtr.Zero, nCode, wParam, lParam);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

    [DllImport("user32.dll")]
    private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    private static extern short GetAsyncKeyState(int vKey);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr GetModuleHandle(string lpModuleName);
}

public class KeyboardListenedKey
{
    public ushort ScanCode { get; set; }

    public bool Control { get; set; }

    public bool Alt { get; set; }

    public bool Shift { get; set; }

    public string OtherKey { get; set; }

    public TriggerMethod TriggerMethod { get; set; }
}

public class SampleKeyboardEventHandler
{
    private const int VK_SHIFT = 0x10;
    private const int VK_CONTROL = 0x11;
    private const int VK_MENU = 0x12;

    private readonly KeyboardListenedKey key;
    private readonly Func<GlobalKeyEventArgs, Task> handler;
    private bool pressed;

    public SampleKeyboardEventHandler(KeyboardListenedKey key, Func<GlobalKeyEventArgs, Task> handler)
    {
        this.key = key;
        this.handler = handler;
    }

    internal void KeyDown(GlobalKeyEventArgs e)
    {
        if (e.HardwareScanCode == key.ScanCode)
            pressed = GlobalKeyHook.IsDown(VK_CONTROL) == key.Control
                && GlobalKeyHook.IsDown(VK_MENU) == key.Alt
                && GlobalKeyHook.IsDown(VK_SHIFT) == key.Shift;
    }

    internal void KeyUp(GlobalKeyEventArgs e)
    {
        if (e.HardwareScanCode != key.ScanCode || !pressed)
            return;
        pressed = false;
        // Off the hook's thread, so a slow handler does not hold up the keyboard.
        Task.Run(() => handler(e));
    }
}

/// <summary>
/// Runs the handlers whose keys are pressed, through GlobalKeyHook.Singleton.
/// </summary>
public class KeyboardHookerV1
{
    private readonly List<SampleKeyboardEventHandler> handlers = new();

    public KeyboardHookerV1()
    {
        GlobalKeyHook.Singleton.OnKeyDown += (s, e) => handlers.ForEach(t => t.KeyDown(e));
        GlobalKeyHook.Singleton.OnKeyUp += (s, e) => handlers.ForEach(t => t.KeyUp(e));
    }

    public void AddHandler(SampleKeyboardEventHandler handler) => handlers.Add(handler);

    public void ClearHandler() => handlers.Clear();
}
