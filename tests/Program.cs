using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.Prism.Modularity;
using Xunit;

// The tests share one controller and one stand-in line.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace solvivio.gripper.tests
{
    /// <summary>
    /// The program's parts joined as BootStrapper joins them, as far as Mono runs them: one MEF
    /// container over the Prism stand-in's assembly and the seven that BootStrapper adds, with the
    /// ServiceLocator set to it. The shell and the views are WPF types, which Mono cannot load, and
    /// the modules make views: they are left out.
    /// </summary>
    static class Program
    {
        static readonly Lazy<IServiceLocator> locator = new Lazy<IServiceLocator>(() =>
        {
            var types = new[]
            {
                typeof(MefBootstrapper), typeof(app.BootStrapper), typeof(controllers.SolvivioGripperController),
                typeof(service.SolvivioXmlRpcService), typeof(module.service.ServiceUIModule),
                typeof(module.grippers.GrippersUIModule), typeof(module.teaching.TeachingUIModule),
                typeof(module.toolbar.ToolbarUIModule)
            }.SelectMany(x => LoadableTypes(x.Assembly)).Where(IsPart);
            var adapter = new MefServiceLocatorAdapter(new CompositionContainer(new TypeCatalog(types), true));
            ServiceLocator.SetLocatorProvider(() => adapter);
            // The tests have no UI thread: the event aggregator is made where no SynchronizationContext
            // is current, so UIThread handlers run as the event is published.
            Task.Run(() => adapter.GetInstance<IEventAggregator>()).Wait();
            return adapter;
        });

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null);
            }
        }

        /// <summary>
        /// A type that loads whole and is not a module; loading one that uses WPF throws.
        /// </summary>
        static bool IsPart(Type type)
        {
            try
            {
                return !typeof(IModule).IsAssignableFrom(type);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        public static T Get<T>()
        {
            return locator.Value.GetInstance<T>();
        }

        /// <summary>The serial port of the stand-in gripper line (stubs/gripper/run).</summary>
        public static string GripperPort
        {
            get { return Environment.GetEnvironmentVariable("GRIPPER_PORT"); }
        }
    }
}
