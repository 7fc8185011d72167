/*
 * Registers the main window as one shared instance and binds KeyboardHookerOptions from
 * configuration. Customer is read here, while the required Hooks section is bound inside the
 * options lambda when the options are built; a missing Hooks section throws at startup.
 */
using Volo.Abp.Autofac;
using Volo.Abp.Modularity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;

namespace MultiKeysFunction;

[DependsOn(typeof(AbpAutofacModule))]
public class MultiKeysFunctionModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<MainWindow>();

        IConfiguration configuration = context.Services.GetConfiguration();
        var customer = configuration.GetValue<ECustomer>("Customer");
        var hooks = configuration.GetRequiredSection("Hooks");
        context.Services.Configure<KeyboardHookerOptions>(options =>
        {
            options.Customer = customer;
            // Replaces the empty default dictionary; FunctionHandlerDic keeps the table from the
            // constructor because nothing here touches it.
            options.Hooks = hooks.Get<Dictionary<string, HooksConfig>>();
        });
    }
}
