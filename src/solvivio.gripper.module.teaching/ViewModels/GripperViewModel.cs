/*
 * Holds a single gripper id as a shared MEF export and raises a change notification on every
 * assignment, even one that repeats the current value.
 */
using Microsoft.Practices.Prism.ViewModel;
using System.ComponentModel.Composition;

namespace solvivio.gripper.module.teaching.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GripperViewModel : NotificationObject
    {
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

        public GripperViewModel() { }
    }
}
