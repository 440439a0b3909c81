/*
 * Publishing a NavigationEvent through the container's event aggregator makes the named view type
 * active in its region. INavigationAware data contexts of the views get from and to calls. A type
 * that was never added to the region leaves the active view and its calls unchanged.
 */
using System.Collections.Generic;
using Brirarel.CommonService.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using solvivio.gripper.app;
using Xunit;

namespace solvivio.gripper.tests
{
    public class NavigationTests
    {
        class Model : INavigationAware
        {
            /// <summary>
            /// Calls are recorded in order, so each assertion shows exactly which callbacks a
            /// view's model received.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public bool IsNavigationTarget(NavigationContext navigationContext) { return true; }
            public void OnNavigatedTo(NavigationContext navigationContext) { Calls.Add("to"); }
            public void OnNavigatedFrom(NavigationContext navigationContext) { Calls.Add("from"); }
        }

        class View
        {
            public object DataContext { get; set; }
        }

        class FirstView : View { }
        class SecondView : View { }
        class NeverAddedView : View { }

        [Fact]
        public void NavigationEventShowsAViewOfTheRegionAndDropsOneNeverAdded()
        {
            // ShellViewModel is resolved before anything is published, so it exists when the event
            // is sent.
            Program.Get<ShellViewModel>();
            var first = new FirstView { DataContext = new Model() };
            var second = new SecondView { DataContext = new Model() };
            Program.Get<IRegionManager>().AddToRegion("NavigationRegion", first).AddToRegion("NavigationRegion", second);
            var region = (Region)Program.Get<IRegionManager>().Regions["NavigationRegion"];
            var navigation = Program.Get<IEventAggregator>().GetEvent<NavigationEvent>();

            navigation.Publish(new NavigationEventParameter(typeof(ShellViewModel), "NavigationRegion", typeof(SecondView), ""));
            Assert.Same(second, region.ActiveView);
            // The first view gets the from call, so it was the active view before the event.
            Assert.Equal(new[] { "from" }, ((Model)first.DataContext).Calls);
            Assert.Equal(new[] { "to" }, ((Model)second.DataContext).Calls);

            // NeverAddedView was never put in the region, so the event finds no view to show: the
            // active view stays and its model gets no second call.
            navigation.Publish(new NavigationEventParameter(typeof(ShellViewModel), "NavigationRegion", typeof(NeverAddedView), ""));
            Assert.Same(second, region.ActiveView);
            Assert.Equal(new[] { "to" }, ((Model)second.DataContext).Calls);
        }
    }
}
