/*
 * Registers the main view with the main region as a Prism module that MEF discovers. All of its
 * work happens once MEF has injected the region manager.
 */
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Regions;
using solvivio.gripper.infrastructure.Region;
using solvivio.gripper.module.grippers.Views;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;
using solvivio.gripper.controllers;
using CommonServiceLocator;

namespace solvivio.gripper.module.grippers
{
    [ModuleExport(typeof(GrippersUIModule))]
    public class GrippersUIModule : IModule, IPartImportsSatisfiedNotification
    {
        [Import]
        private IRegionManager regionManager;
        public void Initialize()
        {
            
        }

        public void OnImportsSatisfied()
        {
            // Initialize is empty, so this registration relies on regionManager already having
            // been injected when MEF calls OnImportsSatisfied.
            regionManager.RegisterViewWithRegion(RegionNames.MainRegion, typeof(MainView));
        }
    }

}
