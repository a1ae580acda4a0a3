/*
 * Starts the application by creating and showing the main window, which opens minimized when any
 * command-line argument equals "autostart".
 */
using System.Windows;
using MahApps.Metro.Controls;
using System.Windows.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Windows.Controls.Primitives;


namespace Automizer
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var minimized = false;
            // The loop only sets a flag, so several "autostart" arguments act like one; the
            // comparison is exact and case-sensitive.
            for (int i = 0; i != e.Args.Length; ++i)
            {
                if (e.Args[i] == "autostart")
                {
                    minimized = true;
                }
            }
            MetroWindow main = new MainWindow();
            if (minimized)
            {
                main.WindowState = WindowState.Minimized;
            }
            main.Show();
        }
    }
}
