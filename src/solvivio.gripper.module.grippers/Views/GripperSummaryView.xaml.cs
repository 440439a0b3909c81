using solvivio.gripper.module.grippers.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace solvivio.gripper.module.grippers.Views
{
    /// <summary>
    /// NonShared: the grippers screen asks for a fresh panel for each gripper.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GripperSummaryView : UserControl
    {
        public GripperSummaryView()
        {
            InitializeComponent();
        }

        [Import]
        public GripperSummaryViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
