/*
 * Configures the action that a job runs once its trigger fires; the trigger comes from the if_file
 * passed to the constructor. The constructor sets two flags: LANG_DE, which picks the language of
 * messages and prompts, and FILEOP, which is set for the file-change trigger. It then hides the
 * tab headers and sets the title from the trigger mode. Choosing an entry in sb_AuswahlAktion runs
 * Sb_AuswahlAktion_SelectionChanged, which resets every panel, applies the FILEOP limits, and then
 * hides panels and selects a tab for that action. The browse, filter and placeholder handlers only
 * edit fields. Btn_DialogOk_Click checks the required folders by list index before it sets
 * DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Automizer
{
    /// <summary>
    /// Interaktionslogik für job_konfig_then.xaml
    /// </summary>
    public partial class job_konfig_then : MetroWindow
    {
        /// <summary>
        /// Set only in the constructor, when the trigger is the file-change mode.
        /// Sb_AuswahlAktion_SelectionChanged reads it to lock the source folder and hide the filter
        /// settings.
        /// </summary>
        private bool FILEOP = false;

        /// <summary>
        /// Decides only the language of message boxes, folder dialog descriptions and filter
        /// prompts. Titles and labels set in code stay German either way.
        /// </summary>
        bool LANG_DE = true;

        /// <summary>
        /// Aufgabe is read only for its IfMode and is not kept, so the window's later behaviour
        /// depends only on FILEOP and LANG_DE.
        /// </summary>
        public job_konfig_then(if_file Aufgabe)
        {
            // Only the language part of the culture counts: "de-AT" and "de-CH" keep German, while
            // "en-US" switches to English.
            if (System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName != "de")
            {
                LANG_DE = false;
            }

            // IfMode 0 is the file-change trigger. In that case the source folder and its filters
            // belong to the trigger, so this dialog locks or hides them (see
            // Sb_AuswahlAktion_SelectionChanged).
            if (Aufgabe.IfMode == IfMode.changedfile) FILEOP = true;

            // FILEOP is already set at this point, so any selection handler that runs while the
            // XAML loads sees the final value. The tab control and title label are used only after
            // this call.
            InitializeComponent();

            // Collapsing every tab header leaves the user no way to switch tabs by hand. The
            // visible settings page is chosen only through tabControl.SelectedIndex in
            // Sb_AuswahlAktion_SelectionChanged.
            var topStyle = new Style();
            // Border.VisibilityProperty is the shared UIElement visibility property, so this
            // setter also hides the TabItem containers that the style is applied to.
            topStyle.Setters.Add(new Setter(Border.VisibilityProperty, Visibility.Collapsed));
            this.tabControl.ItemContainerStyle = topStyle;

            // Only these four trigger modes get a title here. Any other IfMode keeps the title
            // from the XAML.
            if (Aufgabe.IfMode == IfMode.changedfile)
            {
                lb_Title.Content = "Wenn Dateien im Quellordner erstellt oder geändert wurden, dann führe folgende Aktion aus";
            }
            else if (Aufgabe.IfMode == IfMode.hotkey)
            {
                lb_Title.Content = "Wenn eine Tastenkombination getätigt wurde, dann führe folgende Aktion aus";
            }
            else if (Aufgabe.IfMode == IfMode.timer)
            {
                lb_Title.Content = "Wenn eine Zeitspanne abgelaufen ist, dann führe folgende Aktion aus";
            }
            else if (Aufgabe.IfMode == IfMode.usb)
            {
                lb_Title.Content = "Wenn ein USB Gerät verbunden wurde, dann führe folgende Aktion aus";
            }
        }

        /// <summary>
        /// Builds a German summary of the chosen action from the list index and fields. Example:
        /// index 0, ts_Gaenderte on, source C:\A, target D:\B gives "Kopiere seit der letzten
        /// Ausführung neue oder geänderte Dateien im Ordner C:\A in den Ordner D:\B". Index 2 with
        /// the toggle off gives "Lösche alle Dateien ". Indices above 2 get no verb.
        /// </summary>
        private string BuildInfoString()
        {
            string ausgabe = "";

            if (sb_AuswahlAktion.SelectedIndex == 0)
            {
                ausgabe += "Kopiere ";
            }

            if (sb_AuswahlAktion.SelectedIndex == 1)
            {
                ausgabe += "Verschiebe ";
            }

            if (sb_AuswahlAktion.SelectedIndex == 2)
            {
                ausgabe += "Lösche ";
            }

            // The source folder is named only in the changed-files wording. With the toggle off
            // the text says just "alle Dateien".
            if (ts_Gaenderte.IsOn)
            {
                ausgabe = ausgabe + "seit der letzten Ausführung neue oder geänderte Dateien im Ordner " + tb_OrdnerOriginal.Text + " ";
            }
            else
            {
                ausgabe += "alle Dateien ";
            }

            // Only copy and move by index get a target folder appended. Delete ends after the file
            // part.
            if (sb_AuswahlAktion.SelectedIndex == 0 || sb_AuswahlAktion.SelectedIndex == 1) // Copy / Move
            {
                ausgabe = ausgabe + "in den Ordner " + tb_OrdnerZiel.Text;
            }

            return ausgabe;
        }

        private void Sb_AuswahlAktion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns when nothing is selected or the selected item is not a ListBoxItem. This
            // prevents the cast below from failing.
            if ((sb_AuswahlAktion.SelectedItem as ListBoxItem)?.Name == null)
            {
                System.Console.WriteLine("Error Selection");
                return;
            }

            string ItemName = ((ListBoxItem)sb_AuswahlAktion.SelectedItem).Name;

            if (sb_AuswahlAktion.SelectedIndex < 0) return;

            // Every control is first set back to a common baseline, so panels hidden by an earlier
            // choice reappear before the action-specific rules run. Each access is null-checked so
            // the handler can run while the named controls are not yet set.
            if (lb_Ordner != null) lb_Ordner.Content = "Quellordner";
            if (lbZielordner != null) lbZielordner.Content = "Zielordner";
            if (tb_OrdnerOriginal != null) tb_OrdnerOriginal.IsEnabled = true;
            if (bt_AuswahlOriginal != null) bt_AuswahlOriginal.IsEnabled = true;
            if (lbi_1 != null) lbi_1.Visibility = Visibility.Visible;
            if (lbi_2 != null) lbi_2.Visibility = Visibility.Visible;
            if (ts_Unterordner != null) ts_Unterordner.Visibility = Visibility.Visible;
            if (spOverwrite != null) spOverwrite.Visibility = Visibility.Visible;
            if (sp_Zielordner != null) sp_Zielordner.Visibility = Visibility.Visible;
            if (lbZielordner != null) lbZielordner.Visibility = Visibility.Visible;
            if (ts_Gaenderte != null) ts_Gaenderte.Visibility = Visibility.Visible;
            if (sp_IncludeExclude != null) sp_IncludeExclude.Visibility = Visibility.Visible;
            if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Visible;
            if (sb_Meldung != null) sb_Meldung.IsEnabled = true;
            // This replaces the text set on lbZielordner a few lines above, so the target label's
            // baseline is this text. Only the zip case changes it again.
            if (lbZielordner != null) lbZielordner.Content = "Dateien in diesem Ordner speichern";
            // The program and parameter fields start hidden. Only file_open shows them again
            // further down.
            if (prg != null) prg.Visibility = Visibility.Collapsed;
            if (lb_Paramter1 != null) lb_Paramter1.Visibility = Visibility.Collapsed;
            if (prg_Paramter1 != null) prg_Paramter1.Visibility = Visibility.Collapsed;
            if (lb_prg != null) lb_prg.Visibility = Visibility.Collapsed;

            // With a file-change trigger, the source folder and its subfolder, filter and
            // changed-only settings belong to the trigger, so they are locked or hidden here,
            // while lbi_1 and lbi_2 stay as the reset left them.
            if (FILEOP)
            {
                if (tb_OrdnerOriginal != null) tb_OrdnerOriginal.IsEnabled = false;
                if (bt_AuswahlOriginal != null) bt_AuswahlOriginal.IsEnabled = false;
                if (ts_Unterordner != null) ts_Unterordner.Visibility = Visibility.Collapsed;
                if (sp_IncludeExclude != null) sp_IncludeExclude.Visibility = Visibility.Collapsed;
                if (ts_Gaenderte != null) ts_Gaenderte.Visibility = Visibility.Collapsed;
            }
            else
            {
                // For all other triggers, the lbi_1 and lbi_2 entries are disabled and collapsed.
                // Sb_AuswahlAktion_IsVisibleChanged re-enables them but does not make them visible
                // again.
                if (lbi_1 != null)
                {
                    lbi_1.IsEnabled = false;
                    lbi_1.Visibility = Visibility.Collapsed;
                }

                if (lbi_2 != null)
                {
                    lbi_2.IsEnabled = false;
                    lbi_2.Visibility = Visibility.Collapsed;
                }

                // The message option is fixed to its first entry and locked whenever the trigger
                // is not the file-change mode.
                sb_Meldung.SelectedIndex = 0;
                sb_Meldung.IsEnabled = false;
            }

            // The switch keys on the item's Name rather than its index, so reordering the list
            // keeps this mapping. The index-based checks in the OK, target-browse and zip-toggle
            // handlers do not follow such a reorder.
            switch (ItemName)
            {
                case "file_copy":
                case "file_move":
                    if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Collapsed;

                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    break;

                // Delete needs no target, so the overwrite option, target folder and zip toggle
                // are hidden and only source-side settings stay.
                case "file_delete":
                    if (spOverwrite != null) spOverwrite.Visibility = Visibility.Collapsed;
                    if (sp_Zielordner != null) sp_Zielordner.Visibility = Visibility.Collapsed;
                    if (lbZielordner != null) lbZielordner.Visibility = Visibility.Collapsed;
                    if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Collapsed;

                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    break;

                case "file_opendef":
                case "file_printdef":
                    if (spOverwrite != null) spOverwrite.Visibility = Visibility.Collapsed;
                    if (sp_Zielordner != null) sp_Zielordner.Visibility = Visibility.Collapsed;
                    if (lbZielordner != null) lbZielordner.Visibility = Visibility.Collapsed;
                    if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Collapsed;

                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    break;

                // Same hiding as the open and print cases, but the program field, its parameter
                // field and their labels are shown so a program can be given for the found files.
                case "file_open":
                    if (spOverwrite != null) spOverwrite.Visibility = Visibility.Collapsed;
                    if (sp_Zielordner != null) sp_Zielordner.Visibility = Visibility.Collapsed;
                    if (lbZielordner != null) lbZielordner.Visibility = Visibility.Collapsed;
                    if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Collapsed;

                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    if (prg != null) prg.Visibility = Visibility.Visible;
                    if (lb_Paramter1 != null) lb_Paramter1.Visibility = Visibility.Visible;
                    if (prg_Paramter1 != null) prg_Paramter1.Visibility = Visibility.Visible;
                    if (lb_prg != null) lb_prg.Visibility = Visibility.Visible;

                    break;

                // The zip toggle stays visible here. The label text matches Ts_ZipMode_Toggled, so
                // it stays correct whether the selection or the toggle changes last.
                case "file_copyzip":
                case "file_movezip":
                    if (ts_ZipMode.IsOn)
                    {
                        lbZielordner.Content = "Zip Archiv speichern unter";
                    }
                    else
                    {
                        lbZielordner.Content = "Zip Archive in diesem Ordner speichern";
                    }

                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    break;

                // Besides hiding target settings, the source label becomes "Ordner". Without a
                // file trigger, the changed-only toggle, filters and subfolder toggle are hidden
                // too; with FILEOP the earlier branch has already hidden them.
                case "explorer":
                    if (spOverwrite != null) spOverwrite.Visibility = Visibility.Collapsed;
                    if (sp_Zielordner != null) sp_Zielordner.Visibility = Visibility.Collapsed;
                    if (lbZielordner != null) lbZielordner.Visibility = Visibility.Collapsed;
                    if (ts_ZipMode != null) ts_ZipMode.Visibility = Visibility.Collapsed;
                    if (lb_Ordner != null) lb_Ordner.Content = "Ordner";
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 0;
                    }

                    if (!FILEOP)
                    {
                        if (ts_Gaenderte != null) ts_Gaenderte.Visibility = Visibility.Collapsed;
                        if (sp_IncludeExclude != null) sp_IncludeExclude.Visibility = Visibility.Collapsed;
                        if (ts_Unterordner != null) ts_Unterordner.Visibility = Visibility.Collapsed;
                    }

                    break;

                // All five of these share tab 3. None of them touches the folder controls beyond
                // the reset.
                case "beep":
                case "logoff":
                case "restart":
                case "exit":
                case "sleep":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 3;
                    }

                    break;

                case "message":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 1;
                    }

                    break;

                // Tab indices set in this switch: 0 for file and explorer actions, 1 message, 2
                // start_prg, 3 beep/logoff/restart/exit/sleep, 4 clipboard, 5 start_url, 6
                // start_systemcontrol.
                case "clipboard":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 4;
                    }

                    break;

                case "start_url":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 5;
                    }

                    break;

                case "start_prg":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 2;
                    }

                    break;

                case "start_systemcontrol":
                    if (tabControl != null)
                    {
                        tabControl.SelectedIndex = 6;
                    }
                    break;

                // An unknown name keeps the reset baseline and leaves the previously selected tab
                // in place.
                default:
                    System.Console.WriteLine("Error ItemName");
                    break;
            }
        }

        /// <summary>
        /// Checks run in order, source then target. The first empty field shows a message, gets
        /// focus and ends the handler, so at most one message appears per click. Only the empty
        /// string fails; a value of spaces passes.
        /// </summary>
        private async void Btn_DialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Indices refer to the position of the item in sb_AuswahlAktion. 0 to 8 are the first
            // nine entries, the file actions and "explorer", which read the source folder. Moving
            // entries in the XAML changes which actions must have a source folder.
            if (sb_AuswahlAktion.SelectedIndex >= 0 && sb_AuswahlAktion.SelectedIndex <= 8)
            {
                if (tb_OrdnerOriginal.Text == "")
                {
                    if (LANG_DE == true)
                    {
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "Fehler", "Bitte geben Sie den Quellordner an.");
                    }
                    else
                    {
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "Error", "Please specify the source folder.");
                    }

                    tb_OrdnerOriginal.Focus();

                    return;
                }
            }

            // Indices 0, 1, 6 and 7 also need a target, either a folder or, in zip mode, an
            // archive path.
            if (sb_AuswahlAktion.SelectedIndex == 0 || sb_AuswahlAktion.SelectedIndex == 1 || sb_AuswahlAktion.SelectedIndex == 6 || sb_AuswahlAktion.SelectedIndex == 7)
            {
                if (tb_OrdnerZiel.Text == "")
                {
                    if (LANG_DE == true)
                    {
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "Fehler", "Bitte geben Sie den Zielordner an.");
                    }
                    else
                    {
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(this, "Error", "Please specify the destination folder.");
                    }

                    tb_OrdnerZiel.Focus();

                    return;
                }
            }

            // For a window opened with ShowDialog, setting DialogResult closes it and returns true
            // to the caller. Any failed check above returns before this line, so the window stays
            // open.
            this.DialogResult = true;
        }

        // Aufgabenordner auswählen
        private void Bt_AuswahlOriginal_Click(object sender, RoutedEventArgs e)
        {
            // The WinForms dialog is disposed by the using block. It starts at the current text,
            // and a cancel leaves the field unchanged.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = tb_OrdnerOriginal.Text;
                dialog.Description = (LANG_DE == true) ? "Bitte wählen Sie den Quellordner" : "Please select the source folder";

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                tb_OrdnerOriginal.Text = dialog.SelectedPath;
            }
        }

        // Zielordner auswählen / Zip Archiv speichern unter
        private void Bt_AuswahlZiel_Click(object sender, RoutedEventArgs e)
        {
            // For indices 6 and 7 with zip mode on, the target is a single archive file rather
            // than a folder. OverwritePrompt is off, so an existing .zip can be chosen without a
            // warning. The return skips the folder dialog.
            if (ts_ZipMode.IsOn && ((sb_AuswahlAktion.SelectedIndex == 6 || sb_AuswahlAktion.SelectedIndex == 7)))
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.FileName = tb_OrdnerZiel.Text;
                saveFileDialog.Filter = "ZIP files (*.zip)|*.zip";
                saveFileDialog.OverwritePrompt = false;

                if (saveFileDialog.ShowDialog() == true)
                {
                    tb_OrdnerZiel.Text = saveFileDialog.FileName;
                }

                return;
            }

            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.SelectedPath = tb_OrdnerZiel.Text;
                dialog.Description = (LANG_DE == true) ? "Bitte wählen Sie den Zielordner" : "Please select the destination folder";

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

                tb_OrdnerZiel.Text = dialog.SelectedPath;
            }
        }

        // neuer Import Filter hinzufügen
        private void AddInclude_Click(object sender, RoutedEventArgs e)
        {
            // A cancelled or empty input adds nothing. The same text can be added more than once,
            // because the list is not checked for duplicates.
            string eingabe = (LANG_DE == true) ? DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der im Dateinamen enthalten sein muss. Sie können auch eine Dateiendung angeben, damit nur bestimmte Dateitypen berücksichtigt werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.") : DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text that must be included in the file name. You can also specify a file extension so that only certain file types are considered (Example: .jpg for JPG Files). Case is not considered.");

            if (string.IsNullOrEmpty(eingabe)) return;

            lb_Include.Items.Add(eingabe);
        }

        // Filter aus Liste löschen
        private void RemoveInclude_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, so removing with nothing selected does
            // nothing.
            if (lb_Include.SelectedIndex < 0) return;

            lb_Include.Items.RemoveAt(lb_Include.SelectedIndex);
        }
        // neuer Ausschluss Filter hinzufügen
        private void AddExclude_Click(object sender, RoutedEventArgs e)
        {
            // Works like AddInclude_Click but fills lb_Exclude, with the prompt describing text
            // that must not appear in the file name.
            string eingabe = (LANG_DE == true) ? DialogManager.ShowModalInputExternal(this, "Text hinzufügen", "Bitte geben Sie einen Text an, der nicht im Dateinamen enthalten sein darf. Sie können auch eine Dateiendung angeben, damit bestimmte Dateitypen ausgeschlossen werden (Beispiel: .jpg für JPG Dateien). Groß-/Kleinschreibung wird nicht berücksichtigt.") : DialogManager.ShowModalInputExternal(this, "Add text", "Please enter text which may not be included in the file name. You can also specify a file extension to exclude file types (Example: .jpg for JPG Files). Case is not considered.");

            if (string.IsNullOrEmpty(eingabe)) return;

            lb_Exclude.Items.Add(eingabe);
        }

        // Ausschluss Filter aus Liste löschen
        private void RemoveExclude_Click(object sender, RoutedEventArgs e)
        {
            // Works like RemoveInclude_Click for the exclude list: no selection, no change.
            if (lb_Exclude.SelectedIndex < 0) return;

            lb_Exclude.Items.RemoveAt(lb_Exclude.SelectedIndex);
        }

        private void Ts_ZipMode_Toggled(object sender, RoutedEventArgs e)
        {
            // These checks let the handler return while the list or toggle is not yet set.
            if (sb_AuswahlAktion == null) return;

            if (ts_ZipMode == null) return;

            // The label depends on the toggle only for the zip entries, indices 6 and 7. For other
            // actions the toggle change leaves the label alone.
            if (sb_AuswahlAktion.SelectedIndex != 6 && sb_AuswahlAktion.SelectedIndex != 7) return;

            if (ts_ZipMode.IsOn)
            {
                lbZielordner.Content = "Zip Archiv speichern unter";
            }
            else
            {
                lbZielordner.Content = "Zip Archive in diesem Ordner speichern";
            }
        }

        // Anwendung 2 suchen
        private void Bt_AuswahlPrg_Click(object sender, RoutedEventArgs e)
        {
            // Serves the "Anwendung" tab. Bt_AuswahlPrg1_Click does the same for the program field
            // on the file tab.
            var openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

            // The current path starts the dialog. The filter lists .exe first, with an all-files
            // option. A cancel keeps prg_Name unchanged.
            openFileDialog1.FileName = prg_Name.Text;
            openFileDialog1.Filter = "Anwendungen (*.exe)|*.exe|Alle Dateien (*.*)|*.*";

            if (openFileDialog1.ShowDialog() == true)
            {
                prg_Name.Text = openFileDialog1.FileName;
            }
        }
        // Anwendung 1 suchen
        private void Bt_AuswahlPrg1_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

            // Same as Bt_AuswahlPrg_Click, but reads and writes prg_Name1.
            openFileDialog1.FileName = prg_Name1.Text;
            openFileDialog1.Filter = "Anwendungen (*.exe)|*.exe|Alle Dateien (*.*)|*.*";

            if (openFileDialog1.ShowDialog() == true)
            {
                prg_Name1.Text = openFileDialog1.FileName;
            }
        }

        // ordner1 einsetzen
        private void UsbDriveOriginal_Click(object sender, RoutedEventArgs e)
        {
            // The placeholder goes in at the caret, not at the end. Example: text "X:\Daten" with
            // the caret at 0 becomes "[[USBDRIVE]]X:\Daten".
            tb_OrdnerOriginal.Text = tb_OrdnerOriginal.Text.Insert(tb_OrdnerOriginal.CaretIndex, "[[USBDRIVE]]");
        }

        // ordner2 einsetzen
        private void UsbDriveZiel_Click(object sender, RoutedEventArgs e)
        {
            // Same caret insertion as UsbDriveOriginal_Click, applied to the target field.
            tb_OrdnerZiel.Text = tb_OrdnerZiel.Text.Insert(tb_OrdnerZiel.CaretIndex, "[[USBDRIVE]]");
        }

        // gefundendatei einsetzen
        private void Filename_Click(object sender, RoutedEventArgs e)
        {
            // Puts [[FILENAME]] at the caret in the parameter field, which is shown only for
            // file_open.
            prg_Paramter1.Text = prg_Paramter1.Text.Insert(prg_Paramter1.CaretIndex, "[[FILENAME]]");
        }

        /// <summary>
        /// Runs when the list is shown and again when it is hidden. It sets IsEnabled on every
        /// entry but not Visibility, so lbi_1 and lbi_2 stay collapsed if SelectionChanged
        /// collapsed them.
        /// </summary>
        private void Sb_AuswahlAktion_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any exception, such as an item that is not a ListBoxItem, ends the loop without a
            // message and leaves later items as they were.
            try
            {
                foreach (var item in sb_AuswahlAktion.Items)
                {
                    var lbi = (ListBoxItem)item;

                    lbi.IsEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
