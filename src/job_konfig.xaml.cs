/*
 * Dialog window for configuring one automation job. The index chosen in sb_Auswahl is a trigger
 * type, and it directly selects a page of a tab control whose headers are hidden. Depending on
 * that index, the OK handler checks a name, a monitored folder or a hotkey before setting
 * DialogResult to true. The hotkey comes from four mutually exclusive combo boxes. Include and
 * exclude name texts are edited through input dialogs and exposed as new lists. A shared USB
 * watcher fills the USB field with a newly attached device's serial number while the USB page is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Usb.Events;
using System.IO;
using Forms =  System.Windows.Forms;

namespace Automizer
{
    /// <summary>
    /// Interaktionslogik für job_konfig.xaml
    /// </summary>
    public partial class job_konfig : MetroWindow
    {

        /// <summary>
        /// Static, so one watcher is shared by every job_konfig instance; each constructor adds
        /// a UsbDeviceAdded handler to it and removes it again when its window closes.
        /// </summary>
        private static readonly IUsbEventWatcher usbEventWatcher = new UsbEventWatcher(true, false);

        /// <summary>
        /// Builds a fresh list on every read by copying the include list box's items. Each item is
        /// cast to string, so the box must hold only strings.
        /// </summary>
        public List<string> Liste_Include
        {
            get
            {
                List<string> liste = new List<string>();
                foreach (string item in lb_Include.Items)
                {
                    liste.Add(item);
                }
                return liste;
            }
        }

        /// <summary>
        /// Same copy as Liste_Include, taken from the exclude list box.
        /// </summary>
        public List<string> Liste_Exclude
        {
            get
            {
                List<string> liste = new List<string>();
                foreach (string item in lb_Exclude.Items)
                {
                    liste.Add(item);
                }
                return liste;
            }
        }

        /// <summary>
        /// Stays true unless the thread culture's two-letter language code differs from "de". It is
        /// set once in the constructor and decides every displayed text.
        /// </summary>
        private Boolean LANG_DE = true;

        public job_konfig(if_file Aufgabe)
        {
            var ci = Thread.CurrentThread.CurrentCulture;
            if (ci.TwoLetterISOLanguageName != "de")
            {
                LANG_DE = false;
            }

            InitializeComponent();
            // A style that collapses each tab item hides the tab headers, so pages can only be
            // switched through sb_Auswahl.
            Style style = new Style();
            style.Setters.Add(new Setter(VisibilityProperty, Visibility.Collapsed));
            this.tabControl.ItemContainerStyle = style;
            if (LANG_DE == true)
            {
                // Both languages fill the unit box in the same order (minutes, hours, days,
                // months), so a selected index means the same unit in either language.
                this.sb_TimerArt.Items.Clear();
                this.sb_TimerArt.Items.Add("Minuten");
                this.sb_TimerArt.Items.Add("Stunden");
                this.sb_TimerArt.Items.Add("Tage");
                this.sb_TimerArt.Items.Add("Monate");
            }
            else
            {
                this.sb_TimerArt.Items.Clear();
                this.sb_TimerArt.Items.Add("minutes");
                this.sb_TimerArt.Items.Add("hours");
                this.sb_TimerArt.Items.Add("days");
                this.sb_TimerArt.Items.Add("month");
            }
            this.sb_TimerArt.SelectedIndex = 0;
            // The label holds the prefix followed by ud_Timer's value alone; a value of 5 gives
            // "... alle 5" or "... every 5", with no unit.
            this.lb_InfoTimer.Content = (LANG_DE == true ? "automatische Ausführung alle " : "automatic execution every ") + ud_Timer.Value.ToString();



            // Dispatcher.Invoke runs the body on this window's UI thread, where its controls may
            // be read and written.
            EventHandler<UsbDevice> usbDeviceAdded = (_, device) =>
            {
                Dispatcher.Invoke(() =>
                {
            
                    // Only acts while the USB page (index 3) is selected and the field still holds
                    // a placeholder ("alle", "all") or is empty. A serial number that is already
                    // set is not overwritten by later devices.
                    if(sb_Auswahl.SelectedIndex == 3)
                    {
                        if (lb_USB.Text == "alle" || lb_USB.Text == "all" || lb_USB.Text == "")
                        {
                            lb_USB.Text = device.SerialNumber;
                        }
                    }
                    
                });
            };
            // Attaches to the shared static watcher. The Closed handler removes the same delegate,
            // so the watcher no longer references a closed window or updates its controls.
            usbEventWatcher.UsbDeviceAdded += usbDeviceAdded;
            Closed += (_, e) => usbEventWatcher.UsbDeviceAdded -= usbDeviceAdded;

        }

        /// <summary>
        /// Maps the trigger index straight to the tab index, so the order of sb_Auswahl items must
        /// match the order of the tab pages. The null check covers selection events raised before
        /// tabControl is assigned.
        /// </summary>
        private void Sb_Auswahl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sb_Auswahl.SelectedIndex >= 0 && tabControl != null)
            {
                tabControl.SelectedIndex = sb_Auswahl.SelectedIndex;
            }
        }

        /// <summary>
        /// lb_InfoTimer can still be null when the value changes while the window is being built. A
        /// value of 0 clears the label, since both branches give an empty string. Any other value,
        /// e.g. 12, shows the prefix followed by "12".
        /// </summary>
        private void Ud_Timer_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            if (lb_InfoTimer == null)
                return;
            if ( this.ud_Timer.Value == 0)
            {
                this.lb_InfoTimer.Content = LANG_DE == true ? "" : "";
            } else
            {
                this.lb_InfoTimer.Content = (LANG_DE == true ? "automatische Ausführung alle " : "automatic execution every ") + ud_Timer.Value.ToString();
            }
        }


        /// <summary>
        /// Every trigger type needs a name. Index 0 also needs an existing folder, index 1 needs a
        /// hotkey, and indexes 2 and 3 are accepted at once. When a check fails, the awaited
        /// message is shown and the window stays open. Any other index does nothing.
        /// </summary>
        private async void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            if(this.tb_Name.Text == "")
            {
                if (LANG_DE == true)
                {
                    await DialogManager.ShowMessageAsync(this, "Fehler", "Bitte vergeben Sie eine Bezeichnung für diese Automatisierung", MessageDialogStyle.Affirmative);
                }
                else
                {
                    await DialogManager.ShowMessageAsync(this, "Error", "Please assign a name for this automation", MessageDialogStyle.Affirmative);
                }
                this.tb_Name.Focus();
                return;
            }
            if (sb_Auswahl.SelectedIndex == 0)
            {
                if (tb_OrdnerOriginal.Text == "")
                {
                    if (LANG_DE == true)
                    {
                        await DialogManager.ShowMessageAsync(this, "Fehler", "Bitte geben Sie den Ordner an, der überwacht werden soll", MessageDialogStyle.Affirmative);
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this, "Error", "Please specify the folder to be monitored", MessageDialogStyle.Affirmative);
                    }
                    tb_OrdnerOriginal.Focus();
                }
                else if (!Directory.Exists(tb_OrdnerOriginal.Text))
                {
                    if (LANG_DE == true)
                    {
                        await DialogManager.ShowMessageAsync(this, "Fehler", "Der angegebene Ordner existiert nicht.", MessageDialogStyle.Affirmative);
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this, "Error", "The specified folder does not exist.", MessageDialogStyle.Affirmative);
                    }
                    tb_OrdnerOriginal.Focus();
                }
                else
                {
                    this.DialogResult = true;
                }
            }
            else if (sb_Auswahl.SelectedIndex == 1)
            {
                // Index 0 in each box means no choice, and the selection handlers below keep at
                // most one box above 0. The sum is therefore positive only when a key is chosen;
                // e.g. indexes 0, 0, 3, 0 sum to 3 and pass.
                if (this.sb_Number.SelectedIndex  + this.sb_NumberNumpad.SelectedIndex + this.sb_Funktionstaste.SelectedIndex + this.sb_Key.SelectedIndex <= 0)
                {
                    if (LANG_DE == true)
                    {
                        await DialogManager.ShowMessageAsync(this, "Fehler", "Bitte wählen Sie einen Hotkey", MessageDialogStyle.Affirmative);
                    }
                    else
                    {
                        await DialogManager.ShowMessageAsync(this, "Error", "Please select a hotkey", MessageDialogStyle.Affirmative);
                    }
                    return;
                }
                this.DialogResult = true;
            }
            else if (sb_Auswahl.SelectedIndex == 2)
            {
                this.DialogResult = true;
            }
            else if (sb_Auswahl.SelectedIndex == 3)
            {
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// Choosing a function key resets the other three boxes to index 0. The SelectionChanged
        /// events this raises on those boxes do nothing further, because their index is then 0.
        /// </summary>
        private void Sb_Funktionstaste_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.sb_Funktionstaste.SelectedIndex > 0)
            {
                sb_Key.SelectedIndex = 0;
                sb_Number.SelectedIndex = 0;
                sb_NumberNumpad.SelectedIndex = 0;
            }
        }
        
        /// <summary>
        /// Same exclusivity rule as for the function key box, applied from sb_Key.
        /// </summary>
        private void Sb_Key_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.sb_Key.SelectedIndex > 0)
            {
                sb_Funktionstaste.SelectedIndex = 0;
                sb_Number.SelectedIndex = 0;
                sb_NumberNumpad.SelectedIndex = 0;
            }
        }
    
        /// <summary>
        /// Same exclusivity rule, applied from sb_Number.
        /// </summary>
        private void Sb_Number_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.sb_Number.SelectedIndex > 0)
            {
                sb_Funktionstaste.SelectedIndex = 0;
                sb_Key.SelectedIndex = 0;
                sb_NumberNumpad.SelectedIndex = 0;
            }
        }
    
        /// <summary>
        /// Same exclusivity rule, applied from sb_NumberNumpad.
        /// </summary>
        private void Sb_NumberNumpad_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.sb_NumberNumpad.SelectedIndex > 0)
            {
                sb_Funktionstaste.SelectedIndex = 0;
                sb_Key.SelectedIndex = 0;
                sb_Number.SelectedIndex = 0;
            }
        }

        private void AddInclude_Click(object sender, RoutedEventArgs e)
        {
            // Shows a modal text input in the UI language and stores the text exactly as typed; it
            // neither changes its case nor checks for an extension.
            string name = LANG_DE == true ? DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der im Dateinamen enthalten sein muss. Sie können auch eine Dateiendung angeben, damit nur bestimmte Dateitypen berücksichtigt werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.") : DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text that must be included in the file name. You can also specify a file extension so that only certain file types are considered (Example: .jpg for JPG Files). Case is not considered.");
            // An empty or cancelled (null) input is not added; duplicates are allowed.
            if (!string.IsNullOrEmpty(name))
            {
                this.lb_Include.Items.Add(name);
            }
        }

        /// <summary>
        /// Without a selection SelectedIndex is -1, and RemoveAt(-1) would throw, hence the guard.
        /// </summary>
        private void RemoveInclude_Click(object sender, RoutedEventArgs e)
        {
            if (this.lb_Include.SelectedIndex < 0)
                return;
            lb_Include.Items.RemoveAt(lb_Include.SelectedIndex);
        }

        private void AddExclude_Click(object sender, RoutedEventArgs e)
        {
            // Same flow as AddInclude_Click, with the exclude prompt and the exclude list box.
            string name = LANG_DE == true ? DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der nicht im Dateinamen enthalten sein darf. Sie können auch eine Dateiendung angeben, damit bestimmte Dateitypen ausgeschlossen werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.") : DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text which may not be included in the file name. You can also specify a file extension to exclude file types (Example: .jpg for JPG Files). Case is not considered.");
            if (!string.IsNullOrEmpty(name))
            {
                this.lb_Exclude.Items.Add(name);
            }
        }

        /// <summary>
        /// Same guard as RemoveInclude_Click, applied to the exclude list box.
        /// </summary>
        private void RemoveExclude_Click(object sender, RoutedEventArgs e)
        {
            if (this.lb_Exclude.SelectedIndex < 0)
                return;
            lb_Exclude.Items.RemoveAt(lb_Exclude.SelectedIndex);
        }

        /// <summary>
        /// Opens the Windows Forms folder picker at the currently typed path. The text box changes
        /// only when the user confirms with OK, and the using block disposes the dialog in either
        /// case.
        /// </summary>
        private void Ordnerauswahl_Click(object sender, RoutedEventArgs e)
        {
            using (var dlg = new Forms.FolderBrowserDialog())
            {
                dlg.SelectedPath = this.tb_OrdnerOriginal.Text;
                dlg.Description = LANG_DE == true ? "Welcher Ordner sollen überwacht werden?" : "Which folder should be monitored?";
                Forms.DialogResult result = dlg.ShowDialog();
                if (result != Forms.DialogResult.OK)
                    return;
                tb_OrdnerOriginal.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Always writes the German placeholder "alle", whatever the UI language. The USB handler
        /// treats it as empty, so the next attached device fills the field again.
        /// </summary>
        private void ResetUSB_Click(object sender, RoutedEventArgs e)
        {
            this.lb_USB.Text = "alle";
        }

        /// <summary>
        /// Every activation, including a return from another window, moves keyboard focus back to
        /// the name box.
        /// </summary>
        private void MetroWindow_Activated(object sender, EventArgs e)
        {
            this.tb_Name.Focus();
        }

        /// <summary>
        /// Marking the event handled blocks input that contains any character outside the class.
        /// The class allows ASCII letters, digits, underscore, hyphen, whitespace, #, +,
        /// parentheses, German umlauts and ß; typing "/" is rejected.
        /// </summary>
        private void Tb_Name_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^A-Z_0-9_a-z_\\-_\\s_#_+_(_)_ä_ö_ü_Ä_Ö_Ü_ß]+"); //regex that matches disallowed text
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
