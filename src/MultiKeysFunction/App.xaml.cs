using Microsoft.Extensions.DependencyInjection;
using System;
using System.Windows;
using Volo.Abp;

namespace MultiKeysFunction;

/// <summary>
/// Starts the ABP application of MultiKeysFunctionModule and shows MainWindow.
/// </summary>
public partial class App : Application
{
    private IAbpApplicationWithInternalServiceProvider abpApplication;

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // appsettings.json is read from the program's own folder, where CommonHelper saves it.
        abpApplication = AbpApplicationFactory.Create<MultiKeysFunctionModule>(options => options.Configuration.BasePath = AppContext.BaseDirectory);
        abpApplication.Initialize();

        // Set before MainWindow is made: ChangeBatterySettingView reads it in its constructor.
        DISource.ServiceProvider = abpApplication.ServiceProvider;

        MainWindow = abpApplication.ServiceProvider.GetRequiredService<MainWindow>();
        MainWindow.Show();
    }

    protected override void OnExit(ExitEventArgs e)
    {
        abpApplication.Shutdown();
        base.OnExit(e);
    }
}
