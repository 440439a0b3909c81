// Stand-in for Prism 4.1 (Microsoft.Practices.Prism.Regions): only the members this program calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommonServiceLocator;
using Microsoft.Practices.Prism.ViewModel;

namespace Microsoft.Practices.Prism.Regions
{
    public interface INavigationAware
    {
        bool IsNavigationTarget(NavigationContext navigationContext);
        void OnNavigatedTo(NavigationContext navigationContext);
        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    /// <summary>
    /// Empty in this stub; Prism's NavigationContext carries the navigation service and the target
    /// Uri.
    /// </summary>
    public class NavigationContext
    {
    }

    /// <summary>
    /// Prism's NavigationResult also carries the NavigationContext, which this stub's constructor
    /// does not take.
    /// </summary>
    public class NavigationResult
    {
        public NavigationResult(bool? result, Exception error)
        {
            Result = result;
            Error = error;
        }

        public bool? Result { get; private set; }
        public Exception Error { get; private set; }
    }

    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
        void Remove(object view);
    }

    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>Throws KeyNotFoundException for a name that no region has.</summary>
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
        IRegionManager AddToRegion(string regionName, object view);
        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);
    }

    /// <summary>
    /// Holds the views of one region; ActiveView is the one a ContentControl shows.
    /// </summary>
    public class Region : NotificationObject, IRegion
    {
        readonly ObservableCollection<object> views = new ObservableCollection<object>();
        object activeView;

        public Region(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IEnumerable<object> Views
        {
            get { return views; }
        }

        public object ActiveView
        {
            get { return activeView; }
            set
            {
                activeView = value;
                RaisePropertyChanged(() => ActiveView);
            }
        }

        /// <summary>
        /// The first view added becomes the active one.
        /// </summary>
        public void Add(object view)
        {
            // The same view can be added twice here, whereas Prism's Region throws for a view it
            // already holds.
            views.Add(view);
            if (ActiveView == null)
            {
                ActiveView = view;
            }
        }

        public void Remove(object view)
        {
            // A view not in the region is ignored here, where Prism's Region throws an
            // ArgumentException.
            views.Remove(view);
            if (ActiveView == view)
            {
                ActiveView = null;
            }
        }
    }

    class RegionCollection : KeyedCollection<string, IRegion>, IRegionCollection
    {
        protected override string GetKeyForItem(IRegion item)
        {
            return item.Name;
        }
    }

    [Export(typeof(IRegionManager))]
    public class RegionManager : IRegionManager
    {
        /// <summary>
        /// Makes a region of the control it is set on: a ContentControl shows the active view, an
        /// ItemsControl every view.
        /// </summary>
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(OnRegionNameChanged));

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        static void OnRegionNameChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var manager = (RegionManager)ServiceLocator.Current.GetInstance<IRegionManager>();
            var region = manager.GetOrCreateRegion((string)e.NewValue);
            var itemsControl = target as ItemsControl;
            if (itemsControl != null)
            {
                itemsControl.ItemsSource = region.Views;
            }
            else
            {
                BindingOperations.SetBinding(target, ContentControl.ContentProperty, new Binding("ActiveView") { Source = region });
            }
        }

        readonly RegionCollection regions = new RegionCollection();
        readonly List<KeyValuePair<string, Type>> registeredViews = new List<KeyValuePair<string, Type>>();

        public IRegionCollection Regions
        {
            get { return regions; }
        }

        /// <summary>
        /// A new region is filled with an instance of every view type registered for its name.
        /// </summary>
        Region GetOrCreateRegion(string regionName)
        {
            if (regions.Contains(regionName))
            {
                return (Region)regions[regionName];
            }
            var region = new Region(regionName);
            regions.Add(region);
            foreach (var registered in registeredViews.Where(x => x.Key == regionName).ToList())
            {
                region.Add(ServiceLocator.Current.GetInstance(registered.Value));
            }
            return region;
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            registeredViews.Add(new KeyValuePair<string, Type>(regionName, viewType));
            if (regions.Contains(regionName))
            {
                AddToRegion(regionName, ServiceLocator.Current.GetInstance(viewType));
            }
            return this;
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            GetOrCreateRegion(regionName).Add(view);
            return this;
        }

        /// <summary>
        /// Shows the region's view whose type has the full name source, telling the view models of
        /// the view it leaves and of the view it shows; no such view: Result false.
        /// </summary>
        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            // Unlike Prism, no view is created for a source the region lacks, IsNavigationTarget
            // is never asked, and only the DataContext, not the view itself, is told of the
            // navigation.
            var region = (Region)regions[regionName];
            var view = region.Views.FirstOrDefault(x => x.GetType().FullName == source);
            if (view == null)
            {
                navigationCallback(new NavigationResult(false, null));
                return;
            }
            try
            {
                var context = new NavigationContext();
                var from = NavigationAware(region.ActiveView);
                if (from != null)
                {
                    from.OnNavigatedFrom(context);
                }
                region.ActiveView = view;
                var to = NavigationAware(view);
                if (to != null)
                {
                    to.OnNavigatedTo(context);
                }
            }
            catch (Exception error)
            {
                navigationCallback(new NavigationResult(false, error));
                return;
            }
            navigationCallback(new NavigationResult(true, null));
        }

        /// <summary>
        /// The view's DataContext, read by reflection so that views of any kind can be navigated.
        /// </summary>
        static INavigationAware NavigationAware(object view)
        {
            var dataContext = view == null ? null : view.GetType().GetProperty("DataContext");
            return dataContext == null ? null : dataContext.GetValue(view, null) as INavigationAware;
        }
    }
}
