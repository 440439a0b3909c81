// Stand-in for Prism 4.1 (Microsoft.Practices.Prism.MefExtensions): only the members this program
// calls.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions
{
    public abstract class MefBootstrapper
    {
        protected AggregateCatalog AggregateCatalog { get; set; }
        protected CompositionContainer Container { get; set; }
        protected DependencyObject Shell { get; set; }

        protected abstract DependencyObject CreateShell();

        protected virtual void InitializeShell()
        {
        }

        protected virtual IModuleCatalog CreateModuleCatalog()
        {
            return new ModuleCatalog();
        }

        /// <summary>
        /// Adds this assembly, so the event aggregator and the region manager are exported.
        /// </summary>
        protected virtual void ConfigureAggregateCatalog()
        {
            AggregateCatalog.Catalogs.Add(new AssemblyCatalog(typeof(MefBootstrapper).Assembly));
        }

        /// <summary>
        /// The ServiceLocator is set before the shell is made; modules are created and initialised
        /// after it.
        /// </summary>
        public void Run()
        {
            CreateModuleCatalog();
            AggregateCatalog = new AggregateCatalog();
            ConfigureAggregateCatalog();
            Container = new CompositionContainer(AggregateCatalog, true);
            var locator = new MefServiceLocatorAdapter(Container);
            ServiceLocator.SetLocatorProvider(() => locator);
            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            foreach (var module in Container.GetExportedValues<IModule>())
            {
                module.Initialize();
            }
        }
    }

    /// <summary>
    /// Answers ServiceLocator requests from a MEF container, by the type's contract name.
    /// </summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        readonly CompositionContainer container;

        public MefServiceLocatorAdapter(CompositionContainer container)
        {
            this.container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return container.GetExportedValue<object>(key ?? AttributedModelServices.GetContractName(serviceType));
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return container.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType));
        }
    }
}
