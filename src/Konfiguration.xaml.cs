/*
 * A MahApps Metro window used as a dialog, which its OK button closes with a true result.
 */
using MahApps.Metro.Controls;
using System.Windows;

namespace Automizer
{
    public partial class Konfiguration:MetroWindow
    {
        public Konfiguration()
        {
            InitializeComponent();
        }

        private void Btn_DialogOk_Click(object sender,RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
