/*
 * View of the grippers module; MEF sets the imported MainViewModel as DataContext once
 * InitializeComponent has run, so bindings resolve against it.
 */
using solvivio.gripper.module.grippers.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace solvivio.gripper.module.grippers.Views
{
    [Export]
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }

        [Import]
        public MainViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
