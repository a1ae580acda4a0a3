/*
 * Code-behind for an info window. A hyperlink opens one of two fixed web addresses, chosen by the
 * current thread's culture. Double-clicking the log box copies its whole text to the clipboard.
 */
using MahApps.Metro.Controls;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Automizer
{
    /// <summary>
    /// Interaktionslogik für Info.xaml
    /// </summary>
    public partial class Info : MetroWindow
    {
        public Info()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var ci = Thread.CurrentThread.CurrentCulture;
            // Only a Hyperlink sender opens a page. A two-letter language code of "de" selects the
            // second address and any other code the first; the link's own e.Uri is not used.
            if (sender is System.Windows.Documents.Hyperlink)
            {
                if (ci.TwoLetterISOLanguageName != "de")
                {
                    System.Diagnostics.Process.Start("https://software-vendor.example/");
                }
                else
                {
                    System.Diagnostics.Process.Start("https://software-vendor-de.example/");
                }
            }
            return;
        }

        private void Logbox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Clipboard.SetText(logbox.Text);
        }
    }
}
