/*
 * Hosts the teaching screen. The imported, shared TeachingViewModel becomes its DataContext. Four
 * mouse handlers turn pressing and releasing the position buttons into the view model's MouseDown
 * and MouseUp commands, each executed with a null parameter.
 */
using solvivio.gripper.module.teaching.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace solvivio.gripper.module.teaching.Views
{
    /// <summary>
    /// Interaction logic for TeachingView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TeachingView : UserControl
    {
        
        public TeachingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only import: MEF sets it during composition, and Model reads the same object back
        /// from DataContext; MainViewModel also reaches the view model through this DataContext.
        /// </summary>
        [Import]
        public TeachingViewModel ViewModel
        {
            set { this.DataContext = value; }
        }

        /// <summary>
        /// The position buttons jog the gripper while they are held: pressing runs the MouseDown
        /// command, releasing the MouseUp command.
        /// </summary>
        TeachingViewModel Model
        {
            get { return (TeachingViewModel)this.DataContext; }
        }

        void OnPositionPlusDown(object sender, MouseButtonEventArgs e)
        {
            Model.MouseDownPositionPlus.Execute(null);
        }

        void OnPositionPlusUp(object sender, MouseButtonEventArgs e)
        {
            Model.MouseUpPositionPlus.Execute(null);
        }

        void OnPositionMinusDown(object sender, MouseButtonEventArgs e)
        {
            Model.MouseDownPositionMinus.Execute(null);
        }

        void OnPositionMinusUp(object sender, MouseButtonEventArgs e)
        {
            Model.MouseUpPositionMinus.Execute(null);
        }
    }
}
