/*
 * View model of the shell that carries out navigation for the whole app. A publisher of
 * NavigationEvent, such as the tray icon, gets its view shown in the named region, provided a view
 * of that type is already registered there. Unregistered views and navigation errors are only
 * written to the console.
 */
namespace solvivio.gripper.app
{
    using System;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using Microsoft.Practices.Prism.Events;
    using Microsoft.Practices.Prism.Regions;
    using Microsoft.Practices.Prism.ViewModel;
    using CommonServiceLocator;
    using Brirarel.CommonService.Events;
    using solvivio.gripper.module.grippers;
    using solvivio.gripper.module.service;
    using solvivio.gripper.module.service.Views;
    using solvivio.gripper.module.teaching;
    using solvivio.gripper.module.toolbar;

    [Export]
    public class ShellViewModel : NotificationObject, IPartImportsSatisfiedNotification
    {
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator = null;
        [ImportingConstructor]
        public ShellViewModel(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            this.regionManager = regionManager;
            this.eventAggregator = eventAggregator;
            // UIThread delivery runs the handler on the dispatcher, so region navigation happens
            // on the UI thread whatever thread published the event.
            eventAggregator.GetEvent<NavigationEvent>().Subscribe(SubscribeNavigationEvent, ThreadOption.UIThread);
        }
        private void SubscribeNavigationEvent(NavigationEventParameter obj)
        {
            if (obj == null)
            {
                return;
            }

            // ViewName is compared with each view's full type name, so it must be
            // namespace-qualified. The Regions indexer is used directly, so the region must
            // already exist.
            if (regionManager.Regions[obj.RegionName].Views.Any(x => x.GetType().FullName == obj.ViewName) == false)
            {
                Console.WriteLine("=============== SubscribeNavigationEvent Not Registered: " + obj.ViewName);
                return;
            }
            // The callback writes Result even when Error is set.
            regionManager.RequestNavigate(obj.RegionName, obj.ViewName, (nr) =>
            {
                if (nr.Error != null)
                {
                    Console.WriteLine("=============== SubscribeNavigationEvent Error: " + nr.Error);
                }

                Console.WriteLine("=============== SubscribeNavigationEvent Result: " + nr.Result);                
            });
        }
        public void OnImportsSatisfied()
        {
        }
    }
}
