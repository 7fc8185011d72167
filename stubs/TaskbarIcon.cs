// Stand-in for Hardcodet.NotifyIcon.Wpf, which no registry here serves: a tray icon on Windows
// Forms' NotifyIcon with only the members MultiKeysFunction calls.
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;

namespace Hardcodet.Wpf.TaskbarNotification;

public class TaskbarIcon
{
    private readonly NotifyIcon notifyIcon = new() { Visible = true };

    public TaskbarIcon()
    {
        notifyIcon.MouseClick += (s, e) =>
        {
            if (e.Button == MouseButtons.Left)
                LeftClickCommand?.Execute(null);
        };
    }

    public Icon Icon
    {
        get => notifyIcon.Icon;
        set => notifyIcon.Icon = value;
    }

    public ICommand LeftClickCommand { get; set; }
}
