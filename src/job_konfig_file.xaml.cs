/*
 * Dialog window that asks for a folder to monitor. The thread culture selects German or English
 * messages. OK closes the window with a true DialogResult only when the folder text box is not
 * empty.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Usb.Events;
using Forms = System.Windows.Forms;


namespace Automizer
{
    /// <summary>
    /// Interaktionslogik für job_konfig_file.xaml
    /// </summary>
    public partial class job_konfig_file : MetroWindow
    {
        /// <summary>
        /// Stays true unless the culture's two-letter language code differs from "de"; here it only
        /// picks the language of the error message.
        /// </summary>
        private Boolean LANG_DE = true;

        public job_konfig_file()
        {
            var ci = Thread.CurrentThread.CurrentCulture;
            if (ci.TwoLetterISOLanguageName != "de")
            {
                LANG_DE = false;
            }
            InitializeComponent();
        }

        /// <summary>
        /// Only emptiness is checked here; unlike job_konfig, the folder does not have to exist.
        /// After the message the window stays open and focus returns to the folder box.
        /// </summary>
        private async void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (tb_OrdnerOriginal.Text == "")
            {
                if (LANG_DE == true)
                {
                    await DialogManager.ShowMessageAsync(this, "Fehler", "Bitte geben Sie den Ordner an, der überwacht werden soll.", MessageDialogStyle.Affirmative);
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Error", "Please specify the folder to be monitored.", MessageDialogStyle.Affirmative);
                }
                tb_OrdnerOriginal.Focus();
            }
            else
            {
                this.DialogResult = true;
            }
            
        }
    }
}
