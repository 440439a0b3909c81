using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace solvivio.gripper.module.toolbar.Views
{
    /// <summary>
    /// The toolbar screen: a plain view with no view model.
    /// </summary>
    [Export]
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
