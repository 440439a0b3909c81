/*
 * Backs one gripper's summary panel by holding that gripper's id and activation state and turning
 * three button commands into calls on the gripper controller. Setting GripperId at once queries
 * the controller for that gripper's status, so the controller must be reachable when the id is
 * assigned. Activation runs on a worker task and then refreshes the status through the UI
 * dispatcher, while emergency open and close each queue a single move on the dispatcher. The
 * export is non-shared, so MEF creates a new instance for each request.
 */
using Microsoft.Practices.Prism.ViewModel;
using System;
using Microsoft.Practices.Prism.Commands;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Events;
using System.Windows.Documents;
using System.ComponentModel.Composition;
using solvivio.gripper.controllers;
using CommonServiceLocator;
using System.Threading.Tasks;

namespace solvivio.gripper.module.grippers.ViewModels
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class GripperSummaryViewModel : NotificationObject
    {
        private int _GripperId = 0;
        public int GripperId
        {
            get { return _GripperId; }
            set
            {
                _GripperId = value;
                RaisePropertyChanged(() => GripperId);
                // The id is stored before UpdateStatus runs because the status query reads
                // GripperId.
                UpdateStatus();
            }
        }
        private bool _IsActivated = false;
        public bool IsActivated
        {
            get { return _IsActivated; }
            set
            {
                _IsActivated = value;
                RaisePropertyChanged(() => IsActivated);
            }
        }
        private static readonly object padlock = new object();
        private SolvivioGripperController _Controller;
        public SolvivioGripperController Controller
        {
            get
            {
                // The controller is resolved from the service locator on first access and then
                // reused from the field.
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
        public ICommand ClickActivate { get; private set; }
        public ICommand ClickEmergencyOpen { get; private set; }
        public ICommand ClickEmergencyClose { get; private set; }
        public GripperSummaryViewModel()
        {
            ClickActivate = new DelegateCommand<object>(OnClickActivate);
			ClickEmergencyOpen = new DelegateCommand<object>(OnClickEmergencyOpen);
			ClickEmergencyClose = new DelegateCommand<object>(OnClickEmergencyClose);
        }
        public void UpdateStatus()
        {
            // Status is read from the panel's own gripper, once its id is set.
            var status = Controller.GetStatus((byte)GripperId);
            IsActivated = status.IsGripperActivated;
        }
        public async void OnClickActivate(object obj)
        {
            await Task.Run(()=>{
                // ActivateAndWait runs on a thread-pool task so the UI stays responsive while it
                // waits.
                Controller.ActivateAndWait((byte)GripperId);
            });
            // The status is read again only after activation has returned, so IsActivated shows
            // the state after activation.
            await Application.Current.Dispatcher.BeginInvoke(new Action(()=>{
                    UpdateStatus();
                     }));
        }
		public void OnClickEmergencyOpen(object obj)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(()=>{
					// The move is queued on the dispatcher, so the handler returns before it is
					// sent. Open passes 0 as the first argument where close passes 255, and the
					// other arguments are the same.
					Controller.Move(0, 30, 30, (byte)GripperId);
					 }));
		}
		public void OnClickEmergencyClose(object obj)
		{
			Application.Current.Dispatcher.BeginInvoke(new Action(()=>{
					Controller.Move(255, 30, 30, (byte)GripperId);
					 }));
		}
    }
}
