// Stand-in for EPiServer.Framework initialization: the engine that runs [InitializableModule]s in dependency order.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Framework
{
    public interface IInitializableModule
    {
        void Initialize(Initialization.InitializationEngine context);
        void Uninitialize(Initialization.InitializationEngine context);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies) => Dependencies = dependencies;

        public Type[] Dependencies { get; }
    }
}

namespace EPiServer.Framework.Initialization
{
    /// <summary>
    /// This engine runs the modules once at start and has no shutdown step that calls Uninitialize,
    /// which EPiServer's engine does when the site stops.
    /// </summary>
    public class InitializationEngine
    {
        /// <summary>The assemblies that reference the host API (the add-ons and the site), set by <see cref="Start"/>.</summary>
        public static IList<Assembly> Assemblies { get; private set; } = new List<Assembly>();

        public IList<object> Modules { get; private set; }

        /// <summary>Loads every assembly in <paramref name="binFolder"/>, configures the container from every
        /// IConfigurableModule, then initializes every IInitializableModule, dependencies first.</summary>
        public static InitializationEngine Start(string binFolder)
        {
            foreach (string file in Directory.GetFiles(binFolder, "*.dll"))
            {
                try { Assembly.LoadFrom(file); } catch (Exception) { }
            }
            Assembly host = typeof(InitializationEngine).Assembly;
            Assemblies = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == host || a.GetReferencedAssemblies().Any(r => r.Name == host.GetName().Name))
                .Distinct().ToList();

            var engine = new InitializationEngine();
            var ordered = new List<Type>();
            foreach (Type t in Types().Where(t => t.IsDefined(typeof(InitializableModuleAttribute), false)
                     && (typeof(IInitializableModule).IsAssignableFrom(t) || typeof(IConfigurableModule).IsAssignableFrom(t))))
            {
                AddWithDependencies(t, ordered, new HashSet<Type>());
            }
            engine.Modules = ordered.Select(Activator.CreateInstance).ToList();

            var services = new ServiceCollection();
            var context = new ServiceConfigurationContext(services);
            foreach (IConfigurableModule module in engine.Modules.OfType<IConfigurableModule>())
            {
                module.ConfigureContainer(context);
            }
            ServiceLocator.SetLocator(new ServiceProviderLocator(services.BuildServiceProvider()));
            foreach (IInitializableModule module in engine.Modules.OfType<IInitializableModule>())
            {
                module.Initialize(engine);
            }
            return engine;
        }

        /// <summary>All loadable types of the scanned assemblies.</summary>
        public static IEnumerable<Type> Types()
        {
            foreach (Assembly a in Assemblies)
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types)
                {
                    yield return t;
                }
            }
        }

        private static void AddWithDependencies(Type module, List<Type> ordered, HashSet<Type> visiting)
        {
            bool isModule = typeof(IInitializableModule).IsAssignableFrom(module) || typeof(IConfigurableModule).IsAssignableFrom(module);
            if (!isModule || ordered.Contains(module) || !visiting.Add(module))
            {
                return;
            }
            foreach (ModuleDependencyAttribute dep in module.GetCustomAttributes(typeof(ModuleDependencyAttribute), true))
            {
                foreach (Type d in dep.Dependencies)
                {
                    AddWithDependencies(d, ordered, visiting);
                }
            }
            ordered.Add(module);
        }
    }
}

namespace EPiServer.Framework.TypeScanner
{
    public class TypeRelater { }
}
