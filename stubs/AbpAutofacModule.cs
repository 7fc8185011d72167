// Stand-in for Volo.Abp.Autofac, which no registry here serves: a module that adds nothing, so the
// program runs on ABP's own Microsoft.Extensions.DependencyInjection container.
using Volo.Abp.Modularity;

namespace Volo.Abp.Autofac;

public class AbpAutofacModule : AbpModule
{
}
