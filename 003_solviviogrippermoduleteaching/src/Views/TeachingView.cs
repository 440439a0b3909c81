using solvivio.gripper.module.teaching.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace solvivio.gripper.module.teaching.Views
{
    /// <summary>
    /// Interaction logic for TeachingView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class TeachingView : UserControl
    {
        
        /// <summary>
        /// This view is shared, so MainViewModel can fetch it from the service locator and reach
        /// the same DataContext.
        /// </summary>
        public TeachingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The setter-only import makes the shared TeachingViewModel the DataContext once MEF
        /// composes the view.
        /// </summary>
        [Import]
        public TeachingViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
