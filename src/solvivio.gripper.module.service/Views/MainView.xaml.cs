using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace solvivio.gripper.module.service.Views
{
    /// <summary>
    /// The service screen: a plain view with no view model.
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
