/*
 * Holds the speed, force and position values shown on the teaching screen and turns button presses
 * into gripper controller calls. Position, Speed and Force are clamped to 0–255 on every
 * assignment, so they always fit the byte casts used when calling the controller. Speed and force
 * change in steps of 3 or jump to either end of that range. The position buttons instead jog the
 * gripper, sending Move on press and Stop on release through a scheduler that runs those calls one
 * at a time off the UI thread. The gripper id, detected flag and position are filled in by
 * MainViewModel.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using CommonServiceLocator;
using solvivio.gripper.controllers;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Input;

namespace solvivio.gripper.module.teaching.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class TeachingViewModel : NotificationObject
    {
        SolvivioGripperController _Controller;
        public SolvivioGripperController Controller
        {
            // Looked up through the service locator on first use and cached afterwards; the static
            // lock is shared by all instances of this class.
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
        /// Not clamped, unlike the three values below; it is cast to byte for every controller
        /// call.
        /// </summary>
        int _GripperId;
        public int GripperId
        {
            get { return _GripperId; }
            set
            {
                _GripperId = value;
                base.RaisePropertyChanged(() => GripperId);
            }
        }

        bool _IsObjectDetected;
        /// <summary>
        /// Written by MainViewModel's timer from the gripper status; nothing in this class sets it.
        /// </summary>
        public bool IsObjectDetected
        {
            get { return _IsObjectDetected; }
            set
            {
                _IsObjectDetected = value;
                base.RaisePropertyChanged(() => IsObjectDetected);
            }
        }


        int _Position;
        public int Position
        {
            get { return _Position; }
            set
            {
                // Out-of-range values are clamped rather than rejected: 300 is stored as 255 and
                // -5 as 0, and the change notification is raised in both cases.
                if (value > 255)
                {
                    value = 255;
                }
                if (value < 0)
                {
                    value = 0;
                }
                _Position = value;
                base.RaisePropertyChanged(() => Position);
            }
        }

        int _Speed;
        public int Speed
        {
            get { return _Speed; }
            set
            {
                // Same 0–255 clamp as Position, which keeps the (byte) cast in the jog calls from
                // wrapping.
                if (value > 255)
                {
                    value = 255;
                }
                if (value < 0)
                {
                    value = 0;
                }
                _Speed = value;
                base.RaisePropertyChanged(() => Speed);
            }
        }

        int _Force;
        public int Force
        {
            get { return _Force; }
            set
            {
                // Same 0–255 clamp as Position and Speed.
                if (value > 255)
                {
                    value = 255;
                }
                if (value < 0)
                {
                    value = 0;
                }
                _Force = value;
                base.RaisePropertyChanged(() => Force);
            }
        }

        /* Commands */
        public ICommand MouseDownPositionPlus { get; private set; }
        public ICommand MouseUpPositionPlus { get; private set; }
        public ICommand MouseDownPositionMinus { get; private set; }
        public ICommand MouseUpPositionMinus { get; private set; }
        public ICommand ClickSpeedPlus { get; private set; }
        public ICommand ClickSpeedMinus { get; private set; }
        public ICommand ClickSpeedMax { get; private set; }
        public ICommand ClickSpeedMin { get; private set; }
        public ICommand ClickForcePlus { get; private set; }
        public ICommand ClickForceMinus { get; private set; }
        public ICommand ClickForceMax { get; private set; }
        public ICommand ClickForceMin { get; private set; }
        /* Commands */


        public TeachingViewModel()
        {
            /* Commands */
            MouseDownPositionPlus = new DelegateCommand<object>(this.OnMouseDownPositionPlus);
            MouseUpPositionPlus = new DelegateCommand<object>(this.OnMouseUpPositionPlus);
            MouseDownPositionMinus = new DelegateCommand<object>(this.OnMouseDownPositionMinus);
            MouseUpPositionMinus = new DelegateCommand<object>(this.OnMouseUpPositionMinus);
            ClickSpeedMax = new DelegateCommand<object>(this.OnClickSpeedMax);
            ClickSpeedMin = new DelegateCommand<object>(this.OnClickSpeedMin);
            ClickSpeedPlus = new DelegateCommand<object>(this.OnClickSpeedPlus);
            ClickSpeedMinus = new DelegateCommand<object>(this.OnClickSpeedMinus);
            ClickForceMax = new DelegateCommand<object>(this.OnClickForceMax);
            ClickForceMin = new DelegateCommand<object>(this.OnClickForceMin);
            ClickForcePlus = new DelegateCommand<object>(this.OnClickForcePlus);
            ClickForceMinus = new DelegateCommand<object>(this.OnClickForceMinus);
        }

        /* Command Handlers */
        public void OnMouseDownPositionMinus(object obj)
        {
            // Queued on the exclusive scheduler, so the handler returns at once and a slow
            // controller call does not block the button.
            Task t = new Task(() =>
            {
                // The lambda reads Speed, Force and GripperId when the task runs, not when the
                // button was pressed. The first argument 0 is the low end of the 0–255 range, and
                // the gripper keeps moving until the mouse-up sends Stop.
                Controller.Move(0, (byte)this.Speed, (byte)this.Force, (byte)GripperId);
            });
            t.Start(jogScheduler);
        }
        public void OnMouseUpPositionMinus(object obj)
        {
            Task t = new Task(() =>
            {
                // Releasing the minus button ends the jog that OnMouseDownPositionMinus began.
                Controller.Stop((byte)GripperId);
            });
            t.Start(jogScheduler);
        }
        public void OnMouseDownPositionPlus(object obj)
        {
            Task t = new Task(() =>
            {
                // 255, the top of the range, drives the opposite way from the minus jog.
                Controller.Move(255, (byte)this.Speed, (byte)this.Force, (byte)GripperId);
            });
            t.Start(jogScheduler);
        }
        public void OnMouseUpPositionPlus(object obj)
        {
            Task t = new Task(() =>
            {
                // The stop runs on the same one-at-a-time scheduler, so it follows a still-running
                // Move call.
                Controller.Stop((byte)GripperId);
            });
            t.Start(jogScheduler);
        }

        public void OnClickSpeedMax(object obj)
        {
            // Max and Min set the ends of the clamped range directly.
            Speed = 255;
        }
        public void OnClickSpeedMin(object obj)
        {
            Speed = 0;
        }
        public void OnClickSpeedPlus(object obj)
        {
            // Steps of 3 pass through the clamp: from 254, adding 3 gives 257 and 255 is stored.
            Speed += 3;
        }
        public void OnClickSpeedMinus(object obj)
        {
            // From 2, subtracting 3 gives -1 and 0 is stored.
            Speed -= 3;
        }


        public void OnClickForceMax(object obj)
        {
            Force = 255;
        }
        public void OnClickForceMin(object obj)
        {
            Force = 0;
        }
        public void OnClickForcePlus(object obj)
        {
            // Same 3-step and clamp as speed: 100 becomes 103, and 254 becomes 255.
            Force += 3;
        }
        public void OnClickForceMinus(object obj)
        {
            // From 1, subtracting 3 gives -2 and 0 is stored.
            Force -= 3;
        }


        /* Command Handlers */

        static readonly object padlock = new object();
        /// <summary>
        /// Runs the jog's Move and Stop calls one at a time, in the order the buttons sent them.
        /// </summary>
        readonly TaskScheduler jogScheduler = new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler;

    }
}
