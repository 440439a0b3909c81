// Stand-in for Prism 4.1 (Microsoft.Practices.Prism.Modularity and its MEF export attribute): only
// the members this program calls.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public interface IModuleCatalog
    {
    }

    public class ModuleCatalog : IModuleCatalog
    {
    }

    public class ConfigurationModuleCatalog : ModuleCatalog
    {
    }
}

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    /// <summary>
    /// Exports the module as IModule, so the bootstrapper creates and initialises it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
        }
    }
}
