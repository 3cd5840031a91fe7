/*
 * Options object carrying an array of extra assemblies; the property stays null until set.
 */
using System.Reflection;

namespace Norvilio.Components.Hybrid;

public class HybridAppOptions
{
    public Assembly[] AdditionalAssemblies { get; set; }
}
