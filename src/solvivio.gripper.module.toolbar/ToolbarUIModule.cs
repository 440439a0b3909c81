/*
 * Toolbar module; MEF calls OnImportsSatisfied after setting the private regionManager field, and
 * the registration is done there, leaving Initialize empty.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using solvivio.gripper.infrastructure.Region;
using solvivio.gripper.module.toolbar.Views;
using System.ComponentModel.Composition;

namespace solvivio.gripper.module.toolbar
{
    /// <summary>
    /// Registers MainView with the main region once MEF has filled regionManager.
    /// </summary>
    [ModuleExport(typeof(ToolbarUIModule))]
    public class ToolbarUIModule : IModule, IPartImportsSatisfiedNotification
    {
        [Import]
        private IRegionManager regionManager;

        public void Initialize() { }

        public void OnImportsSatisfied()
        {
            // By type, so the region manager resolves a MainView now if MainRegion already exists,
            // else when MainRegion is made.
            regionManager.RegisterViewWithRegion(RegionNames.MainRegion, typeof(MainView));
        }
    }
}
