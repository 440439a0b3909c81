/*
 * Main window composed by MEF, with its imported view model as data context. It starts hidden,
 * owns the tray icon, and turns a close request into a hide so the app keeps running in the tray.
 */
namespace solvivio.gripper.app
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    [Export]
    public partial class Shell : Window
    {
        [Import]
        public ShellViewModel ViewModel
        {
            get { return viewModel; }
            set
            {
                this.viewModel = value;
                // Setting DataContext in the setter makes the MEF-imported instance the binding
                // source.
                this.DataContext = value;
            }
        }
        private ShellViewModel viewModel;
        private TrayIcon trayIcon;
        public Shell()
        {
            this.InitializeComponent();
            this.Visibility = Visibility.Hidden;
            // TrayIcon resolves services through the service locator, so the shell must be built
            // after the bootstrapper has configured it.
            trayIcon = new TrayIcon(this);
            this.Loaded += new RoutedEventHandler(this.Shell_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(Shell_Closing);           
        }
        void Shell_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            // Cancelling the close keeps the window object alive for later navigation from the
            // tray.
            e.Cancel = true;
        }
        void Shell_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
