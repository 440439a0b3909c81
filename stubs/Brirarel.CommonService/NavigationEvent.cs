// Stand-in for Brirarel.CommonService.Events: only the members this program calls.
using System;
using Microsoft.Practices.Prism.Events;

namespace Brirarel.CommonService.Events
{
    /// <summary>
    /// Asks the shell to show a view of a region.
    /// </summary>
    public class NavigationEvent : CompositePresentationEvent<NavigationEventParameter>
    {
    }

    public class NavigationEventParameter
    {
        public NavigationEventParameter(Type module, string regionName, Type view, string parameter)
        {
            RegionName = regionName;
            ViewName = view.FullName;
        }

        public string RegionName { get; private set; }

        /// <summary>The full name of the view's type.</summary>
        public string ViewName { get; private set; }
    }
}
