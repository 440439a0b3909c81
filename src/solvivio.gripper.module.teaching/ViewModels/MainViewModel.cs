/*
 * Drives the teaching screen. On navigation in, it loads the controller's gripper list and selects
 * the first gripper. It then seeds the teaching view model with the stored speed and force, and
 * starts a 300 ms timer that copies the gripper's detected-object flag and position into that view
 * model. Save copies the teaching values back, sends them to the controller with IsOK true and
 * publishes a hide request; Cancel sends an all -1 record with IsOK false instead. Navigating away
 * stops the timer and drops the link to the teaching view model.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using CommonServiceLocator;
using solvivio.gripper.controllers;
using solvivio.gripper.infrastructure.Event;
using solvivio.gripper.module.teaching.Views;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Timers;
using System.Windows.Input;

namespace solvivio.gripper.module.teaching.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MainViewModel : NotificationObject, INavigationAware
    {
        IEventAggregator eventAggregator;
        /// <summary>
        /// Ticks on a thread-pool thread, not the UI thread; it runs only between StartMonitoring
        /// and StopMonitoring, repeating because AutoReset is set.
        /// </summary>
        Timer timer = new Timer();
        SolvivioGripperController _Controller;
        public SolvivioGripperController Controller
        {
            // Looked up through the service locator on first read and cached afterwards; the lock
            // object is static, so every instance of this class shares it.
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

        /// <summary>
        /// Set by OnNavigatedTo and cleared by OnNavigatedFrom; timer ticks and Save touch the
        /// teaching view model only while this is non-null.
        /// </summary>
        TeachingViewModel ActiveTeachingVM;

        ObservableCollection<byte> _Grippers = new ObservableCollection<byte>();
        public ObservableCollection<byte> Grippers
        {
            get { return _Grippers; }
            set 
            {
                _Grippers = value;
                base.RaisePropertyChanged(() => Grippers);
            }
        }

        bool _IsInitialized;
        public bool IsInitialized
        {
            get { return _IsInitialized; }
            set 
            {
                _IsInitialized = value;
                base.RaisePropertyChanged(() => IsInitialized);
            }
        }

        int _SelectedGripperId;
        public int SelectedGripperId
        {
            get { return _SelectedGripperId; }
            set 
            {
                _SelectedGripperId = value;
                base.RaisePropertyChanged(() => SelectedGripperId);
            }
        }

        bool _IsActiveView;
        public bool IsActiveView
        {
            get { return _IsActiveView; }
            set 
            {
                _IsActiveView = value;
                base.RaisePropertyChanged(() => IsActiveView);
            }
        }

        /// <summary>
        /// Last saved values. Speed and Force are handed to the teaching view model on each
        /// navigation in, while Position is only recorded.
        /// </summary>
        public int Position { get; set; }
        
        public int Speed { get; set; }
        
        public int Force { get; set; }

        /* Commands */
        public ICommand ClickCancel { get; private set; }
        public ICommand ClickSaveAction { get; private set; }
        /* Commands */


        public MainViewModel()
        {
            if (eventAggregator == null)
            {
                // The aggregator comes from the global service locator, so the container must be
                // set up before this view model is constructed.
                eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            }
            timer.AutoReset = true;
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
            timer.Interval = 300; // step by milliseconds

            // -1 means no gripper selected; StartMonitoring will not start the timer while the id
            // is negative.
            SelectedGripperId = -1;

            /* Commands */
            ClickCancel = new DelegateCommand<object>(this.OnClickCancel);
            ClickSaveAction = new DelegateCommand<object>(this.OnClickSaveAction);

            // Defaults for the first navigation in: speed and force 100, inside the teaching view
            // model's 0–255 clamp.
            Position = 0;
            Speed = 100;
            Force = 100;
        }
        
        /* Command Handlers */
        public void OnClickCancel(object obj)
        {
            // Cancel still hands the controller a record, with every number -1 and IsOK false. A
            // save instead carries Position, Speed and Force already clamped to 0–255.
            var data = new SolvivioGripperTeachingData() 
            { 
                GripperId = -1,
                Position = -1, 
                Speed = -1, 
                Force = -1, 
                IsOK = false
            };
            this.Controller.SetTeachingData(data);

            eventAggregator.GetEvent<RequestNavigationEvent>().Publish("hide");
        }

        public void OnClickSaveAction(object obj)
        {
            // With no active teaching view model (before the first navigation in or after
            // navigating away), nothing is sent, but the hide request below still goes out.
            if (ActiveTeachingVM != null)
            {
                // Stored here for the next OnNavigatedTo. Position is the last value the timer
                // copied in from the gripper status, not a user entry.
                Position = ActiveTeachingVM.Position;
                Speed = ActiveTeachingVM.Speed;
                Force = ActiveTeachingVM.Force;

                var data = new SolvivioGripperTeachingData()
                {
                    GripperId = SelectedGripperId,
                    Position = Position,
                    Speed = Speed,
                    Force = Force,
                    IsOK = true
                };

                this.Controller.SetTeachingData(data);
            }
            eventAggregator.GetEvent<RequestNavigationEvent>().Publish("hide");
        }
        /* Command Handlers */

        # region INavigationAware
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets navigation reuse this shared instance for every request to its
            // view.
            return true;
        }
        
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            IsActiveView = false;
            // With the reference dropped, a later Save sends nothing until the next navigation in.
            ActiveTeachingVM = null;

            this.StopMonitoring();
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            IsActiveView = true;
            // Reread on every navigation in. With an empty list the previous SelectedGripperId
            // stays, which is -1 on the first visit, and monitoring then does not start.
            Grippers = Controller.Grippers;

            if (Grippers.Count >= 1)
            {
                // Always the first gripper, even if another was selected on an earlier visit.
                SelectedGripperId = Grippers.First();
            }

            // The teaching view model is reached through the view's DataContext, which the view's
            // imported ViewModel setter assigns.
            var vm = ServiceLocator.Current.GetInstance<TeachingView>().DataContext as TeachingViewModel;
            vm.GripperId = SelectedGripperId;

            // Speed and Force pass through the teaching view model's 0–255 clamp, so a stored 300
            // would arrive as 255. Position is left for the timer to fill.
            vm.Speed = this.Speed;
            vm.Force = this.Force;
            ActiveTeachingVM = vm;
            
            // Must follow the selection above, since StartMonitoring checks SelectedGripperId.
            this.StartMonitoring();
        }
        # endregion

        # region Monitoring
        public void StartMonitoring()
        {
            // With no gripper selected the timer stays off, so no status is polled.
            if (SelectedGripperId < 0)
            {
                return;
            }

            timer.Start();
        }

        public void StopMonitoring()
        {
            timer.Stop();
        }

        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Refreshed on every tick, even while the controller is not ready, so the bound flag
            // follows the controller's state.
            IsInitialized = Controller.IsInitialized;
            if (!Controller.IsInitialized)
            {
                return;
            }

            // Queries the status of the selected gripper, whose id was taken from the controller's
            // byte list.
            var data = Controller.GetStatus((byte)SelectedGripperId);
            if (ActiveTeachingVM != null)
            {
                ActiveTeachingVM.IsObjectDetected = data.IsObjectDetected;
                // The teaching view model's setter clamps this to 0–255; it is the value Save
                // later copies.
                ActiveTeachingVM.Position = data.Position;
            }
        }
        #endregion


        static readonly object padlock = new object();
    }
}
