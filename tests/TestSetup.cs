using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Pelvodor.Tests
{
    /// <summary>
    /// Points the user's application data, and so the plug-in's configurations folder, at an empty
    /// temporary folder before any test reads it.
    /// </summary>
    internal static class TestSetup
    {
        [ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "pelvodor-tests-" + Guid.NewGuid()));
        }
    }
}
