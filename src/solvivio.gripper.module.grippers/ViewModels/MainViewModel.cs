/*
 * Drives the main screen by managing the serial connection to the gripper controller and showing
 * one summary panel for each gripper the controller reports. A single shared instance resolves its
 * region manager, event aggregator and controller from the service locator. It subscribes to
 * RequestUpdateNodesEvent so other code can ask for the panels to be rebuilt on the UI thread. The
 * open, close, auto-initialize and scan commands call the controller and then copy its state back
 * into bindable properties. UpdateGrippers is the central step: it clears the summary region and
 * adds one panel per gripper id, with the UI work queued on the dispatcher.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using System.Windows.Documents;
using System.ComponentModel.Composition;
using solvivio.gripper.controllers;
using System.IO.Ports;
using CommonServiceLocator;
using Microsoft.Practices.Prism.Regions;
using solvivio.gripper.infrastructure.Event;
using solvivio.gripper.infrastructure.Region;
using System.Collections.ObjectModel;
using Brirarel.CommonService.Controls;

namespace solvivio.gripper.module.grippers.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class MainViewModel : NotificationObject, INavigationAware
    {
        private IRegionManager regionManager;
        private IEventAggregator eventAggregator;
        private static readonly object padlock = new object();
        private SolvivioGripperController _Controller;
        public SolvivioGripperController Controller
        {
            get
            {
                if (_Controller == null)
                {
                    lock (padlock)
                    {
                        _Controller = ServiceLocator.Current.GetInstance<SolvivioGripperController>();
                    }
                }
                return _Controller;
            }
        }
        private bool _IsLocalMode = true;
        public bool IsLocalMode
        {
            get { return _IsLocalMode; }
            set
            {
                _IsLocalMode = value;
                RaisePropertyChanged(() => IsLocalMode);
            }
        }
        private ObservableCollection<string> _AvailableComPorts = new ObservableCollection<string>();
        public ObservableCollection<string> AvailableComPorts
        {
            get { return _AvailableComPorts; }
            set
            {
                _AvailableComPorts = value;
                RaisePropertyChanged(() => AvailableComPorts);
            }
        }
        private string _SelectedComPort;
        public string SelectedComPort
        {
            get { return _SelectedComPort; }
            set
            {
                _SelectedComPort = value;
                RaisePropertyChanged(() => SelectedComPort);
            }
        }
        private bool _IsInitialized = false;
        public bool IsInitialized
        {
            get { return _IsInitialized; }
            set
            {
                _IsInitialized = value;
                RaisePropertyChanged(() => IsInitialized);
            }
        }
        private ObservableCollection<byte> _Grippers = new ObservableCollection<byte>();
        public ObservableCollection<byte> Grippers
        {
            get { return _Grippers; }
            set
            {
                _Grippers = value;
                RaisePropertyChanged(() => Grippers);
            }
        }
        public ICommand SelectedComportChanged { get; private set; }
		public ICommand ClickComPortOpen { get; private set; }
		public ICommand ClickComPortClose { get; private set; }
		public ICommand ClickAutoInitialize { get; private set; }
		public ICommand ClickScan { get; private set; }
        public MainViewModel()
        {
            if (regionManager == null)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
            if (eventAggregator == null)
            {
                eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            }
            SelectedComportChanged = new DelegateCommand<object>(OnSelectedComportChanged);
			ClickComPortOpen = new DelegateCommand<object>(OnClickComPortOpen);
			ClickComPortClose = new DelegateCommand<object>(OnClickComPortClose);
			ClickAutoInitialize = new DelegateCommand<object>(OnClickAutoInitialize);
			ClickScan = new DelegateCommand<object>(OnClickScan);
            // The string payload is ignored, so any publication of the event triggers a full
            // rebuild on the UI thread.
            eventAggregator.GetEvent<RequestUpdateNodesEvent>().Subscribe(SubscribeRequestUpdateNodesEvent, ThreadOption.UIThread);
            // Building the panels during construction resolves the controller at once, so the
            // controller must be resolvable before this view model is first created.
            UpdateGrippers();
        }
        public void SubscribeRequestUpdateNodesEvent(string cmd)
        {
            try
            {
                UpdateGrippers();
            }
            catch (Exception) { }
        }
        #region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// This always returns true, so every navigation to this view reuses this one instance.
			return true;
		}
		public void OnNavigatedFrom(NavigationContext navigationContext)
		{
		}
		public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Each navigation reads the ports, selected port, initialization flag and control
            // owner from the controller again, so the screen picks up changes made while it was
            // away.
            AvailableComPorts = new ObservableCollection<string>(Controller.GetPortNames());
            SelectedComPort = Controller.ComPort;
            IsInitialized = Controller.IsInitialized;
            // Any owner other than Local turns local mode off.
            if (Controller.ControlOwner == SolvivioGripperController._ControlOwner.Local)
            {
                IsLocalMode = true;
            }
            else
            {
                IsLocalMode = false;
            }
            try
            {
                UpdateGrippers();
            }
            catch (Exception) { }
        }
        #endregion
        public void OnClickScan(object obj)
		{
			// Old panels are cleared before scanning, so stale grippers are not shown while the
			// scan runs or after it fails.
			RemoveAllGrippers();
			// A failed scan, such as one on a port that is not open, is shown in a message box.
			BusyWait.Run(()=>{
					BusyWait.SetMessage("Scanning grippers ...");
					try{
					Controller.ScanNodes();
					// The panels are rebuilt only when ScanNodes returns without throwing.
					UpdateGrippers();
					}
					catch(Exception exp)
					{
					System.Windows.MessageBox.Show(exp.Message);
					}
					});
		}
        public void OnSelectedComportChanged(object obj)
        {

        }
        public void OnClickComPortOpen(object obj)
        {
            // Both null and empty stop here, before the controller is touched.
            if (string.IsNullOrEmpty(SelectedComPort))
            {
                System.Windows.MessageBox.Show("Please select comport.");
                return;
            }
            try
            {
                Controller.Connect(SelectedComPort);
                // The flag is read from the controller instead of being set to true, so the UI
                // shows whatever state Connect left behind.
                IsInitialized = Controller.IsInitialized;
            }
            catch (Exception exp)
            {
                System.Windows.MessageBox.Show(exp.Message);
            }
        }
        public void OnClickComPortClose(object obj)
        {
            // As after opening, the flag mirrors the controller after the call instead of being
            // set to false directly.
            Controller.Disconnect();
            IsInitialized = Controller.IsInitialized;
        }
        public void OnClickAutoInitialize(object obj)
		{
			BusyWait.Run(()=>{
					try
					{
					Controller.AutoConnect();
					IsInitialized=Controller.IsInitialized;
					// AutoConnect chooses the port itself, so the port is copied back from
					// Controller.ComPort to show which one was used.
					SelectedComPort=Controller.ComPort;
					UpdateGrippers();
					}
					catch (Exception exp)
					{
					System.Windows.MessageBox.Show(exp.Message);
					}
					});
		}
        #region Private Functions
        private void RemoveAllGrippers()
        {
            try
            {
                // The region is first looked up by name, and the name indexer is used only once
                // the region exists. Until the view has created the region there is nothing to
                // remove.
                if (regionManager.Regions.Where(x => x.Name == RegionNames.GripperSummaryRegion).Count() > 0)
                {
                    // ToList takes a snapshot, so views can be removed while the loop iterates
                    // over them.
                    foreach (var e in regionManager.Regions[RegionNames.GripperSummaryRegion].Views.ToList())
                    {
                        regionManager.Regions[RegionNames.GripperSummaryRegion].Remove(e);
                    }
                }
            }
            catch (Exception) { }
                
        }
        private void UpdateGrippers()
        {
            // This flag is set right away on the calling thread, while the panel work below is
            // queued on the UI dispatcher and runs later.
            IsInitialized = Controller.IsInitialized;
            // A gripper whose panel cannot be made is passed over; the others still get theirs.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        try
                        {
                        RemoveAllGrippers();
                        // The bound collection is replaced by whatever collection
                        // Controller.Grippers returns.
                        Grippers = Controller.Grippers;
                        foreach(var gripper in Grippers)
                        {
                        try
                        {
                        // One view is resolved per id, and setting GripperId on its view model
                        // starts that gripper's status read. For ids {1, 4}, for example, the
                        // region ends up with two panels, one for gripper 1 and one for gripper 4.
                        Views.GripperSummaryView view = ServiceLocator.Current.GetInstance<Views.GripperSummaryView>();
                        (view.DataContext as ViewModels.GripperSummaryViewModel).GripperId = gripper;
                        regionManager.AddToRegion(RegionNames.GripperSummaryRegion, view);
                        }
                        catch(Exception){}
                        }
                        }
                        catch(Exception){}
                        }));
        }
        #endregion
    }
}
