using System;
using System.Windows.Markup;

namespace MultiKeysFunction;

// IServiceProvider must register in process(must before ServiceProvider.GetService call)
public class DISource : MarkupExtension
{
    /// <summary>
    /// Represent a IServiceProvider to FROM markup to ServiceProvider.GetService.
    /// </summary>
    public static IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Represent a second Resolver to DISource.
    /// </summary>
    public static Func<Type, object, string, object> Resolver { get; set; }

    /// <summary>
    /// Type, Key and Name are passed to Resolver in that order.
    /// </summary>
    public Type Type { get; set; }

    public object Key { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// Ignores the markup service provider: Type comes from the static ServiceProvider, and
    /// Resolver is asked only when that gives null.
    /// </summary>
    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return ServiceProvider.GetService(Type) ?? Resolver?.Invoke(Type, Key, Name);
    }
}
