/*
 * Hosts the global keyboard hook and registers a handler for every binding of each enabled hook
 * group; the handler resolves the function handler for that group from the container on each key
 * press. The handlers are built at startup, and each AppconfigChangeMessage clears them all and
 * rebuilds them from the options the message carries. When the battery hook is enabled, a tray
 * icon is opened and closing the window only hides it, so the icon can bring it back.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Hardcodet.Wpf.TaskbarNotification;
using KeyboardHook;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using MultiKeysFunction.FunctionHandlers;
using MultiKeysFunction.Messages;
using MultiKeysFunction.Plugin;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Volo.Abp.DependencyInjection;
using WindowsApplication = System.Windows.Forms.Application;

namespace MultiKeysFunction;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    // 全局键盘钩子
    private readonly KeyboardHookerV1 KeyboardHooker;

    private readonly ILogger<MainWindow> Logger;

    public IAbpLazyServiceProvider LazyServiceProvider { get; }

    private readonly DelayAction delayAction = new();

    private bool isEnableBattery = false;

    public MainWindow(IOptions<KeyboardHookerOptions> options, IAbpLazyServiceProvider lazyServiceProvider)
    {
        InitializeComponent();
        Closing += MainWindow_Closing;

        Logger = lazyServiceProvider.LazyGetRequiredService<ILogger<MainWindow>>();

        // Registered through the weak messenger, so the subscription does not keep the window
        // alive; the battery settings view sends this message after every save.
        WeakReferenceMessenger.Default.Register<AppconfigChangeMessage>(this, OnAppconfigChange);

        KeyboardHooker = new();

        // Compares hook names case-insensitively, so "Battery" or "battery" in configuration both
        // count.
        isEnableBattery = options.Value.Hooks.Any(t => t.Key.ToLower() == "battery" && t.Value.IsEnable == true);
        if (isEnableBattery)
        {
            // 启动状态栏图标
            WindowsTaskbarIcon.Open();
        }

        LoadConfig(options.Value);
        // Assigned after LoadConfig, which works because the handler lambdas read it only when a
        // key fires, not while they are being registered.
        LazyServiceProvider = lazyServiceProvider;
    }

    private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Cancelling keeps the window alive and hidden; a left click on the tray icon makes it
        // visible again.
        if (isEnableBattery)
        {
            Visibility = Visibility.Hidden;
            e.Cancel = true;
        }
    }

    private void OnAppconfigChange(object s, AppconfigChangeMessage msg)
    {
        // Without clearing, each reload would add another handler for every binding, and one key
        // press would run its function more than once.
        KeyboardHooker.ClearHandler();

        LoadConfig(msg.Value);
    }

    private void LoadConfig(KeyboardHookerOptions options)
    {
        // 只加载开启的
        foreach (var (name, hooksConfig) in options.Hooks.Where(t => t.Value.IsEnable))
        {
            foreach (var config in hooksConfig.Config)
            {
                // The cast keeps only the low 16 bits of the configured scan code, so values above
                // 65535 wrap around.
                var listenedKey = new KeyboardListenedKey()
                {
                    ScanCode = (ushort)config.ScanCode,
                    Alt = config.Alt,
                    Control = config.Control,
                    Shift = config.Shift,
                    OtherKey = config.OtherKey,
                    TriggerMethod = TriggerMethod.Press // 修改触发类型, 摁下-抬起, 因为有些短按没效果, 也有些长按都触发, 智能短按触发
                };

                // Each lambda captures its own name and config; the handler is resolved again on
                // every press, so how long it lives depends on its registration in the container.
                KeyboardHooker.AddHandler(new SampleKeyboardEventHandler(listenedKey, args =>
                {
                    // 获取对应的功能处理器
                    if (LazyServiceProvider.LazyGetRequiredService(options.FunctionHandlerDic[name]) is not IFunctionHandler handler)
                    {
                        Logger.LogError("FunctionHandler {Name} not found!", name);
                        return Task.CompletedTask;
                    }
                    // The whole binding, Parameters included, is passed along, so one handler type
                    // can serve several keys.
                    return handler.HandleAsync(config);
                }));
            }
        }
    }
}

/// <summary>
/// Represents the taskbar icon of battery plugin
/// </summary>
public static class WindowsTaskbarIcon
{
    private static TaskbarIcon WindowsNotifyIcon { get; set; }

    /// <summary>
    /// Open the taskbar icon of battery plugin
    /// </summary>
    public static void Open()
    {
        // The icon is created on the first call only; later calls reuse it.
        if (WindowsNotifyIcon == null)
            InitNotifyIcon();
    }

    private static void InitNotifyIcon()
    {
        WindowsNotifyIcon = new TaskbarIcon();
        // Uses the running executable's own icon.
        WindowsNotifyIcon.Icon = Icon.ExtractAssociatedIcon(WindowsApplication.ExecutablePath);
        WindowsNotifyIcon.LeftClickCommand = new RelayCommand(() =>
        {
            // Restores the window from both the hidden state (closed while the battery hook is on)
            // and the minimized state before showing it.
            if (Application.Current.MainWindow.Visibility == Visibility.Hidden)
                Application.Current.MainWindow.Visibility = Visibility.Visible;

            if (Application.Current.MainWindow.WindowState == WindowState.Minimized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
                Application.Current.MainWindow.Activate();
            }
            Application.Current.MainWindow.Show();
        });
    }

}
