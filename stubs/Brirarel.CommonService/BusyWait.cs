// Stand-in for Brirarel.CommonService.Controls: only the members this program calls.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Brirarel.CommonService.Controls
{
    /// <summary>
    /// A small modal window that shows a message while an action runs on a worker thread.
    /// </summary>
    public static class BusyWait
    {
        static TextBlock message;

        public static void Run(Action action)
        {
            var text = new TextBlock { Margin = new Thickness(24) };
            var window = new Window
            {
                Content = text,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStyle = WindowStyle.ToolWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Topmost = true
            };
            message = text;
            Task.Run(action).ContinueWith(task => window.Dispatcher.BeginInvoke(new Action(window.Close)));
            window.ShowDialog();
        }

        /// <summary>
        /// Changes the text of the window that is open; may be called from any thread.
        /// </summary>
        public static void SetMessage(string text)
        {
            var current = message;
            if (current != null)
            {
                current.Dispatcher.BeginInvoke(new Action(() => current.Text = text));
            }
        }
    }
}
