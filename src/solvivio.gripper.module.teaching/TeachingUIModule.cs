/*
 * Registers MainView with the main region and TeachingView with the teaching region. The
 * registration happens in OnImportsSatisfied, once MEF has injected the region manager, because
 * Initialize does nothing.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using System.ComponentModel.Composition;
using solvivio.gripper.infrastructure.Region;
using solvivio.gripper.module.teaching.Views;
namespace solvivio.gripper.module.teaching
{
    [ModuleExport(typeof(TeachingUIModule))]
    public class TeachingUIModule : IModule, IPartImportsSatisfiedNotification
    {
        [Import]
        private IRegionManager regionManager;
        
        public void Initialize() { }
        
        public void OnImportsSatisfied()
        {
            regionManager.RegisterViewWithRegion(RegionNames.MainRegion, typeof(MainView));
            regionManager.RegisterViewWithRegion(RegionNames.TeachingRegion, typeof(TeachingView));
        }
    }
}
