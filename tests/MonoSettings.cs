using System;
using System.Configuration;
using System.Reflection;

// Mono's WinForms and System.Web set up their shared state on first use, which is not safe from two threads at once:
// the tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Zenritro.ZENLELIX.Tests
{
    internal static class MonoSettings
    {
        /// <summary>
        /// Mono's System.Web puts its own configuration system in place when the first SOAP proxy is made; in the test
        /// runner's domain, which has no entry assembly, that one no longer finds the test assembly's settings. Before any
        /// test runs, one proxy is made and the domain's own configuration system is put back.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepTheTestSettings()
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            if (configSystem != null)
            {
                object own = configSystem.GetValue(null);
                new Zenritro.ZENLELIX.Business.TestWebService.TestService().Dispose();
                configSystem.SetValue(null, own);
            }
        }
    }
}
