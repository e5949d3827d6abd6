using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body the way Unity enters play mode: in a fresh domain (its own copies of the engine, the game and
    /// these tests, so no static survives from another test), with its own saved-data folder.
    /// The body must not capture variables: it runs on the fresh copy of its own code.
    /// </summary>
    public static class World
    {
        public static void Run(Action body, string persistentDataPath = null)
        {
            var dir = persistentDataPath ?? NewDataFolder();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
            var domain = new Domain();
            try
            {
                var method = body.Method;
                var copy = domain.LoadFromAssemblyPath(method.DeclaringType.Assembly.Location)
                    .ManifestModule.ResolveMethod(method.MetadataToken);
                var target = copy.IsStatic ? null : RuntimeHelpers.GetUninitializedObject(copy.DeclaringType);
                try { copy.Invoke(target, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
                domain.Unload();
            }
        }

        public static string NewDataFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        sealed class Domain : AssemblyLoadContext
        {
            public Domain() : base(true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (name.Name.StartsWith("xunit") || name.Name == "Newtonsoft.Json" || name.Name == "System.Reactive") return null;
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }
    }
}
