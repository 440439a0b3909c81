/*
 * Provides the notification-area icon and menu that drive the hidden shell window. Menu clicks and
 * keyword strings arriving through RequestNavigationEvent reach the same handlers. Each handler
 * sets who owns the gripper controller, publishes a NavigationEvent for the shell view model, and
 * adjusts the window. Quit asks for confirmation before shutting the application down, and the
 * window's Closed event disposes the icon.
 */
namespace solvivio.gripper.app
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.Events;
    using CommonServiceLocator;
    using Brirarel.CommonService.Events;
    using solvivio.gripper.app.Properties;
    using solvivio.gripper.controllers;
    using solvivio.gripper.module.grippers;
    using solvivio.gripper.module.service;
    using solvivio.gripper.module.teaching;
    using solvivio.gripper.module.toolbar;
    using solvivio.gripper.infrastructure.Event;
    using solvivio.gripper.infrastructure.Region;

    public class TrayIcon
    {
        /// <summary>
        /// Gripper controller whose ControlOwner every view handler sets.
        /// </summary>
        SolvivioGripperController controller;
        private IEventAggregator eventAggregator;
        private NotifyIcon NotificationIconObject;
        private Window MainWindow;
        private System.Windows.Forms.ContextMenuStrip ContextMenu;
        /// <summary>
        /// Services come from the global service locator because Shell creates this object with
        /// new.
        /// </summary>
        public TrayIcon(Window window)
        {
            if (eventAggregator == null)
            {
                eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            }
            if (controller == null)
            {
                controller = ServiceLocator.Current.GetInstance<SolvivioGripperController>();
            }
            MainWindow = window;
            MainWindow.Closed += this.Shell_Closed;
            MainWindow.IsVisibleChanged += Shell_IsVisibleChanged;
            MainWindow.Hide();        
            InitTray();
            // Other code can drive the tray menu by publishing a keyword. UI-thread delivery lets
            // the handlers touch the window directly.
            eventAggregator.GetEvent<RequestNavigationEvent>().Subscribe(SubscribeRequestNavigationEvent, ThreadOption.UIThread);
        }
        private void SubscribeRequestNavigationEvent(string menu)
        {
            // Handlers called from here get a null sender, which they treat as a request from the
            // web service side. Unknown keywords are ignored.
            switch(menu)
            {
                case "service":
                    OnContextMenuServiceClick(null, null);
                    break;
                case "grippers":
                    OnContextMenuGrippersClick(null, null);
                    break;
                case "teaching":
                    OnContextMenuTeachingClick(null, null);
                    break;
                case "toolbar":
                    OnContextMenuToolbarClick(null, null);
                    break;
                // "hide" hides the window and then selects the service view, so the window stays
                // hidden because the service handler never shows it.
                case "hide":
                    MainWindow.Hide();
                    OnContextMenuServiceClick(null, null);
                    break;
                default:
                    break;
            }
        }
        private void InitTray()
        {

            try
            {
                // Errors while building the menu or icon are swallowed, leaving the tray
                // incomplete without stopping startup.
                ContextMenu = new System.Windows.Forms.ContextMenuStrip();
                ContextMenu.Items.Add(new ToolStripMenuItem("Service", null, OnContextMenuServiceClick));//Service
                ContextMenu.Items.Add(new ToolStripMenuItem("Grippers", null, OnContextMenuGrippersClick));//Grippers
                ContextMenu.Items.Add(new ToolStripMenuItem("Teaching", null, OnContextMenuTeachingClick));//Teaching
                ContextMenu.Items.Add(new ToolStripMenuItem("Toolbar", null, OnContextMenuToolbarClick));//Toolbar
                ContextMenu.Items.Add(new ToolStripMenuItem("Quit", null, OnContextMenuCloseClick));//Quit

                //System.Windows.Forms.NotifyIcon对象            
                NotificationIconObject = new NotifyIcon();
                NotificationIconObject.Icon = Resources.RQ_2F;
                NotificationIconObject.Text = "Solvivio";
                NotificationIconObject.ContextMenuStrip = ContextMenu;
                // The icon appears only once Visible is set, after its icon, text and menu are
                // assigned.
                NotificationIconObject.Visible = true;
                NotificationIconObject.DoubleClick += new EventHandler(OnTrayIconDoubleClick);
            }
            catch (Exception)
            {
            }
        }
        private void OnContextMenuServiceClick(object sender, EventArgs e)
        {
            // A null sender means the call came from SubscribeRequestNavigationEvent, so the web
            // service owns control. A real menu click passes its item and sets ownership to None.
            // All four view handlers follow this rule.
            if(sender == null)
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.WebService;
            }
            else
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.None;
            }
            // The shell view model receives this event and navigates the main region to the
            // service MainView if that view is registered.
            NavigationEventParameter param = new NavigationEventParameter(typeof(ServiceUIModule), RegionNames.MainRegion, typeof(solvivio.gripper.module.service.Views.MainView), "");
            eventAggregator.GetEvent<NavigationEvent>().Publish(param);
            // Unlike the other three views, Service neither shows the window nor changes its
            // style; it only drops Topmost.
            MainWindow.Topmost = false;
        }
        private void OnContextMenuGrippersClick(object sender, EventArgs e)
        {
            if (sender == null)
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.WebService;
            }
            else
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.None;
            }
            NavigationEventParameter param = new NavigationEventParameter(typeof(GrippersUIModule), RegionNames.MainRegion, typeof(solvivio.gripper.module.grippers.Views.MainView), "");
            eventAggregator.GetEvent<NavigationEvent>().Publish(param);
            // The gripper, teaching and toolbar views show the window borderless and above other
            // windows.
            MainWindow.WindowStyle = WindowStyle.None;
            MainWindow.Topmost = true;
            MainWindow.Show();
        }
        private void OnContextMenuTeachingClick(object sender, EventArgs e)
        {
            if (sender == null)
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.WebService;
            }
            else
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.None;
            }
            // Same ownership rule and window handling as the gripper view, aimed at the teaching
            // MainView.
            NavigationEventParameter param = new NavigationEventParameter(typeof(TeachingUIModule), RegionNames.MainRegion, typeof(solvivio.gripper.module.teaching.Views.MainView), "");
            eventAggregator.GetEvent<NavigationEvent>().Publish(param);
            MainWindow.WindowStyle = WindowStyle.None;
            MainWindow.Topmost = true;
            MainWindow.Show();
        }
        private void OnContextMenuToolbarClick(object sender, EventArgs e)
        {
            if (sender == null)
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.WebService;
            }
            else
            {
                controller.ControlOwner = SolvivioGripperController._ControlOwner.None;
            }
            // Same pattern again, aimed at the toolbar MainView.
            NavigationEventParameter param = new NavigationEventParameter(typeof(ToolbarUIModule), RegionNames.MainRegion, typeof(solvivio.gripper.module.toolbar.Views.MainView), "");
            eventAggregator.GetEvent<NavigationEvent>().Publish(param);
            MainWindow.WindowStyle = WindowStyle.None;
            MainWindow.Topmost = true;
            MainWindow.Show();
        }
        private void OnContextMenuCloseClick(object sender, EventArgs e)
        {
             // The box has no owner window, so it can appear while the shell is hidden; OK is the
             // default button.
             MessageBoxResult result =
            System.Windows.MessageBox.Show("Are you sure you want to quit?", "Solvivio", System.Windows.MessageBoxButton.OKCancel,
            System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.OK, System.Windows.MessageBoxOptions.DefaultDesktopOnly);
             if (result == System.Windows.MessageBoxResult.OK)
             {
                 // Shutdown is queued on the dispatcher so the menu click handler returns before
                 // the application exits.
                 System.Windows.Application.Current.Dispatcher.BeginInvoke(
                new Action(() => {System.Windows.Application.Current.Shutdown(); }));        
             }
        }
        private void OnTrayIconDoubleClick(object sender, EventArgs e)
        {
            // Double-clicking restores a normal bordered window and brings it forward, while
            // Topmost keeps the value the last menu choice set.
            MainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
            MainWindow.WindowState = WindowState.Normal;
            MainWindow.Visibility = Visibility.Visible;
            MainWindow.Show();
            MainWindow.Activate();
        }
        /// <summary>
        /// Hiding the icon before disposing it removes it from the notification area at once.
        /// </summary>
        public void Dispose()
        {
            //触发System.Windows.Forms.NotifyIcon的Dispose方法            
            NotificationIconObject.Visible = false;
            NotificationIconObject.Dispose();
        }
        private void Shell_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        private void Shell_Closed(object sender, EventArgs e)
        {
            // Exceptions from Dispose are swallowed so they cannot escape the Closed event.
            try
            {
                Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
