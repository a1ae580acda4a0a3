/*
 * Runs a WPF window that loads user-defined automation jobs from an XML file, waits for their
 * triggers and then runs each matching job's action on a worker task. Three kinds of trigger are
 * watched: a 10-second timer for folder-change and interval jobs, global hotkeys received through
 * a window message hook, and USB drive mounts. Every trigger path first checks and then sets the
 * shared AKTIV and PAUSE_DIALOG flags. It turns the job's folders into DirectoryInfo objects and
 * calls CheckIf, which zips or reports a collected file list, runs one standalone action, or walks
 * the source folder and hands each qualifying file to ThenDo. The shared ERROR flag, set by
 * FileCopy and the zip handlers, decides whether the job's Zuletzt timestamp moves forward, and
 * Zuletzt decides which files count as new on the next run. Jobs are created and edited in two
 * chained dialogs whose values BuildAufgabe turns into a numeric Mode, after which the jobs file
 * is saved and the hotkeys are registered again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using Ionic.Zip;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Usb.Events;
using System.Threading;
using System.Xml.Serialization;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Notification.Wpf;
using Microsoft.Win32;
using System.Reflection;
using Drawing = System.Drawing;
using WinForms = System.Windows.Forms;

namespace Automizer
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Imports the Win32 call that registers a system-wide key combination for this window;
        /// when the combination is pressed, Windows posts a hotkey message to the window, and
        /// HwndHook receives it.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        static extern bool RegisterHotKey([In] IntPtr hWnd, [In] int id, [In] uint fsModifiers, [In] uint vk);

        /// <summary>
        /// Removes a registration made earlier with RegisterHotKey for the same window handle and
        /// id.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        static extern bool UnregisterHotKey([In] IntPtr hWnd, [In] int id);

        /// <summary>
        /// Every hotkey job is registered under this one id, so HwndHook can only tell that some
        /// registered combination fired; hotKey_Click then picks the job by its key code and
        /// modifiers.
        /// </summary>
        private const int HOTKEY_ID = 9000;
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Modifier bits in the form RegisterHotKey expects; they are added together per job, so
        /// Alt plus Shift gives 1 + 4 = 5. The same bits come back in the low part of the hotkey
        /// message's lParam.
        /// </summary>
        private const uint MOD_NONE = 0;
        private const uint MOD_ALT = 1;
        private const uint MOD_CONTROL = 2;
        private const uint MOD_SHIFT = 4;
        private const uint MOD_WIN = 8;

        /// <summary>
        /// Jobs shown by the window through the DataContext binding; they are loaded from the jobs
        /// file in the constructor and saved after every add, edit or delete and again on closing.
        /// </summary>
        public ObservableCollection<if_file> IfFileCollection { get; set; }
        /// <summary>
        /// cb and ca are written encrypted as CB and CA by SaveKonfig and read back as integers by
        /// LadeKonfiguration; cb starts at 50 when no configuration could be read.
        /// </summary>
        private int cb = 50;
        /// <summary>
        /// Tray icon, made visible only while the window is minimized with the Info setting on, or
        /// when the window starts minimized.
        /// </summary>
        private WinForms.NotifyIcon nIcon = new WinForms.NotifyIcon();

        /// <summary>
        /// Folder under the user's local application data; the constructor builds the
        /// configuration, jobs and log file paths from it.
        /// </summary>
        private String MyLocalAppData;
        private String Konfigurationsdatei;
        private String Logdatei;
        private String Aufgabendatei;
        private Config_Data Konfigurationsdaten;
        private int PrgID = 3581;
        /// <summary>
        /// Set by the registration checks in the constructor and the settings dialog; the
        /// constructor sets it back to true after its check, and the settings dialog reads it to
        /// decide whether the registration fields stay editable.
        /// </summary>
        private bool SHARE = true;
        /// <summary>
        /// Chooses between German and English texts for log lines, notifications, job status texts
        /// and the tray menu entries.
        /// </summary>
        private bool LANG_DE = true;
        /// <summary>
        /// Last mounted drive path and serial number of the last added USB device. USB jobs run
        /// only once both are known, whichever event arrives second, and both are cleared after the
        /// run or on eject.
        /// </summary>
        private string LastUSBDrive = "";
        private string LastUSBDevice = "";
        /// <summary>
        /// In-memory log holding at most the newest 500 lines; shared between threads and always
        /// accessed under lock (logdatei).
        /// </summary>
        private List<string> logdatei = new List<string>();
        /// <summary>
        /// Job that CheckIf is processing at the moment; Zip_SaveProgress writes progress and
        /// status into it because the zip events carry no job reference.
        /// </summary>
        public if_file aktuelleAufgabe = new if_file();
        private int ca;
        /// <summary>
        /// Age in days of the older of the configuration and jobs files, counted from their
        /// creation times; above 14, every trigger path stops with the trial-ended message instead
        /// of running jobs.
        /// </summary>
        private double dov;

        private WinForms.ContextMenu contextMenu1;
        private WinForms.MenuItem menuItem1;
        private WinForms.MenuItem menuItem2;
        private System.Windows.Threading.DispatcherTimer mainTimer;
        /// <summary>
        /// AKTIV is true while a trigger handler works through its jobs; the handlers return at
        /// once while it or PAUSE_DIALOG is set, and edit and delete refuse to open while it is
        /// set.
        /// </summary>
        private bool AKTIV;
        /// <summary>
        /// ERROR collects failures of the current job from FileCopy, the zip code and Zip_ZipError;
        /// the job's Zuletzt only moves forward when ERROR is still false after the job.
        /// </summary>
        private bool ERROR;
        /// <summary>
        /// EINNEUER is set by BuildFileList when any scanned file is newer than the job's Zuletzt;
        /// CheckIf clears it before each scan.
        /// </summary>
        private bool EINNEUER;
        /// <summary>
        /// PAUSE_DIALOG is true while a job, settings or info dialog is open, so no trigger starts
        /// work while jobs are being edited.
        /// </summary>
        private bool PAUSE_DIALOG;
        /// <summary>
        /// Native window handle and its message source, set in OnSourceInitialized and used for
        /// hotkey registration and for the message hook.
        /// </summary>
        private IntPtr _windowHandle;
        private HwndSource _source;

        /// <summary>
        /// One watcher for the whole process; the constructor attaches handlers for device added,
        /// drive mounted and drive ejected.
        /// </summary>
        private static readonly IUsbEventWatcher usbEventWatcher = new UsbEventWatcher(true, false);

        /// <summary>
        /// Builds the file paths and loads jobs and configuration before InitializeComponent, so
        /// the bindings set up through DataContext see the loaded collection. It then sets up the
        /// tray menu, the registration state, the autostart entry, the 10-second timer and the USB
        /// handlers.
        /// </summary>
        public MainWindow()
        {
            // prepare directories and files
            MyLocalAppData = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CyvaTec\\Automizer";
            Konfigurationsdatei = MyLocalAppData + "\\config.xml";
            Aufgabendatei = MyLocalAppData + "\\aufgaben.xml";
            Logdatei = MyLocalAppData + "\\log.txt";
            // If the folder cannot be created the error is only logged; later loads and saves then
            // fail inside their own try blocks and are logged there as well.
            if (!System.IO.Directory.Exists(MyLocalAppData))
            {
                try { System.IO.Directory.CreateDirectory(MyLocalAppData); }
                catch (Exception ex) { Log("Error CreateDirectory LocalApplicationData: " + ex.Message); Log(MyLocalAppData); }
            }

            IfFileCollection = new ObservableCollection<if_file>();
            Konfigurationsdaten = new Config_Data();

            // Aufgaben laden
            Log("loading jobs");
            // A missing or unreadable jobs file leaves the collection empty, which leads to the
            // welcome text further down.
            LoadIf();

            // Konfiguration laden
            Log("loading configuration");
            // Besides reading the settings, this also computes dov from the file creation times.
            LadeKonfiguration();

            // LogBox exists only after InitializeComponent, so Log calls with wichtig set to true
            // must come after this line; the Log calls above all pass false.
            InitializeComponent();
            this.DataContext = this;

            
            // With no jobs loaded, the user is greeted in the visible log box and pointed to
            // creating a first automation.
            if (IfFileCollection.Count < 1)
            {
                if (LANG_DE)
                {
                    Log("Wir freuen uns, dass Sie Automizer testen.", true);
                    Log("Bitte richten Sie unter 'Neue Automation' eine Automatisierung ein.", true);
                }
                else
                {
                    Log("We are glad that you are usingAutomizer.", true);
                    Log("Please set up an automation under 'New automation'.", true);
                }
            }
            // Tray Menu
            contextMenu1 = new WinForms.ContextMenu();
            // menuItem2 gets index 0 and menuItem1 gets index 1, so the tray menu shows the open
            // entry above the close entry.
            menuItem1 = new WinForms.MenuItem();
            menuItem2 = new WinForms.MenuItem();

            // Initialize contextMenu1
            
            contextMenu1.MenuItems.AddRange(
                        new WinForms.MenuItem[] { this.menuItem1 });
            // Both items are added one after another; their Index values set further down fix the
            // final order.
            contextMenu1.MenuItems.AddRange(
                        new WinForms.MenuItem[] { this.menuItem2 });


            // Initialize menuItem1
            menuItem1.Index = 1;
            // Tray menu texts follow LANG_DE like the rest of the interface.
            if (!LANG_DE) menuItem1.Text = "Close"; else menuItem1.Text = "B&eenden";
            menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // Initialize menuItem2
            menuItem2.Index = 0;
            if (!LANG_DE) menuItem2.Text = "Open"; else menuItem2.Text = "Öffnen";
            menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

            // The tray icon is created from the handle of the embedded bitmap resource.
            nIcon.Icon = Drawing.Icon.FromHandle(Properties.Resources.robot_115825_115804.Handle);
            nIcon.Text = "Automizer";
            // Hidden at first; the window state switch below and the state-change handler show it
            // when the window is minimized.
            nIcon.Visible = false;

            // Add event handler for click event
            nIcon.Click += new EventHandler(this.NotifyIcon1_Click);
            // Add menu to tray icon and show it.
            nIcon.ContextMenu = contextMenu1;

            // Share ware edition
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR1) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR2) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR3) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
            { // all registry fields has been entered
                // Registration check: two four-digit checksums c1 and c2 are derived from the
                // third and fourth key parts and from every character of the name, and the whole
                // entered key must equal c1-c2-PrgID-ID, with ID being the numeric fourth part.
                int c1 = 0;
                int c2 = 0;
                int ID = 0;
                try
                {
                    c1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                    c2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                    ID = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                }
                catch { }
                for (int i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                {
                    int o = (int)Konfigurationsdaten.RegName[i];
                    c1 = c1 + 4 + o * 10 / 3 + ID * 2;
                    c2 = c2 + 5 + o * 5 / 2 + ID * 3;
                }
                // Brings each checksum into the range 1000 to 9999 by subtracting or adding whole
                // thousands.
                while (c1 > 9999) { c1 = c1 - 10000; }
                while (c2 > 9999) { c2 = c2 - 10000; }
                while (c1 < 1000) { c1 = c1 + 1000; }
                while (c2 < 1000) { c2 = c2 + 1000; }
                string solution = c1.ToString() + "-" + c2.ToString() + "-" + PrgID.ToString() + "-" + ID.ToString();
                string eingabe = Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4;
                // A matching key clears the shareware state; any mismatch wipes all registration
                // fields so they are not kept in memory or written by a later SaveKonfig.
                if (solution == eingabe)
                {
                    SHARE = false;
                }
                else
                {
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                }
            } // all registry fields has been entered
            else
            {
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                SHARE = true;
            }

            /* Minimieren in einen Tray wenn Start mit Autostart */
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
                case System.Windows.WindowState.Minimized:
                    {
                        // Remove Window from Taskbar, add NotifyIcon to Tray
                        nIcon.Visible = true;
                        this.ShowInTaskbar = false;
                        break;
                    }
                case System.Windows.WindowState.Maximized:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
            }

            this.Activate();


            // SHARE is true from here on, whatever the registration check above decided, and the
            // window title gets ".d" appended.
            SHARE = true;   //generell immer Share
            Hauptfenster.Title += ".d";

            // Writes or removes a value named after the assembly in the current user's Run key,
            // pointing at the executable with the argument "autostart"; any registry error,
            // including a missing value on delete, is swallowed.
            if (Konfigurationsdaten.Autostart)
            {
                try
                {
                    using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rkApp.SetValue(curAssembly.GetName().Name, curAssembly.Location + " autostart");
                    }
                }
                catch { }
            }
            else
            {
                try
                {

                    using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        Assembly curAssembly = Assembly.GetExecutingAssembly();
                        rkApp.DeleteValue(curAssembly.GetName().Name);
                    }
                }
                catch { }
            }

            // Every 10 seconds mainTimer_Tick checks folder-change and interval jobs; a
            // DispatcherTimer ticks on the UI thread, so the tick handler can touch the job list
            // directly.
            mainTimer = new System.Windows.Threading.DispatcherTimer();
            mainTimer.Tick += new System.EventHandler(mainTimer_Tick);
            mainTimer.Interval = new TimeSpan(0, 0, 10);
            mainTimer.Start();

            // The added-device event stores the serial and runs USB jobs only if a drive path is
            // already known; the mount event below does the reverse, so jobs run once the second
            // of the two events comes in.
            usbEventWatcher.UsbDeviceAdded += (_, device) =>
            {
                LastUSBDevice = device.SerialNumber;
              if (LastUSBDrive != "") { USB_Event(device.SerialNumber); }
              
            };
            // Stores the mount path used to replace [[USBDRIVE]] and reports the mount in the
            // visible log box.
            usbEventWatcher.UsbDriveMounted += (_, path) =>
            {
                LastUSBDrive = path;
                if (LANG_DE)
                {
                    Log("USB Gerät angeschlossen: " + LastUSBDrive, true);
                }
                else
                {
                    Log("USB device mounted on: " + LastUSBDrive, true);
                }

                if (LastUSBDevice != "")
                {
                    USB_Event(LastUSBDevice);
                } 
            };
            // Ejecting clears both values; the log line is written after the clearing, so it shows
            // only the ejected path.
            usbEventWatcher.UsbDriveEjected += (_, path) =>
            {
                LastUSBDrive = "";
                LastUSBDevice = "";
                Log("Ejected: " + LastUSBDrive + " " + path + Environment.NewLine);
            };



            // Repeats the jobs-file part of the age check from LadeKonfiguration, keeping dov at
            // the larger of the two ages.
            if (File.Exists(Aufgabendatei))
            {
                DateTime pruefe_jetzt = new DateTime();
                pruefe_jetzt = DateTime.Now;
                TimeSpan NutzungsDauer = new TimeSpan(pruefe_jetzt.Ticks - File.GetCreationTime(Aufgabendatei).Ticks);
                if (this.dov < NutzungsDauer.TotalDays) this.dov = NutzungsDauer.TotalDays;
            }
        }

        /// <summary>
        /// Runs once the native window exists, the earliest point where its handle can be used to
        /// hook messages and register hotkeys.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            WindowInteropHelper wih = new WindowInteropHelper(this);
            _windowHandle = wih.Handle;
            _source = HwndSource.FromHwnd(_windowHandle);
            // Adds HwndHook to the window's message processing so hotkey messages reach this
            // class.
            _source.AddHook(HwndHook);

            // Registers the combination of each hotkey job; a failure, for example a combination
            // already taken, is only written to the console here.
            foreach (if_file iffile in this.IfFileCollection)
            {
                if (iffile.IfMode == IfMode.hotkey)
                {
                    // Example: with Ctrl and Shift switched on, mod becomes 2 + 4 = 6.
                    uint mod = 0;
                    if (iffile.Option_Alt == true) mod = mod + MOD_ALT;
                    if (iffile.Option_STRG == true) mod = mod + MOD_CONTROL;
                    if (iffile.Option_Shift == true) mod = mod + MOD_SHIFT;
                    if (iffile.Option_Windows == true) mod = mod + MOD_WIN;
                    Console.WriteLine("Register HotKey " + iffile.Hotkey.ToString() + " " + mod.ToString());
                    // Hotkey holds the virtual key code that BuildAufgabe computed from the
                    // dialog's key lists.
                    if (!RegisterHotKey(this._windowHandle, HOTKEY_ID, mod, (uint)iffile.Hotkey))
                    {
                        Console.WriteLine("Error HotKey");
                    }
                }
            }
        }

        /// <summary>
        /// Message hook of the window: on a hotkey message with this class's id it passes the
        /// pressed key and modifiers to hotKey_Click and marks the message handled; all other
        /// messages pass through untouched.
        /// </summary>
        private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                // lParam carries the virtual key in its high word and the modifier bits in its low
                // word; for Ctrl+Shift+F5, lParam is 116 * 65536 + 6, giving vkey 116 and wMOD 6.
                int vkey = (((int)lParam >> 16) & 0xFFFF);
                int wMOD = ((int)lParam & 0xFF);
                Log("HOOK " + wParam.ToInt32().ToString() + " " + lParam.ToInt32().ToString() + " " + vkey.ToString() + " " +  wMOD.ToString());
                if (wParam.ToInt32() == HOTKEY_ID)
                {
                    
                    hotKey_Click(vkey, wMOD);
                    handled = true;
                }
            }
            // Returning zero with handled left false lets WPF process every other message
            // normally.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Unregister the previously registered global hotkey.
        /// </summary>
        private void UnregisterHotKey()
        {
            // Uses a fresh interop helper for the handle, which is the same window handle stored
            // in _windowHandle.
            var helper = new WindowInteropHelper(this);
            UnregisterHotKey(helper.Handle, HOTKEY_ID);
        }


        /// <summary>
        /// Prefixes the text with date and time, keeps it in the 500-line list and prints it to the
        /// console; with wichtig set it is also appended to the visible LogBox.
        /// </summary>
        private void Log(String text, bool wichtig = false)
        {
            text = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss") + " " + text;

            // Workers, USB events and the Info dialog use the list from different threads.
            lock (logdatei)
            {
                logdatei.Add(text);
                // Drops the oldest entry once the list passes 500, so the list always holds the
                // newest 500 lines.
                if (logdatei.Count > 500) logdatei.RemoveAt(0);
            }

            Console.WriteLine(text);
            if (wichtig)
            {
                // Invoke marshals onto the UI thread because worker tasks and USB handlers log
                // too; called from the UI thread itself it runs synchronously.
                this.Dispatcher.Invoke(() =>
                {
                    // Clears the box completely once it holds more than 300 lines, so the visible
                    // log does not grow without bound.
                    if (LogBox.LineCount > 300) LogBox.Clear();

                    LogBox.Text += text + "\n";
                    LogBox.ScrollToEnd();
                });
            }
        } //Log

        /// <summary>
        /// Returns filename unchanged if no such file exists, otherwise the first free numbered
        /// variant: with "C:\Ziel\a.txt" and "C:\Ziel\a (1).txt" taken, it returns "C:\Ziel\a
        /// (2).txt".
        /// </summary>
        private string GetFreeFilename(string filename)
        {
            if (File.Exists(filename) == false) return filename;
            string pfad = System.IO.Path.GetDirectoryName(filename);
            pfad = pfad + "\\" + System.IO.Path.GetFileNameWithoutExtension(filename);
            string erweiterung = System.IO.Path.GetExtension(filename);
            int z = 1;
            while (File.Exists(pfad + " (" + z.ToString() + ")" + erweiterung) == true) { z++; }
            return pfad + " (" + z.ToString() + ")" + erweiterung;
        } //GetFreeFilename

        /// <summary>
        /// Brings the window back to normal size; used as the click action of every notification.
        /// </summary>
        void RestoreWindow()
        {
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Tray menu entry that closes the window, which runs MetroWindow_Closing and saves the
        /// jobs.
        /// </summary>
        private void menuItem1_Click(object Sender, EventArgs e)
        {
            // Close the form, which closes the application. 
            this.Close();
        }

        /// <summary>
        /// Setting Normal fires StateChanged, which hides the tray icon again and restores the
        /// taskbar button when the Info setting is on.
        /// </summary>
        private void menuItem2_Click(Object Sender, EventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        // Handle the NotifyIcon's Click event.
        private void NotifyIcon1_Click(object sender, EventArgs e)
        {
            this.WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Runs every USB job whose serial matches the device, or whose serial is "alle" or "all",
        /// one after another on a worker task, replacing [[USBDRIVE]] in its folders with the
        /// mounted drive path.
        /// </summary>
        private async void USB_Event(string SerialNumber)
        {
            // Skips the whole event while another trigger is running or a dialog is open; the
            // stored USB values are then kept until the next event or an eject.
            if (this.AKTIV || this.PAUSE_DIALOG) return;
            this.AKTIV = true;

            // One timestamp for all jobs of this event, taken before any job runs, so files
            // written while a job runs still count as new next time.
            DateTime jetzt = System.DateTime.Now;

            foreach (if_file job in IfFileCollection)
            {
                if ((job.IfMode == IfMode.usb && SerialNumber == job.USB_SerialNumber) || 
                    (job.IfMode == IfMode.usb && (job.USB_SerialNumber == "alle" || job.USB_SerialNumber == "all")))
                {
                    // Past 14 days the trial message is logged and shown as a notification, and
                    // the method returns before any job runs.
                    if (this.dov > 14)
                    {
                        if (LANG_DE)
                        {
                            Log("Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.", true);
                        }
                        else
                        {
                            Log("Test phase finished! If you like Automizer, you can buy it on https://www.vendor-shop-intl.example/ .", true);
                        }
                        if (LANG_DE) new NotificationManager().Show(
                          "Automizer",
                          "Testphase beendet!  Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.",
                          NotificationType.Information, "", onClick: () => RestoreWindow());
                        else new NotificationManager().Show(
                          "Automizer",
                          "Test phase finished! If you like Backup Builder, you can buy it on https://www.vendor-shop-intl.example/ .",
                          NotificationType.Information, "", onClick: () => RestoreWindow());
                        return;
                    }
                    else
                    {
                        Log("Aufgabe USB wird gestartet " + job.Name + " " + SerialNumber, true);
                        // Status is shown in the job list, so the user sees which job is running.
                        job.Status = (LANG_DE ? "Starte Aufgabe [USBDrive]" : "Running Task [USBDrive] ");
                        // Cleared per job so an earlier job's failure does not hold back this
                        // job's Zuletzt.
                        ERROR = false;

                        // The file work runs on a thread-pool task so the window stays responsive;
                        // after the await, the code continues on the UI thread to update the job.
                        await Task.Run(() =>
                        {
                            System.IO.DirectoryInfo diSrc;
                            System.IO.DirectoryInfo diDest;

                            string SrcDir = job.Ordner_Original;
                            string DestDir = job.Ordner_Ziel;

                            // Example: with LastUSBDrive "E:" the folder "[[USBDRIVE]]Fotos"
                            // becomes "E:\Fotos".
                            if (job.Ordner_Original.Contains("[[USBDRIVE]]"))
                            {
                                SrcDir = SrcDir.Replace("[[USBDRIVE]]", LastUSBDrive + "\\");
                            }
                            if (job.Ordner_Ziel.Contains("[[USBDRIVE]]"))
                            {
                                DestDir = DestDir.Replace("[[USBDRIVE]]", LastUSBDrive + "\\");
                            }

                            Console.WriteLine(SrcDir);
                            Console.WriteLine(DestDir);
                                
                            // An empty folder gives null; a local path gets the "\\?\"
                            // extended-length prefix so very long paths work, while a path already
                            // starting with a backslash, such as a network share, is used as it
                            // is.
                            if (SrcDir == "") { diSrc = null; }
                            else if (!SrcDir.StartsWith("\\")) { diSrc = new System.IO.DirectoryInfo("\\\\?\\" + SrcDir); }
                            else { diSrc = new System.IO.DirectoryInfo(SrcDir); }

                            if (DestDir == "") { diDest = null; }
                            else if (!DestDir.StartsWith("\\")) { diDest = new System.IO.DirectoryInfo("\\\\?\\" + DestDir); }
                            else { diDest = new System.IO.DirectoryInfo(DestDir); }

                            this.CheckIf(diSrc, diDest, job);
                        });
                        // Zuletzt moves forward only after a run without error, so files of a
                        // failed run count as new again next time.
                        if (ERROR == false) job.Zuletzt = jetzt;
                        // Resets the displayed status and the progress bar after the run.
                        job.Status = (LANG_DE ? "Pause " : "idle ");
                        job.Fortschritt = 0;
                    }
                }
            }

            // Both values are cleared so the next device and drive pair must arrive again before
            // USB jobs run.
            this.LastUSBDevice = "";
            this.LastUSBDrive = "";

            this.AKTIV = false;
        }


        /// <summary>
        /// Runs every hotkey job whose key code and all four modifier flags equal the pressed
        /// combination, one after another on a worker task.
        /// </summary>
        private async void hotKey_Click(int Hotkey, int Modifyer)
        {
            // Unlike the other triggers, the trial check comes before the AKTIV guard here, so the
            // message also appears while another job is running.
            if (this.dov > 14)
            {
                if (LANG_DE)
                {
                    Log("Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.", true);
                }
                else
                {
                    Log("Test phase finished! If you like Automizer, you can buy it on https://www.vendor-shop-intl.example/ .", true);
                }
                if (LANG_DE) new NotificationManager().Show(
                  "Automizer",
                  "Testphase beendet!  Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.",
                  NotificationType.Information, "", onClick: () => RestoreWindow());
                else new NotificationManager().Show(
                  "Automizer",
                  "Test phase finished! If you like Backup Builder, you can buy it on https://www.vendor-shop-intl.example/ .",
                  NotificationType.Information, "", onClick: () => RestoreWindow());
                
                return;
            }
            if (this.AKTIV || this.PAUSE_DIALOG) return;
            this.AKTIV = true;

            // Decodes the modifier bits passed on by HwndHook; for example wMOD 3 gives Alt and
            // Ctrl on, Shift and Windows off.
            Boolean ALT = ((Modifyer & MOD_ALT) == MOD_ALT);
            Boolean STRG = ((Modifyer & MOD_CONTROL) == MOD_CONTROL);
            Boolean UMSCH = ((Modifyer & MOD_SHIFT) == MOD_SHIFT);
            Boolean WIN = ((Modifyer & MOD_WIN) == MOD_WIN);


            DateTime jetzt = System.DateTime.Now;
            // prüfen ob Aufgaben mit dem Hotkey vorhanden ist
            foreach (if_file job in IfFileCollection)
            {
                // All flags must match exactly: a job for Ctrl+A does not fire for Ctrl+Shift+A.
                if (job.IfMode == IfMode.hotkey && Hotkey == job.Hotkey && ALT == job.Option_Alt && STRG == job.Option_STRG && UMSCH == job.Option_Shift && WIN == job.Option_Windows)
                {
                    Log("Hotkey betätigt. Aufgabe " + job.Name + " gestartet", true);
                    job.Status = (LANG_DE ? "Starte Aufgabe [Hotkey]" : "Running Task [Hotekey] ");
                    ERROR = false;

                    await Task.Run(() =>
                    {
                        System.IO.DirectoryInfo diSrc;
                        System.IO.DirectoryInfo diDest;

                        // Same folder resolution as in USB_Event, without the [[USBDRIVE]]
                        // replacement.
                        if (job.Ordner_Original == "") { diSrc = null; }
                        else if (!job.Ordner_Original.StartsWith("\\")) { diSrc = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Original); }
                        else { diSrc = new System.IO.DirectoryInfo(job.Ordner_Original); }

                        if (job.Ordner_Ziel == "") { diDest = null; }
                        else if (!job.Ordner_Ziel.StartsWith("\\")) { diDest = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Ziel); }
                        else { diDest = new System.IO.DirectoryInfo(job.Ordner_Ziel); }

                        this.CheckIf(diSrc, diDest, job);
                    });
                    if (ERROR == false) job.Zuletzt = jetzt;
                    job.Status = (LANG_DE ? "Pause " : "idle ");
                    job.Fortschritt = 0;
                }
            }

            this.AKTIV = false;
        } //hotKey_Click


        /// <summary>
        /// On each tick runs every folder-change job and every interval job whose time has come,
        /// one after another, each on a worker task.
        /// </summary>
        private async void mainTimer_Tick(object sender, EventArgs e)
        {
            if (this.AKTIV || this.PAUSE_DIALOG) return;
            this.AKTIV = true;

            Log("mainTimer_Tick");
            // Asks WPF to re-evaluate the CanExecute state of its commands, so bound buttons
            // reflect the current state.
            CommandManager.InvalidateRequerySuggested();
            DateTime jetzt = System.DateTime.Now;

            foreach (if_file job in IfFileCollection)
            {
                // Folder-change jobs run on every tick; CheckIf itself decides from Zuletzt and
                // the file times whether anything is new.
                if (job.IfMode == IfMode.changedfile)    // Modus geänderte Datei
                {
                    if (this.dov > 14)
                    {
                        if (LANG_DE)
                        {
                            Log("Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.", true);
                        }
                        else
                        {
                            Log("Test phase finished! If you like Automizer, you can buy it on https://www.vendor-shop-intl.example/ .", true);
                        }
                        return;
                    }
                    // Not marked wichtig, so this line, written every 10 seconds, goes only to the
                    // log list and the console.
                    Log("Suche nach geänderten Dateien wird gestartet " + job.Name + " " + job.Ordner_Original);
                    job.Status = LANG_DE ? "Suche nach geänderten Dateien wird gestartet" : "Running Task [NewFiles] ";
                    ERROR = false;
                    await Task.Run(() =>
                    {
                        System.IO.DirectoryInfo diSrc;
                        System.IO.DirectoryInfo diDest;

                        if (job.Ordner_Original == "") { diSrc = null; }
                        else if (!job.Ordner_Original.StartsWith("\\")) { diSrc = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Original); }
                        else { diSrc = new System.IO.DirectoryInfo(job.Ordner_Original); }

                        if (job.Ordner_Ziel == "") { diDest = null; }
                        else if (!job.Ordner_Ziel.StartsWith("\\")) { diDest = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Ziel); }
                        else { diDest = new System.IO.DirectoryInfo(job.Ordner_Ziel); }

                        CheckIf(diSrc, diDest, job);
                    });
                    if (ERROR == false) job.Zuletzt = jetzt;
                    job.Status = (LANG_DE ? "Pause " : "idle ");
                    job.Fortschritt = 0;
                }
                else if (job.IfMode == IfMode.timer)   //Modus Timer
                {
                    // Set once the configured interval since Zuletzt has passed.
                    Boolean Ausfuehren = false;
                    if (job.TimerMode == TimerMode.minutes)
                    {
                        // TimerMode 0, 1, 2 and 3 count in minutes, hours, days and months from
                        // Zuletzt. For example, with Zuletzt 10:00 and Timer 15 in minutes, the
                        // job first runs on the tick after 10:15.
                        if (jetzt > job.Zuletzt.AddMinutes(job.Timer)) Ausfuehren = true;
                    }
                    else if (job.TimerMode == TimerMode.hours) { if (jetzt > job.Zuletzt.AddHours(job.Timer)) Ausfuehren = true; }
                    else if (job.TimerMode == TimerMode.days) { if (jetzt > job.Zuletzt.AddDays(job.Timer)) Ausfuehren = true; }
                    else if (job.TimerMode == TimerMode.months) { if (jetzt > job.Zuletzt.AddMonths(job.Timer)) Ausfuehren = true; }
                    // The console line always shows the minute-based due time, whatever TimerMode
                    // is.
                    Console.WriteLine(jetzt.ToString() + " " + job.Zuletzt.AddMinutes(job.Timer).ToString());
                    if (Ausfuehren)
                    {
                        // Same trial check as for the other triggers, only reached when an
                        // interval job is due.
                        if (this.dov > 14)
                        {
                            if (LANG_DE)
                            {
                                Log("Testphase beendet! Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.", true);
                            }
                            else
                            {
                                Log("Test phase finished! If you like Automizer, you can buy it on https://www.vendor-shop-intl.example/ .", true);
                            }
                            if (LANG_DE) new NotificationManager().Show(
                              "Automizer",
                              "Testphase beendet!  Wenn Ihnen das Programm gefällt, können Sie es gerne unter https://www.vendor-shop.example/ erwerben.",
                              NotificationType.Information, "", onClick: () => RestoreWindow());
                            else new NotificationManager().Show(
                              "Automizer",
                              "Test phase finished! If you like Backup Builder, you can buy it on https://www.vendor-shop-intl.example/ .",
                              NotificationType.Information, "", onClick: () => RestoreWindow());
                            
                            return;
                        }
                        // Logged as wichtig so each timed run shows in the visible log box.
                        Log("Aufgabe über Timer gestartet " + job.Name + " " + job.Ordner_Original, true);
                        job.Status = (LANG_DE ? "Starte Aufgabe [Timer]" : "Running Task [Timer] ");
                        // As for folder jobs, an error from an earlier job must not block Zuletzt.
                        ERROR = false;

                        await Task.Run(() =>
                        {
                            System.IO.DirectoryInfo diSrc;
                            System.IO.DirectoryInfo diDest;

                            if (job.Ordner_Original == "") { diSrc = null; }
                            else if (!job.Ordner_Original.StartsWith("\\")) { diSrc = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Original); }
                            else { diSrc = new System.IO.DirectoryInfo(job.Ordner_Original); }

                            if (job.Ordner_Ziel == "") { diDest = null; }
                            else if (!job.Ordner_Ziel.StartsWith("\\")) { diDest = new System.IO.DirectoryInfo("\\\\?\\" + job.Ordner_Ziel); }
                            else { diDest = new System.IO.DirectoryInfo(job.Ordner_Ziel); }

                            this.CheckIf(diSrc, diDest, job);
                        });
                        if (ERROR == false) job.Zuletzt = jetzt;
                        job.Status = (LANG_DE ? "Pause " : "idle ");
                        job.Fortschritt = 0;
                    }

                }
            }
            this.AKTIV = false;
        } //mainTimer_Tick

        /// <summary>
        /// Turns the bytes transferred for the current entry into a percentage for the current job:
        /// 250 of 1000 bytes gives 25. The zero check avoids a division by zero for an empty entry.
        /// </summary>
        private void Zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            if (e.EventType == ZipProgressEventType.Saving_EntryBytesRead)
            {
                if (e.TotalBytesToTransfer != 0)
                    aktuelleAufgabe.Fortschritt = (int)Math.Round((double)(e.BytesTransferred * 100 / e.TotalBytesToTransfer));

                // Shows the name of the entry being compressed as the job's status.
                aktuelleAufgabe.Status = (LANG_DE ? "Komprimiere: " : "Compress: ") + e.CurrentEntry.FileName;
            }
        } //Zip_SaveProgress

        /// <summary>
        /// Dispatches on job.Mode: 2000 to 3999 collect the files first and then zip or report them
        /// once, 4000 to 4999 perform one action that does not handle files one by one, and 0 to
        /// 1999 walk the folder and call ThenDo per file, recursing into subfolders with matching
        /// destination subfolders.
        /// </summary>
        private void CheckIf(System.IO.DirectoryInfo diSrc, System.IO.DirectoryInfo diDest, if_file job)
        {
            // Recursive calls set the same job again, so Zip_SaveProgress always updates the job
            // being processed.
            aktuelleAufgabe = job;
            // Immer
            if (job.Mode >= 2000 && job.Mode < 4000)
            {
                // Modes 2000 to 3999 work on the whole list at once instead of file by file.
                List<FileInfo> Dateiliste = new List<FileInfo>();
                EINNEUER = false;
                // For modes 2000 to 2999 BuildFileList already leaves out files older than
                // Zuletzt; for 3000 to 3999 it returns every file that passes the filters.
                Dateiliste = BuildFileList(Dateiliste, diSrc, job);
                // In changed-only modes nothing happens unless at least one file, counted before
                // the include and exclude filters, is newer than Zuletzt.
                if (!EINNEUER && (job.Mode >= 2000 && job.Mode < 3000)) Dateiliste.Clear();

                if (Dateiliste.Count > 0)
                {
                    Log("CheckIfFiles " + job.Mode);
                    // 2000 and 3000 copy into a zip, 2001 and 3001 move into it; for these modes
                    // diDest is the archive file itself, not a folder.
                    if (job.Mode == 2000 || job.Mode == 2001 || job.Mode == 3000 || job.Mode == 3001)
                    {
                        try
                        {
                            // Creates the folder that will hold the archive; a failure sets ERROR
                            // and ends the job.
                            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(diDest.FullName));
                        }
                        catch (Exception ex)
                        {
                            if (LANG_DE)
                                Log("Fehler: Der Zielordner " + diDest.FullName + " konnte nicht erstellt werden." + ex.Message, true);
                            else
                                Log("Error: The destination folder " + diDest.FullName + " could not be created." + ex.Message, true);
                            ERROR = true;
                            return;
                        }

                        if (job.Mode == 2000 || job.Mode == 3000) Log("copy to zip");
                        if (job.Mode == 2001 || job.Mode == 3001) Log("move to zip");
                        String Zieldatei = diDest.FullName;

                        // Option_Exists: skip leaves an existing archive alone, rename chooses a
                        // numbered free name through GetFreeFilename, and any other value saves
                        // under the same name.
                        if (job.Option_Exists == Option_Exists.skip && System.IO.File.Exists(Zieldatei))
                        {
                            Log("skipping");
                            return;
                        }
                        if (job.Option_Exists == Option_Exists.rename) Zieldatei = GetFreeFilename(Zieldatei);

                        using (ZipFile zip = new ZipFile())
                        {
                            zip.SaveProgress += Zip_SaveProgress;
                            zip.ZipError += Zip_ZipError;
                            // Plain deflate compression without encryption; Zip64 is used only
                            // when the archive needs it.
                            zip.Encryption = EncryptionAlgorithm.None;
                            zip.Comment = "Zipped with Automizer";
                            zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                            zip.CompressionMethod = CompressionMethod.Deflate;
                            try
                            {
                                foreach (var eintrag in Dateiliste)
                                {
                                    // Entries keep their folder below the source: with source
                                    // "C:\Daten", the file "C:\Daten\Sub\x.txt" goes into the
                                    // archive folder "\Sub", and files directly in the source go
                                    // to the root.
                                    String ArchivPfad = eintrag.DirectoryName;
                                    ArchivPfad = ArchivPfad.Replace(diSrc.FullName, "");
                                    job.Status = (LANG_DE ? "Komprimiere " + System.IO.Path.GetFileName(eintrag.FullName) : "compress " + System.IO.Path.GetFileName(eintrag.FullName));
                                    zip.AddFile(eintrag.FullName, ArchivPfad);
                                }
                                // A failure while adding or saving sets ERROR, which also stops
                                // the originals from being deleted below.
                                zip.Save(Zieldatei);
                            }
                            catch (Exception ex) { ERROR = true; Log("Error Zipping : " + ex.Message); }
                        }
                        // Originals are deleted only in the move modes and only when the whole
                        // archive was written without error.
                        if ((job.Mode == 2001 || job.Mode == 3001) && !ERROR)
                        {
                            foreach (var eintrag in Dateiliste)
                            {
                                System.IO.File.Delete(eintrag.FullName);
                            }
                        }
                    }
                    else if (job.Mode == 2002)
                    {
                        Log("File Message");

                        // Collects one name per line so a single notification lists every changed
                        // file.
                        String namen = "";
                        foreach (var eintrag in Dateiliste) { 
                            namen = namen + eintrag.Name + "\n";
                        }

                        // Mode 2002 shows the notification for 10 seconds; 2003 passes
                        // TimeSpan.MaxValue, so there is no practical timeout.
                        new NotificationManager().Show(
                            "Automizer - " + job.Name,
                            "Dateien wurden geändert oder erstellt " + namen,
                            NotificationType.Information, "", new TimeSpan(0, 0, 10), onClick: () => RestoreWindow());
                    }
                    else if (job.Mode == 2003)
                    {
                        Log("File Message");
                        string namen = "";
                        foreach (var eintrag in Dateiliste)
                        {
                            namen = namen + eintrag.Name + "\n";
                        }

                        new NotificationManager().Show(
                            "Automizer - " + job.Name,
                            "Dateien wurden geändert oder erstellt " + namen,
                            NotificationType.Information, "", TimeSpan.MaxValue, onClick: () => RestoreWindow());
                    }
                }
            }
            else if (job.Mode >= 4000 && job.Mode < 5000)
            {
                // A folder-change job acts only when BuildFileList finds a new or changed file.
                if (job.IfMode == IfMode.changedfile && BuildFileList(new List<FileInfo>(), diSrc, job).Count == 0) return;
                // Mode 4000 opens a new Explorer window on the source folder, using the /n and /e
                // switches.
                if (job.Mode == 4000)
                {
                    Log("Starte Explorer");
                    String arg = "/n,/e,[[FOLDER]]";
                    arg =arg.Replace("[[FOLDER]]", diSrc.FullName);

                    Process.Start("explorer.exe",arg);
                }
                else if(job.Mode == 4001)
                {
                    Log("Beep");
                    // Mode 4001 plays the system beep sound.
                    System.Media.SystemSounds.Beep.Play();
                }
                else if (job.Mode == 4002)
                {
                    Log("Message");
                    // Mode 4002 shows a notification with the job name for 10 seconds; 4003 below
                    // uses TimeSpan.MaxValue.
                    new NotificationManager().Show(
                            "Automizer",
                            "Event " + job.Name,
                            NotificationType.Information, "", new TimeSpan(0, 0, 10), onClick: () => RestoreWindow());
    
                }
                else if (job.Mode == 4003)
                {
                    Log("Message");
                    new NotificationManager().Show(
                            "Automizer",
                            "Event " + job.Name,
                            NotificationType.Information, "", TimeSpan.MaxValue, onClick: () => RestoreWindow());          
                }
                else if (job.Mode == 4004)
                {
                    // Clipboard access needs the UI thread, so the call is marshalled through the
                    // dispatcher from the worker task.
                    this.Dispatcher.Invoke(() =>
                    {
                        Clipboard.SetText(job.ClipboardText);
                    });
                } else if (job.Mode == 4005)
                {
                    // Mode 4005 opens the job's URL through the shell with the default handler.
                    Process.Start(job.URL);
                } else if (job.Mode == 4006)
                {
                    Log("Starte Programm");
                    // Mode 4006 starts the program with its parameters; waiting blocks the worker
                    // task, not the window, and keeps the job marked as running until the program
                    // exits.
                    Process p = Process.Start(job.Prg_Name,job.Prg_Parameter);
                    if (job.Prg_Warten)
                    {
                        p.WaitForExit();
                    }
                } else if (job.Mode == 4007)
                {
                    // Modes 4007, 4008 and 4009 log off, restart after 10 seconds, or shut down
                    // after 10 seconds, each through a hidden command window running shutdown.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "cmd",
                            WindowStyle = ProcessWindowStyle.Hidden,
                            Arguments = "/C shutdown -l"
                    });
                }
                else if (job.Mode == 4008)
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "cmd",
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "/C shutdown -r -t 10"
                    });
                }
                else if (job.Mode == 4009)
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = "cmd",
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "/C shutdown -s -t 10"
                    });
                }
                else if(job.Mode == 4010)
                {
                    // Mode 4010 suspends rather than hibernates; the two false values do not force
                    // the transition and leave wake events enabled.
                    System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, false, false);
                }
            }
            else if (job.Mode >= 0 && job.Mode < 2000)
            {
                // Per-file modes need a source folder; a null or missing folder ends the job with
                // a log line but without setting ERROR, so Zuletzt still moves forward.
                if (diSrc == null) { Log("diSrc is null"); return; }
                if (!diSrc.Exists)
                {
                    if (LANG_DE) Log("Der Quellordner " + diSrc.FullName + " existiert nicht oder kein Zugriff (Zugangsdaten angegeben?)", true);
                    else Log("The source folder " + diSrc.FullName + " does not exist or no access(access data specified ?)", true);
                    return;
                }
                DirectoryInfo[] dis;
                try
                {
                    // Listing the subfolders first also tests access; a failure ends the work on
                    // this folder with only a log entry.
                    dis = diSrc.GetDirectories();
                }
                catch (Exception ex)
                {
                    Log((LANG_DE ? "Kein Zugriff auf den Quellordner: " : "No access to the source folder: ") + diSrc.FullName + " -> " + ex.Message, true);
                    return;
                }
                job.Status = (LANG_DE ? "Ordner wird auf Änderungen untersucht." : "Checking folder for changes");
                // Recursion mirrors the folder tree: source subfolder "Sub" is paired with
                // destination subfolder "Sub"; without a destination the child call also gets
                // null.
                if (job.Option_Unterordner)
                {
                    foreach (var di in dis)
                    {
                        if (diDest != null)
                            CheckIf(di, new System.IO.DirectoryInfo(diDest.FullName + "\\" + di.Name), job);
                        else
                            CheckIf(di, null, job);
                    }
                }
                // Files of this folder are handled after all of its subfolders.
                foreach (var datei in diSrc.GetFiles())
                {
                    // Hidden and system files pass only when the job's matching option is on.
                    if ((datei.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
                    {
                        if (!job.Option_Versteckt) continue;
                    }
                    if ((datei.Attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
                    {
                        if (!job.Option_System) continue;
                    }
                    // In modes 0 to 999 a file is skipped when both its write and creation times
                    // lie after... before Zuletzt; with Zuletzt 10:00, a file created at 09:00 and
                    // written at 10:05 is still processed.
                    if (job.Zuletzt > datei.LastWriteTime && job.Zuletzt > datei.CreationTime && 
                        (job.Mode >= 0 && job.Mode < 1000)) continue;
                    // Include entries are compared case-insensitively as substrings of the name,
                    // so "pdf" matches "Bericht.PDF"; a file needs at least one hit.
                    if (job.Liste_Include.Count > 0)
                    {
                        String datenamelower = datei.Name.ToLower();
                        Boolean IncludeFound = false;
                        foreach (String z in job.Liste_Include)
                        {
                            if (datenamelower.Contains(z.ToLower())) IncludeFound = true;
                        }
                        if (IncludeFound == false) continue;
                    }

                    // Any single exclude hit, also compared as a case-insensitive substring, skips
                    // the file.
                    if (job.Liste_Exclude.Count > 0)
                    {
                        String datenamelower = datei.Name.ToLower();
                        Boolean ExcludeFound = false;
                        foreach (String z in job.Liste_Exclude)
                        {
                            if (datenamelower.Contains(z.ToLower())) ExcludeFound = true;
                        }
                        if (ExcludeFound == true) continue;
                    }
                    // ThenDo resets ERROR per file, so an earlier file's error is kept here.
                    bool FEHLER = ERROR;
                    if (diDest != null)
                    {
                        // The destination keeps the source file name inside diDest.
                        System.IO.FileInfo Zieldatei = new System.IO.FileInfo(diDest.FullName + "\\" + datei.Name);
                        ThenDo(datei, Zieldatei, job);
                    }
                    else ThenDo(datei, null, job);
                    if (FEHLER) ERROR = true;

                }
            }
        } //CheckIf

        /// <summary>
        /// Adds every file under diSrc that passes the hidden, system, age, include and exclude
        /// filters to Dateiliste and returns that same list, recursing into subfolders when
        /// Option_Unterordner is on; it also sets EINNEUER.
        /// </summary>
        private List<FileInfo> BuildFileList(List<FileInfo> Dateiliste, System.IO.DirectoryInfo diSrc, if_file job)
        {
            // A missing folder, or a per-file mode below 2000, returns the list unchanged with a
            // log line.
            if (diSrc == null) { Log("folder missing: " + job.Name); return Dateiliste; }
            if (!diSrc.Exists) { Log("folder not exists: " + job.Name + " " + job.Ordner_Original); return Dateiliste; }
            if (job.Mode < 2000) { Log("wrong action: " + job.Name); return Dateiliste; }


            DirectoryInfo[] dis;
            try
            {
                // Listing the subfolders first also tests access; on failure the list gathered so
                // far is returned.
                dis = diSrc.GetDirectories();
            }
            catch (Exception ex)
            {
                Log((LANG_DE ? "Kein Zugriff auf den Quellordner: " : "No access to the source folder: ") + diSrc.FullName + " -> " + ex.Message, true);
                return Dateiliste;
            }
            job.Status = (LANG_DE ? "Ordner wird auf Änderungen untersucht." : "Checking folder for changes");
            if (job.Option_Unterordner)
            {
                foreach (var di in dis)
                {
                    BuildFileList(Dateiliste, di, job);
                }
            }
            foreach (var datei in diSrc.GetFiles())
            {
                if ((datei.Attributes & System.IO.FileAttributes.Hidden) == System.IO.FileAttributes.Hidden)
                {
                    if (!job.Option_Versteckt) continue;
                }
                if ((datei.Attributes & System.IO.FileAttributes.System) == System.IO.FileAttributes.System)
                {
                    if (!job.Option_System) continue;
                }
                // EINNEUER is set before the include and exclude filters, so a new file that is
                // filtered out later still counts as a change.
                if (job.Zuletzt < datei.LastWriteTime || job.Zuletzt < datei.CreationTime)
                {
                    EINNEUER = true;
                }
                // The age filter applies to modes 2000 to 2999 and 4000 to 4999, while 3000 to
                // 3999 keep old files; a file whose times equal Zuletzt passes because both
                // comparisons are strict.
                if (((job.Mode >= 2000 && job.Mode < 3000) || (job.Mode >= 4000 && job.Mode < 5000)) &&
                    (job.Zuletzt > datei.LastWriteTime && job.Zuletzt > datei.CreationTime)) continue;

                if (job.Liste_Include.Count > 0)
                {
                    String datenamelower = datei.Name.ToLower();
                    Boolean IncludeFound = false;
                    foreach (String z in job.Liste_Include)
                    {
                        if (datenamelower.Contains(z.ToLower())) IncludeFound = true;
                    }
                    if (IncludeFound == false) continue;
                }

                if (job.Liste_Exclude.Count > 0)
                {
                    String datenamelower = datei.Name.ToLower();
                    Boolean ExcludeFound = false;
                    foreach (String z in job.Liste_Exclude)
                    {
                        if (datenamelower.Contains(z.ToLower())) ExcludeFound = true;
                    }
                    if (ExcludeFound == true) continue;
                }
                // Only files that passed every filter reach the list shared by all recursion
                // levels.
                Dateiliste.Add(datei);
            }
            return Dateiliste;
        } //buildFilelist


        /// <summary>
        /// Performs the per-file action chosen by Mode for one source file; modes n and n + 1000
        /// act the same here, because the added thousand only decides in CheckIf whether old files
        /// are skipped.
        /// </summary>
        private void ThenDo(FileInfo Quelldatei, FileInfo Zieldatei, if_file job)
        {
            // ERROR is reset per file, so one failed file does not stop the next file's move or
            // delete. CheckIf sets it again afterwards if an earlier file failed, so Zuletzt stays
            // and the failed file is tried again.
            ERROR = false;
            if (job.Mode == 0 || job.Mode == 1000)   // copy
            {
                job.Status = (LANG_DE ? "Kopiere " + System.IO.Path.GetFileName(Quelldatei.FullName) : "copy file " + System.IO.Path.GetFileName(Quelldatei.FullName));
                // For an existing target, skip leaves it alone, rename copies to a numbered free
                // name, and any other value lets FileCopy overwrite it.
                if (job.Option_Exists == Option_Exists.skip && System.IO.File.Exists(Zieldatei.FullName))
                {
                    Log("skipping");
                    return;
                }
                if (job.Option_Exists == Option_Exists.rename) FileCopy(Quelldatei, new System.IO.FileInfo(GetFreeFilename(Zieldatei.FullName)), job);
                else FileCopy(Quelldatei, Zieldatei, job);
            }
            else if (job.Mode == 1 || job.Mode == 1001)  // Move
            {
                // Move is a copy followed by deleting the source.
                job.Status = (LANG_DE ? "Verschiebe " + System.IO.Path.GetFileName(Quelldatei.FullName) : "move file " + System.IO.Path.GetFileName(Quelldatei.FullName));
                if (job.Option_Exists == Option_Exists.skip && System.IO.File.Exists(Zieldatei.FullName))
                {
                    Log("skipping");
                    return;
                }
                else if (job.Option_Exists == Option_Exists.rename) FileCopy(Quelldatei, new System.IO.FileInfo(GetFreeFilename(Zieldatei.FullName)), job);
                else FileCopy(Quelldatei, Zieldatei, job);

                // The source is deleted only if FileCopy reported no error, so a failed copy keeps
                // the original.
                if (ERROR == false)
                {
                    File.Delete(Quelldatei.FullName);
                }
            }
            else if (job.Mode == 2 || job.Mode == 1002)  // Delete
            {
                // Zieldatei may be null here; the delete needs only the source.
                Log("delete: " + Quelldatei.FullName + "->" + Zieldatei, true);
                job.Status = (LANG_DE ? "Lösche " + System.IO.Path.GetFileName(Quelldatei.FullName) : "delete file " + System.IO.Path.GetFileName(Quelldatei.FullName));
                File.Delete(Quelldatei.FullName);
            }
            else if (job.Mode == 3 || job.Mode == 1003)  //execute
            {
                Log("execute: " + Quelldatei.FullName, true);
                // Opens the file with its associated program through the shell.
                Process.Start(Quelldatei.FullName);

            }
            else if (job.Mode == 4 || job.Mode == 1004)   //print
            {
                Log("print: " + Quelldatei.FullName, true);
                // Uses the print verb of the file's associated program, without a window.
                ProcessStartInfo info = new ProcessStartInfo();
                info.Verb = "print";
                info.FileName = Quelldatei.FullName;
                info.CreateNoWindow = true;
                info.WindowStyle = ProcessWindowStyle.Hidden;

                Process p = new Process();
                p.StartInfo = info;
                p.Start();
            }
            else if (job.Mode == 5 || job.Mode == 1005)  //Execute Programm
            {
                string parameter = job.Prg_Parameter;
                // [[FILENAME]] in the parameters is replaced with the file's full path as CheckIf
                // resolved it, including any "\\?\" prefix.
                parameter = parameter.Replace("[[FILENAME]]", Quelldatei.FullName);

                Process p = Process.Start(job.Prg_Name, parameter);
                if (job.Prg_Warten)
                {
                    p.WaitForExit();
                }

            }
            else if (job.Mode == 6  || job.Mode == 7 || job.Mode == 1006 || job.Mode == 1007) // compress
            {
                // Modes 6, 7, 1006 and 1007 compress each file into its own archive, named after
                // the target with ".zip" added, so "a.txt" becomes "a.txt.zip" in the destination
                // folder.
                try
                {
                    System.IO.Directory.CreateDirectory(Zieldatei.DirectoryName);
                }
                catch (Exception ex)
                {
                    if (LANG_DE)
                        Log("Fehler: Der Zielordner " + Zieldatei.DirectoryName + " konnte nicht erstellt werden." + ex.Message, true);
                    else
                        Log("Error: The destination folder " + Zieldatei.DirectoryName + " could not be created." + ex.Message, true);
                    return;
                }
                job.Status = (LANG_DE ? "Komprimiere " + System.IO.Path.GetFileName(Quelldatei.FullName) : "compress " + System.IO.Path.GetFileName(Quelldatei.FullName));
                String ZielDatei = Zieldatei.FullName + ".zip";

                if (job.Option_Exists == Option_Exists.skip && System.IO.File.Exists(ZielDatei))
                {
                    Log("skipping");
                    return;
                }
                // Renaming works on the archive name, giving for example "a.txt (1).zip".
                if (job.Option_Exists == Option_Exists.rename) ZielDatei = GetFreeFilename(ZielDatei);

                using (ZipFile zip = new ZipFile())
                {
                    zip.SaveProgress += Zip_SaveProgress;
                    zip.ZipError += Zip_ZipError;
                    zip.Encryption = EncryptionAlgorithm.None;
                    zip.Comment = "Zipped with Automizer";
                    zip.UseZip64WhenSaving = Zip64Option.AsNecessary;
                    zip.CompressionMethod = CompressionMethod.Deflate;
                    try
                    {
                        // An empty archive folder puts the file at the archive root.
                        zip.AddFile(Quelldatei.FullName, "");
                        zip.Save(ZielDatei);
                    }
                    catch (Exception ex) { ERROR = true; Log("Error Zipping : " + Quelldatei.FullName + " " + ex.Message); }
                }
                // The move variants delete the source only after a successful save.
                if ((job.Mode == 7 || job.Mode == 1007) && !ERROR)
                {
                    System.IO.File.Delete(Quelldatei.FullName);
                }
            } else if (job.Mode == 8)
            {
                // Mode 8 notifies about each changed file for 10 seconds; mode 9 below passes
                // TimeSpan.MaxValue.
                Log("File Message");

                new NotificationManager().Show(
                    "Automizer - " + job.Name,
                    "Eine Datei wurde geändert oder erstellt " + Quelldatei.Name,
                    NotificationType.Information, "", new TimeSpan(0, 0, 10), onClick: () => RestoreWindow());
            } else if (job.Mode == 9)
            {
                Log("File Message");

                new NotificationManager().Show(
                    "Automizer - " + job.Name,
                    "Eine Datei wurde geändert oder erstellt " + Quelldatei.Name,
                    NotificationType.Information, "", TimeSpan.MaxValue, onClick: () => RestoreWindow());          
            }

        }
        /// <summary>
        /// Marks the current job as failed on any zip error; the exception text, if present, goes
        /// to the log list.
        /// </summary>
        private void Zip_ZipError(object sender, ZipErrorEventArgs e)
        {
            ERROR = true;
            Log("Zip_ZipError" + e.Exception?.ToString());
        }

        /// <summary>
        /// Copies in 512 KB blocks so the job's progress can be updated; it creates the target
        /// folder first and sets ERROR on a failed folder creation, a missing source or any
        /// exception while copying.
        /// </summary>
        private void FileCopy(FileInfo source, FileInfo target, if_file job)
        {
            job.Status = (LANG_DE ? "Kopiere " + System.IO.Path.GetFileName(source.FullName) + " -> " + System.IO.Path.GetDirectoryName(target.FullName) : "Copy " + System.IO.Path.GetFileName(source.FullName) + " -> " + System.IO.Path.GetDirectoryName(target.FullName));
            try
            {
                System.IO.Directory.CreateDirectory(target.DirectoryName);
            }
            catch (Exception ex)
            {
                if (LANG_DE)
                    Log("Fehler: Der Zielordner " + target.DirectoryName + " konnte nicht erstellt werden." + ex.Message, true);
                else
                    Log("Error: The destination folder " + target.DirectoryName + " could not be created." + ex.Message, true);
                this.ERROR = true;
                return;
            }
            // Checked after the target folder is created, so a missing source can still leave that
            // folder behind.
            if (!source.Exists)
            {
                if (LANG_DE)
                    Log("Fehler: Die Datei " + source.FullName + " wurde nicht gefunden.", true);
                else
                    Log("Error: The file " + source.FullName + " was not found.", true);
                this.ERROR = true;
                return;
            }
            /* mit Fortschrittsanzeige kopieren */
            int blockSize = 0x80000; // 512KB
            try
            {
                // The using blocks close both streams also when a read or write fails, so no
                // handle stays open and the target is not left locked.
                using (FileStream outStream = new FileStream(target.FullName, FileMode.Create, FileAccess.Write))
                using (FileStream inStream = new FileStream(source.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long totalBytes = 0;
                    long fileSize = inStream.Length;

                    byte[] buffer = new byte[blockSize];
                    int bytesRead;
                    while ((bytesRead = inStream.Read(buffer, 0, blockSize)) > 0)
                    {
                        outStream.Write(buffer, 0, bytesRead);
                        totalBytes = totalBytes + bytesRead;
                        // For a 1,572,864-byte file the first 524,288-byte block gives 33 and the
                        // second 66; 0 and 100 are never stored, and an empty file never enters
                        // the loop, so there is no division by zero.
                        var tmp = Convert.ToInt32(((totalBytes * 100) / fileSize));
                        //here: Fortschritt speichern
                        if (tmp > 0 & tmp < 100)
                            job.Fortschritt = tmp;
                    }
                }
                // Time and attributes are set after both streams are closed; a read-only attribute
                // set any earlier would block the write.
                target.LastWriteTime = source.LastWriteTime;
                target.Attributes = source.Attributes;
            }
            catch (Exception ex)
            {
                if (LANG_DE)
                    Log("Fehler beim Kopieren: " + ex.Message, true);
                else
                    Log("Error while copying: " + ex.Message, true);
                this.ERROR = true;
            }
        } //FileCopy

        /// <summary>
        /// Serializes the whole collection to the jobs file, replacing its contents; errors show in
        /// the visible log box.
        /// </summary>
        private void SaveJob()
        {
            Log("saving jobs");
            try
            {
                using (var sw = new StreamWriter(Aufgabendatei))
                {
                    var xs = new XmlSerializer(typeof(ObservableCollection<if_file>));
                    xs.Serialize(sw, IfFileCollection);
                    sw.Close();
                }

            }
            catch (Exception ex) { Log("error saving jobs: " + ex.Message , true); }
        }
        /// <summary>
        /// Appends the jobs from the jobs file, resetting progress and status and numbering ID by
        /// position from 0; a missing or broken file leaves the collection as it was and logs the
        /// error.
        /// </summary>
        private void LoadIf()
        {
            try
            {
                var xs = new XmlSerializer(typeof(ObservableCollection<if_file>));
                using (var sr = new StreamReader(Aufgabendatei))
                {
                    foreach (var tmp in ((ObservableCollection<if_file>)xs.Deserialize(sr)))
                    {
                        tmp.Fortschritt = 0;
                        tmp.Status = "Pause";
                        tmp.ID = this.IfFileCollection.Count;
                        this.IfFileCollection.Add(tmp);
                    }
                    sr.Close();
                }
            }
            catch (Exception ex) { Log("error loading jobs: " + ex.Message); }
        }

        /// <summary>
        /// Encrypts the registration fields in place in Konfigurationsdaten before writing, so
        /// afterwards the in-memory values are encrypted; Btn_Settings_Click calls
        /// LadeKonfiguration right after to decrypt them again. Empty fields stay empty.
        /// </summary>
        private void SaveKonfig()
        {
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName))
            {
                Konfigurationsdaten.RegName = Encryption.EncryptString(Konfigurationsdaten.RegName, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR1))
            {
                Konfigurationsdaten.RegNR1 = Encryption.EncryptString(Konfigurationsdaten.RegNR1, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR2))
            {
                Konfigurationsdaten.RegNR2 = Encryption.EncryptString(Konfigurationsdaten.RegNR2, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR3))
            {
                Konfigurationsdaten.RegNR3 = Encryption.EncryptString(Konfigurationsdaten.RegNR3, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
            {
                Konfigurationsdaten.RegNR4 = Encryption.EncryptString(Konfigurationsdaten.RegNR4, "ENCRYPTION_KEY_PLACEHOLDER");
            }
            // CA and CB are always written, taken from the current ca and cb.
            Konfigurationsdaten.CA = Encryption.EncryptString(ca.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            Konfigurationsdaten.CB = Encryption.EncryptString(cb.ToString(), "ENCRYPTION_KEY_PLACEHOLDER");
            try
            {
                using (var sw = new StreamWriter(Konfigurationsdatei))
                {
                    var xs = new XmlSerializer(typeof(Config_Data));
                    xs.Serialize(sw, Konfigurationsdaten);
                    sw.Close();
                }
            }
            catch (Exception ex) { Log("Fehler Save Konfig: " + ex.Message); }
        }

        /// <summary>
        /// Reads and decrypts the configuration file into Konfigurationsdaten, then recomputes dov
        /// from the creation times of the configuration and jobs files.
        /// </summary>
        private void LadeKonfiguration()
        {
            try
            {
                var xs = new XmlSerializer(typeof(Config_Data));
                using (var sr = new StreamReader(Konfigurationsdatei))
                {
                    Config_Data tmp = (Config_Data)xs.Deserialize(sr);
                    // An empty field in the file keeps the value already in memory.
                    if (!string.IsNullOrEmpty(tmp.RegName))
                    {
                        Konfigurationsdaten.RegName = Encryption.DecryptString(tmp.RegName, "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    if (!string.IsNullOrEmpty(tmp.RegNR1))
                    {
                        Konfigurationsdaten.RegNR1 = Encryption.DecryptString(tmp.RegNR1, "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    if (!string.IsNullOrEmpty(tmp.RegNR2))
                    {
                        Konfigurationsdaten.RegNR2 = Encryption.DecryptString(tmp.RegNR2, "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    if (!string.IsNullOrEmpty(tmp.RegNR3))
                    {
                        Konfigurationsdaten.RegNR3 = Encryption.DecryptString(tmp.RegNR3, "ENCRYPTION_KEY_PLACEHOLDER");
                    }
                    if (!string.IsNullOrEmpty(tmp.RegNR4))
                    {
                        Konfigurationsdaten.RegNR4 = Encryption.DecryptString(tmp.RegNR4, "ENCRYPTION_KEY_PLACEHOLDER");
                    }

                    Konfigurationsdaten.CA = Encryption.DecryptString(tmp.CA, "ENCRYPTION_KEY_PLACEHOLDER");
                    Konfigurationsdaten.CB = Encryption.DecryptString(tmp.CB, "ENCRYPTION_KEY_PLACEHOLDER");
                    // A CA or CB that does not decrypt to a number throws, which sends the whole
                    // load into the catch block even after earlier fields were set.
                    ca = Convert.ToInt32(Konfigurationsdaten.CA);
                    cb = Convert.ToInt32(Konfigurationsdaten.CB);
                    Konfigurationsdaten.Autostart = tmp.Autostart;
                    Konfigurationsdaten.Info = tmp.Info;
                    sr.Close();
                }

            }
            catch (Exception ex)
            {
                // On any failure, the registration fields, Autostart and Info fall back to empty
                // or off; ca and cb keep their current values.
                Log("Fehler lade Konfiguration: " + ex.Message);
                Konfigurationsdaten.RegName = "";
                Konfigurationsdaten.RegNR1 = "";
                Konfigurationsdaten.RegNR2 = "";
                Konfigurationsdaten.RegNR3 = "";
                Konfigurationsdaten.RegNR4 = "";
                Konfigurationsdaten.Autostart = false;
                Konfigurationsdaten.Info = false;
            }
            // dov counts the days since the configuration file was created; a file created 20 days
            // ago gives 20.
            if (File.Exists(Konfigurationsdatei))
            {
                DateTime pruefe_jetzt = new DateTime();
                pruefe_jetzt = DateTime.Now;
                TimeSpan NutzungsDauer = new TimeSpan(pruefe_jetzt.Ticks - File.GetCreationTime(Konfigurationsdatei).Ticks);
                this.dov = NutzungsDauer.TotalDays;

            }
            // The jobs file raises dov if it is older: configuration 3 days and jobs 16 days give
            // 16, which is above the 14-day limit.
            if (File.Exists(Aufgabendatei))
            {
                DateTime pruefe_jetzt = new DateTime();
                pruefe_jetzt = DateTime.Now;
                TimeSpan NutzungsDauer = new TimeSpan(pruefe_jetzt.Ticks - File.GetCreationTime(Aufgabendatei).Ticks);
                if (this.dov < NutzungsDauer.TotalDays) this.dov = NutzungsDauer.TotalDays;
            }
        }

    /// <summary>
    /// Closing handler: saves the jobs, detaches the message hook and releases the hotkey
    /// registration before the window goes away.
    /// </summary>
    private void MetroWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            SaveJob();

            _source.RemoveHook(HwndHook);
            _source = null;
            this.UnregisterHotKey();

            base.OnClosed(e);
        }

        /// <summary>
        /// Shows the trigger dialog and then the action dialog for a new job; only if both are
        /// confirmed is the job built, added, saved and every hotkey registered again.
        /// </summary>
        private void Btn_New_Click(object sender, RoutedEventArgs e)
        {
            // Holds back all triggers while the dialogs are open.
            this.PAUSE_DIALOG = true;

            if_file Aufgabe = new if_file();
            // The lists are created here because BuildAufgabe clears and refills them.
            Aufgabe.Liste_Exclude = new List<string>();
            Aufgabe.Liste_Include = new List<string>();
            var konfiguationsdialog1 = new job_konfig(Aufgabe);
            if (konfiguationsdialog1.ShowDialog() == true)
            {
                Aufgabe.Name = konfiguationsdialog1.tb_Name.Text;
                // IfMode is stored before job_konfig_then is created with the job.
                Aufgabe.IfMode = konfiguationsdialog1.sb_Auswahl.SelectedIndex;

                var konfiguationsdialog2 = new job_konfig_then(Aufgabe);

                // Folder and filter entries from the first dialog are carried into the second,
                // where BuildAufgabe reads them.
                konfiguationsdialog2.tb_OrdnerOriginal.Text = konfiguationsdialog1.tb_OrdnerOriginal.Text;
                konfiguationsdialog2.ts_Unterordner.IsOn = konfiguationsdialog1.ts_Unterordner.IsOn;
                foreach (String zeile in konfiguationsdialog1.lb_Include.Items)
                {
                    konfiguationsdialog2.lb_Include.Items.Add(zeile);
                }
                foreach (String zeile in konfiguationsdialog1.lb_Exclude.Items)
                {
                    konfiguationsdialog2.lb_Exclude.Items.Add(zeile);
                }
                if (konfiguationsdialog2.ShowDialog() == true)
                {

                    // Aufgabe füllen
                    Aufgabe = BuildAufgabe(Aufgabe, konfiguationsdialog1, konfiguationsdialog2);

                    Console.WriteLine(Aufgabe.IfMode);
                    Console.WriteLine(Aufgabe.Mode);
                    Console.WriteLine(Aufgabe.Ordner_Original);
                    Console.WriteLine(Aufgabe.Ordner_Ziel);
                    Console.WriteLine("Hotkey: " + Aufgabe.Hotkey.ToString());
                    Console.WriteLine("Timer: " + Aufgabe.Timer.ToString());
                    Console.WriteLine("TimerMode: " + Aufgabe.TimerMode.ToString());
                    // Adding to the observable collection updates the bound job list at once.
                    this.IfFileCollection.Add(Aufgabe);

                    // The jobs file is saved right after each change, not only on closing.
                    SaveJob();
                    //Hotkey verarbeiten
                    this.UnregisterHotKey();

                    // After releasing the registration, every hotkey job is registered again, so
                    // the new job's combination is included.
                    foreach (if_file iffile in this.IfFileCollection)
                    {
                        if (iffile.IfMode == IfMode.hotkey)
                        {
                            uint mod = 0;
                            if (iffile.Option_Alt == true) mod = mod + MOD_ALT;
                            if (iffile.Option_STRG == true) mod = mod + MOD_CONTROL;
                            if (iffile.Option_Shift == true) mod = mod + MOD_SHIFT;
                            if (iffile.Option_Windows == true) mod = mod + MOD_WIN;
                            Console.WriteLine("Register HotKey " + iffile.Hotkey.ToString() + " " + mod.ToString() );
                            if (!RegisterHotKey(this._windowHandle, HOTKEY_ID, mod, (uint)iffile.Hotkey))
                            {
                                Console.WriteLine("Error HotKey");
                            }
                        }
                    }
                }
            }
            this.PAUSE_DIALOG = false;
        } //Btn_New_Click

        /// <summary>
        /// Copies the values of both dialogs into Aufgabe and encodes the chosen action as Mode,
        /// then builds the Info texts and icon that describe the trigger; returns the same object.
        /// </summary>
        private if_file BuildAufgabe(if_file Aufgabe, job_konfig Konfiguationsdialog1, job_konfig_then Konfiguationsdialog2)
        {
            Aufgabe.Name = Konfiguationsdialog1.tb_Name.Text;
            Aufgabe.IfMode = Konfiguationsdialog1.sb_Auswahl.SelectedIndex;

            Aufgabe.Ordner_Original = Konfiguationsdialog2.tb_OrdnerOriginal.Text;
            Aufgabe.Liste_Include.Clear();
            Aufgabe.Liste_Exclude.Clear();
            foreach (String zeile in Konfiguationsdialog2.lb_Include.Items)
            {
                Aufgabe.Liste_Include.Add(zeile);
            }
            foreach (String zeile in Konfiguationsdialog2.lb_Exclude.Items)
            {
                Aufgabe.Liste_Exclude.Add(zeile);
            }
            Aufgabe.Option_Unterordner = Konfiguationsdialog2.ts_Unterordner.IsOn;

            // An empty timer field gives 0.
            Aufgabe.Timer = (int)Konfiguationsdialog1.ud_Timer.Value.GetValueOrDefault();
            Aufgabe.TimerMode = Konfiguationsdialog1.sb_TimerArt.SelectedIndex;

            // Turns list indexes into virtual key codes: letter index 1 gives 65 (A), function-key
            // index 1 gives 112 (F1), digit index 1 gives 48 (0), numpad index 1 gives 96 (numpad
            // 0). Index 0 means nothing chosen, and the first list with a choice wins.
            if (Konfiguationsdialog1.sb_Key.SelectedIndex > 0)
            {
                Aufgabe.Hotkey = Konfiguationsdialog1.sb_Key.SelectedIndex + 64;
            }
            else if (Konfiguationsdialog1.sb_Funktionstaste.SelectedIndex > 0)
            {
                Aufgabe.Hotkey = Konfiguationsdialog1.sb_Funktionstaste.SelectedIndex + 111;
            }
            else if (Konfiguationsdialog1.sb_Number.SelectedIndex > 0)
            {
                Aufgabe.Hotkey = Konfiguationsdialog1.sb_Number.SelectedIndex + 47;
            }
            else if (Konfiguationsdialog1.sb_NumberNumpad.SelectedIndex > 0)
            {
                Aufgabe.Hotkey = Konfiguationsdialog1.sb_NumberNumpad.SelectedIndex + 95;
            }
            else
            {
                Aufgabe.Hotkey = 0;
            }
            Aufgabe.Option_STRG = Konfiguationsdialog1.ts_Strg.IsOn;
            Aufgabe.Option_Alt = Konfiguationsdialog1.ts_Alt.IsOn;
            Aufgabe.Option_Shift = Konfiguationsdialog1.ts_Shift.IsOn;
            Aufgabe.Option_Windows = Konfiguationsdialog1.ts_Win.IsOn;

            // USB_SerialNumber is taken as text, so "alle" or "all" also works there.
            Aufgabe.USB_SerialNumber = Konfiguationsdialog1.lb_USB.Text;

            Aufgabe.Ordner_Ziel = Konfiguationsdialog2.tb_OrdnerZiel.Text;
            Aufgabe.Option_Exists = Konfiguationsdialog2.sb_Exists.SelectedIndex;

            if (Aufgabe.IfMode != IfMode.changedfile)
                Aufgabe.Option_Unterordner = Konfiguationsdialog2.ts_Unterordner.IsOn;

            // auswahl is the Name of the selected action item; actions 0 to 7 are recognised by
            // index, all others by this name.
            var auswahl = (Konfiguationsdialog2.sb_AuswahlAktion.SelectedItem as ListBoxItem).Name;
            // Indexes 0 to 7 are the per-file actions and become Mode directly; with the
            // changed-only switch off, 1000 is added, so copy gives 0 or 1000.
            if (Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex >= 0 && Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex < 8)
            {
                Aufgabe.Mode = Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex;
                if (Aufgabe.Mode == 0) { Aufgabe.Info_Then = "Dateien kopieren"; }
                else if (Aufgabe.Mode == 1) { Aufgabe.Info_Then = "Dateien verschieben"; }
                else if (Aufgabe.Mode == 2) { Aufgabe.Info_Then = "Dateien löschen"; }
                else if (Aufgabe.Mode == 3) { Aufgabe.Info_Then = "Verknüpftes Programm ausführen"; }
                else if (Aufgabe.Mode == 4) { Aufgabe.Info_Then = "Mit verknüpfem Programm drucken"; }
                else if (Aufgabe.Mode == 5) { Aufgabe.Info_Then = "Ausführen"; }
                else if (Aufgabe.Mode == 6) { Aufgabe.Info_Then = "Dateien kopieren in ZIP Archiv"; }
                else if (Aufgabe.Mode == 7) { Aufgabe.Info_Then = "Dateien verschieben in ZIP Archiv"; }
                // Index 5 reads the program controls ending in 1; the standalone program action
                // 4006 reads the other set.
                if (Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex == 5)
                {
                    Aufgabe.Prg_Name = Konfiguationsdialog2.prg_Name1.Text;
                    Aufgabe.Prg_Parameter = Konfiguationsdialog2.prg_Paramter1.Text;
                    Aufgabe.Prg_Warten = Konfiguationsdialog2.ts_warten1.IsOn;
                }
                if (!Konfiguationsdialog2.ts_Gaenderte.IsOn) Aufgabe.Mode += 1000;
                // With zip mode on, copy and move to zip become archive modes: move with
                // changed-only off gives 2001 + 1000 = 3001.
                if ((Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex == 6 ||
                    Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex == 7) && Konfiguationsdialog2.ts_ZipMode.IsOn)
                {
                    if (Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex == 6) { Aufgabe.Mode = 2000; }
                    else if (Konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex == 7) { Aufgabe.Mode = 2001; }
                    if (!Konfiguationsdialog2.ts_Gaenderte.IsOn) Aufgabe.Mode += 1000;
                }
            }
            else if (auswahl == "explorer")
            {
                Aufgabe.Mode = 4000;
                Aufgabe.Info_Then = "Explorer öffnen in Ordner: " + Aufgabe.Ordner_Original;
            }
            else if (auswahl == "beep")
            {
                Aufgabe.Mode = 4001;
                Aufgabe.Info_Then = "Beep ";
            }
            else if (auswahl == "message")
            {
                // Message kind: 0 gives 4002, a single notice; 1 gives 8, one notice per file;
                // anything else gives 2002, one list notice. Endless display adds 1, so a per-file
                // endless notice is 9.
                if (Konfiguationsdialog2.sb_Meldung.SelectedIndex == 0) { Aufgabe.Mode = 4002; }
                else if (Konfiguationsdialog2.sb_Meldung.SelectedIndex == 1) { Aufgabe.Mode = 8; }
                else { Aufgabe.Mode = 2002; }
                if (Konfiguationsdialog2.ts_Unendlichanzeigen.IsOn) Aufgabe.Mode = Aufgabe.Mode + 1;

                Aufgabe.Info_Then = "Meldungsfenster";
            } else if (auswahl == "clipboard")
            {
                Aufgabe.Mode = 4004;
                Aufgabe.ClipboardText = Konfiguationsdialog2.tb_ClipboardText.Text;
                Aufgabe.Info_Then = "Text in Zwischenablage";
            } else if (auswahl == "start_url")
            {
                Aufgabe.Mode = 4005;
                Aufgabe.URL = Konfiguationsdialog2.tb_URL.Text;
                Aufgabe.Info_Then = "Internetseite öffnen: " + Aufgabe.URL;
            } else if (auswahl == "start_prg")
            {
                Aufgabe.Mode = 4006;
                Aufgabe.Prg_Name = Konfiguationsdialog2.prg_Name.Text;
                Aufgabe.Prg_Parameter = Konfiguationsdialog2.prg_Paramter.Text;
                Aufgabe.Prg_Warten = Konfiguationsdialog2.ts_warten.IsOn;
                Aufgabe.Info_Then = "Programm starten: " + System.IO.Path.GetFileNameWithoutExtension(Aufgabe.Prg_Name);
            } else if (auswahl == "logoff")
            {
                Aufgabe.Mode = 4007;
                Aufgabe.Info_Then = "Windows Benutzer abmelden";
            } else if (auswahl == "restart")
            {
                Aufgabe.Mode = 4008;
                Aufgabe.Info_Then = "Windows neu starten";
            }
            else if (auswahl == "exit")
            {
                Aufgabe.Mode = 4009;
                Aufgabe.Info_Then = "Windows beenden";
            }
            else if (auswahl == "sleep")
            {
                Aufgabe.Mode = 4010;
                Aufgabe.Info_Then = "Windows Ruhemodus aktivieren";
            }

            // Info_If and Info_Icon describe the trigger for the job list.
            if (Aufgabe.IfMode == IfMode.changedfile)
            {
                Aufgabe.Info_If = "Änderung in Ordner " + Aufgabe.Ordner_Original;
                Aufgabe.Info_Icon = "FolderSolid";
            }
            else if (Aufgabe.IfMode == IfMode.hotkey)
            {
                Aufgabe.Info_If = "Hotkey [";
                if (Konfiguationsdialog1.sb_Key.SelectedIndex > 0) { Aufgabe.Info_If += Konfiguationsdialog1.sb_Key.SelectedValue; }
                else if (Konfiguationsdialog1.sb_Funktionstaste.SelectedIndex > 0) { Aufgabe.Info_If += Konfiguationsdialog1.sb_Funktionstaste.SelectedValue; }
                else if (Konfiguationsdialog1.sb_Number.SelectedIndex > 0) { Aufgabe.Info_If += Konfiguationsdialog1.sb_Number.SelectedValue; }
                else if (Konfiguationsdialog1.sb_NumberNumpad.SelectedIndex > 0) { Aufgabe.Info_If += Konfiguationsdialog1.sb_NumberNumpad.SelectedValue; }
                // SelectedValue here is a ListBoxItem whose ToString begins with its type name;
                // removing that prefix leaves the item text, giving for example "Hotkey [F5]".
                Aufgabe.Info_If = Aufgabe.Info_If.Replace("System.Windows.Controls.ListBoxItem: ", "");
                Aufgabe.Info_If += "]";
                if (Aufgabe.Option_STRG == true) { Aufgabe.Info_If += " + [STRG]"; }
                if (Aufgabe.Option_Alt == true) { Aufgabe.Info_If += " + [ALT]"; }
                if (Aufgabe.Option_Shift == true) { Aufgabe.Info_If += " + [Groß]"; }
                if (Aufgabe.Option_Windows == true) { Aufgabe.Info_If += " + [WINDOWS]"; }
                Aufgabe.Info_Icon = "KeyboardSolid";

            }
            else if (Aufgabe.IfMode == IfMode.timer)
            {
                // For example Timer 15 in minutes gives "Alle 15 Minuten".
                Aufgabe.Info_If = "Alle " + Aufgabe.Timer.ToString();
                if (Aufgabe.TimerMode == TimerMode.minutes) { Aufgabe.Info_If += " Minuten"; }
                else if (Aufgabe.TimerMode == TimerMode.hours) { Aufgabe.Info_If += " Stunden"; }
                else if (Aufgabe.TimerMode == TimerMode.days) { Aufgabe.Info_If += " Tage"; }
                else if (Aufgabe.TimerMode == TimerMode.months) { Aufgabe.Info_If += " Monate"; }
                Aufgabe.Info_Icon = "HourglassEndSolid";
            }
            else if (Aufgabe.IfMode == IfMode.usb)
            {
                Aufgabe.Info_If = "USB Device";
                Aufgabe.Info_Icon = "HddSolid";
            }

            // Removes one trailing backslash, so "D:\Ziel\" becomes "D:\Ziel" and paths built as
            // folder + "\" + name contain a single separator.
            if (Aufgabe.Ordner_Original.EndsWith("\\")) Aufgabe.Ordner_Original = Aufgabe.Ordner_Original.Substring(0, Aufgabe.Ordner_Original.Length - 1);
            if (Aufgabe.Ordner_Ziel.EndsWith("\\")) Aufgabe.Ordner_Ziel = Aufgabe.Ordner_Ziel.Substring(0, Aufgabe.Ordner_Ziel.Length - 1);

            return Aufgabe;
        }
        /// <summary>
        /// Edits the job passed as CommandParameter of the clicked button or menu item: both
        /// dialogs are filled from it, and BuildAufgabe rebuilds it in place; refused while a job
        /// runs.
        /// </summary>
        private void Aendern_Click(object sender, RoutedEventArgs e)
        {
            if (AKTIV == true) return;
            this.PAUSE_DIALOG = true;

            if_file Aufgabe = null;
            // The job arrives as the CommandParameter of either a Button or a context MenuItem.
            if (sender is Button) Aufgabe = (sender as Button).CommandParameter as if_file;
            else Aufgabe = (sender as System.Windows.Controls.MenuItem).CommandParameter as if_file;
            var konfiguationsdialog1 = new job_konfig(Aufgabe);
            konfiguationsdialog1.tb_Name.Text = Aufgabe.Name;
            konfiguationsdialog1.sb_Auswahl.SelectedIndex = Aufgabe.IfMode;
            konfiguationsdialog1.tb_OrdnerOriginal.Text = Aufgabe.Ordner_Original;
            konfiguationsdialog1.ts_Unterordner.IsOn = Aufgabe.Option_Unterordner;
            foreach (String zeile in Aufgabe.Liste_Include)
            {
                konfiguationsdialog1.lb_Include.Items.Add(zeile);
            }
            foreach (String zeile in Aufgabe.Liste_Exclude)
            {
                konfiguationsdialog1.lb_Exclude.Items.Add(zeile);
            }
            konfiguationsdialog1.ud_Timer.Value = Aufgabe.Timer;
            konfiguationsdialog1.sb_TimerArt.SelectedIndex = Aufgabe.TimerMode;

            konfiguationsdialog1.lb_USB.Text = Aufgabe.USB_SerialNumber;
            
            //Hotkey verarbeiten
            if (Aufgabe.Hotkey > 64 && Aufgabe.Hotkey <= 90)
            {
                konfiguationsdialog1.sb_Key.SelectedIndex = Aufgabe.Hotkey - 64;
            }
            else if (Aufgabe.Hotkey > 111 && Aufgabe.Hotkey <= 123)
            {
                konfiguationsdialog1.sb_Funktionstaste.SelectedIndex = Aufgabe.Hotkey - 111;
            }
            else if (Aufgabe.Hotkey > 47 && Aufgabe.Hotkey <= 57)
            {
                konfiguationsdialog1.sb_Number.SelectedIndex = Aufgabe.Hotkey - 47;
            }
            else if (Aufgabe.Hotkey > 95 && Aufgabe.Hotkey <= 105)
            {
                konfiguationsdialog1.sb_NumberNumpad.SelectedIndex = Aufgabe.Hotkey - 95;
            }
            konfiguationsdialog1.ts_Strg.IsOn = Aufgabe.Option_STRG;
            konfiguationsdialog1.ts_Alt.IsOn = Aufgabe.Option_Alt;
            konfiguationsdialog1.ts_Shift.IsOn = Aufgabe.Option_Shift;
            konfiguationsdialog1.ts_Win.IsOn = Aufgabe.Option_Windows;

            if (konfiguationsdialog1.ShowDialog() == true)
            {
                // The old trigger is kept because IfMode is changed before the second dialog is
                // created; if that dialog is cancelled it is restored below, leaving the job
                // unchanged.
                var altMode = Aufgabe.IfMode;
                Aufgabe.IfMode = konfiguationsdialog1.sb_Auswahl.SelectedIndex;

                var konfiguationsdialog2 = new job_konfig_then(Aufgabe);

                // This maps Mode back to the action list index and is the inverse of BuildAufgabe.
                // All notice modes (8, 9, 2002, 2003, 4002, 4003) map to index 10, and sb_Meldung
                // and ts_Unendlichanzeigen restore which one it was.
                if (Aufgabe.Mode == 8 || Aufgabe.Mode == 9) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 10; }
                else if (Aufgabe.Mode < 1000) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = Aufgabe.Mode; }
                else if (Aufgabe.Mode < 2000) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = Aufgabe.Mode - 1000; }
                else if (Aufgabe.Mode == 2000 || Aufgabe.Mode == 3000) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 6; }
                else if (Aufgabe.Mode == 2001 || Aufgabe.Mode == 3001) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 7; }
                else if (Aufgabe.Mode == 2002 || Aufgabe.Mode == 3002 || Aufgabe.Mode == 2003 || Aufgabe.Mode == 3003) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 10; }
                else if (Aufgabe.Mode == 4000) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 8; }
                else if (Aufgabe.Mode == 4001) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 9; }
                else if (Aufgabe.Mode == 4002) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 10; }
                else if (Aufgabe.Mode == 4003) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 10; }
                else if (Aufgabe.Mode == 4004) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 11; }
                else if (Aufgabe.Mode == 4005) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 12; }
                else if (Aufgabe.Mode == 4006) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 13; }
                else if (Aufgabe.Mode == 4007) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 14; }
                else if (Aufgabe.Mode == 4008) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 15; }
                else if (Aufgabe.Mode == 4009) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 16; }
                else if (Aufgabe.Mode == 4010) { konfiguationsdialog2.sb_AuswahlAktion.SelectedIndex = 17; }

                // Modes 1000 to 1999 and 3000 to 3999 mean all files, so the changed-only switch
                // is turned off; other modes keep the dialog's default.
                if (Aufgabe.Mode >= 1000 && Aufgabe.Mode < 2000) konfiguationsdialog2.ts_Gaenderte.IsOn = false;
                if (Aufgabe.Mode >= 3000 && Aufgabe.Mode < 4000) konfiguationsdialog2.ts_Gaenderte.IsOn = false;

                konfiguationsdialog2.tb_OrdnerOriginal.Text = konfiguationsdialog1.tb_OrdnerOriginal.Text;
                konfiguationsdialog2.ts_Unterordner.IsOn = konfiguationsdialog1.ts_Unterordner.IsOn;
                foreach (String zeile in konfiguationsdialog1.lb_Include.Items)
                {
                    konfiguationsdialog2.lb_Include.Items.Add(zeile);
                }
                foreach (String zeile in konfiguationsdialog1.lb_Exclude.Items)
                {
                    konfiguationsdialog2.lb_Exclude.Items.Add(zeile);
                }

                konfiguationsdialog2.tb_OrdnerZiel.Text = Aufgabe.Ordner_Ziel;
                // Zip mode is on exactly for the four archive modes 2000, 2001, 3000 and 3001.
                konfiguationsdialog2.ts_ZipMode.IsOn = ((Aufgabe.Mode == 2000) || (Aufgabe.Mode == 2001) || (Aufgabe.Mode == 3000) || (Aufgabe.Mode == 3001));
                konfiguationsdialog2.sb_Exists.SelectedIndex = Aufgabe.Option_Exists;

                //Action no Click
                if (Aufgabe.Mode == 4002 || Aufgabe.Mode == 4003) { konfiguationsdialog2.sb_Meldung.SelectedIndex = 0; }
                else if (Aufgabe.Mode == 8 || Aufgabe.Mode == 9 ) { konfiguationsdialog2.sb_Meldung.SelectedIndex = 1; }
                else { konfiguationsdialog2.sb_Meldung.SelectedIndex = 2; }

                // The odd notice modes 9, 2003 and 4003 are the endless variants.
                konfiguationsdialog2.ts_Unendlichanzeigen.IsOn = (Aufgabe.Mode == 9) || (Aufgabe.Mode == 2003) || (Aufgabe.Mode == 4003);
                konfiguationsdialog2.tb_ClipboardText.Text = Aufgabe.ClipboardText;
                konfiguationsdialog2.tb_URL.Text = Aufgabe.URL;
                // Both program control sets are filled, since Mode decides in BuildAufgabe which
                // set is read back.
                konfiguationsdialog2.prg_Name1.Text = Aufgabe.Prg_Name;
                konfiguationsdialog2.prg_Name.Text = Aufgabe.Prg_Name;
                konfiguationsdialog2.prg_Paramter1.Text = Aufgabe.Prg_Parameter;
                konfiguationsdialog2.prg_Paramter.Text = Aufgabe.Prg_Parameter;
                konfiguationsdialog2.ts_warten1.IsOn = Aufgabe.Prg_Warten;
                konfiguationsdialog2.ts_warten.IsOn = Aufgabe.Prg_Warten;

                if (konfiguationsdialog2.ShowDialog() == true)
                {

                    // Aufgabe füllen
                    Aufgabe = BuildAufgabe(Aufgabe, konfiguationsdialog1, konfiguationsdialog2);

                    SaveJob();
                    //Hotkey verarbeiten
                    this.UnregisterHotKey();

                    foreach (if_file iffile in this.IfFileCollection)
                    {
                        if (iffile.IfMode == IfMode.hotkey)
                        {
                            uint mod = 0;
                            if (iffile.Option_Alt == true) mod = mod + MOD_ALT;
                            if (iffile.Option_STRG == true) mod = mod + MOD_CONTROL;
                            if (iffile.Option_Shift == true) mod = mod + MOD_SHIFT;
                            if (iffile.Option_Windows == true) mod = mod + MOD_WIN;
                            Console.WriteLine("Register HotKey " + iffile.Hotkey.ToString() + " " + mod.ToString());
                            if (!RegisterHotKey(this._windowHandle, HOTKEY_ID, mod, (uint)iffile.Hotkey))
                            {
                                Console.WriteLine("Error HotKey");
                                Log("Eine Tastenkombination konnte nicht registriert werden. Bitte prüfen Sie ob eine Kombination doppelt vergeben wurde.", true);
                            }
                        }
                    }
                }
                else
                {
                    // Cancelling the action dialog restores the trigger so nothing of the job
                    // changes.
                    Aufgabe.IfMode = altMode;
                }
            }
            this.PAUSE_DIALOG = false;
        } // Aendern_Click

        /// <summary>
        /// Shows the log list in the info dialog; the text is copied under the lock because workers
        /// may be adding lines.
        /// </summary>
        private void Btn_info_Click(object sender, RoutedEventArgs e)
        {

            this.PAUSE_DIALOG = true;
            var info = new Info();
            lock (logdatei) info.logbox.Text = string.Join(Environment.NewLine, logdatei);
            info.ShowDialog();
            this.PAUSE_DIALOG = false;
        } //Btn_info_Click

        /// <summary>
        /// Shows the settings, checks new registration entries with the same calculation as the
        /// constructor, updates the autostart entry and saves the configuration.
        /// </summary>
        private async void Btn_Settings_Click(object sender, RoutedEventArgs e)
        {
            PAUSE_DIALOG = true;
            Konfiguration konfiguation1 = new Konfiguration();
            // Registration fields are locked once a name is stored or the program is not in
            // shareware state.
            if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) || !SHARE)
            {
                konfiguation1.tb_RegName.IsEnabled = false;
                konfiguation1.tb_RegNr1.IsEnabled = false;
                konfiguation1.tb_RegNr2.IsEnabled = false;
                konfiguation1.tb_RegNr3.IsEnabled = false;
                konfiguation1.tb_RegNr4.IsEnabled = false;
            }
            konfiguation1.Option_Info.IsOn = Konfigurationsdaten.Info;
            konfiguation1.Option_Autostart.IsOn = Konfigurationsdaten.Autostart;
            if (konfiguation1.ShowDialog() == true)
            {
                Konfigurationsdaten.RegName = konfiguation1.tb_RegName.Text.Trim();
                Konfigurationsdaten.RegNR1 = konfiguation1.tb_RegNr1.Text.Trim();
                Konfigurationsdaten.RegNR2 = konfiguation1.tb_RegNr2.Text.Trim();
                Konfigurationsdaten.RegNR3 = konfiguation1.tb_RegNr3.Text.Trim();
                Konfigurationsdaten.RegNR4 = konfiguation1.tb_RegNr4.Text.Trim();
                Konfigurationsdaten.Autostart = konfiguation1.Option_Autostart.IsOn;
                Konfigurationsdaten.Info = konfiguation1.Option_Info.IsOn;
                // Share Software -> wenn Registerfelder ausgefüllt wurden wird geprüft ob die Registrierdaten korrekt sind
                if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR1) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR2) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR3) && !string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
                { // all registry fields has been entered
                    int c1 = 0;
                    int c2 = 0;
                    int ID = 0;
                    try
                    {
                        c1 = Convert.ToInt32(Konfigurationsdaten.RegNR3) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR4) * 2;
                        c2 = Convert.ToInt32(Konfigurationsdaten.RegNR4) * 3 + Convert.ToInt32(Konfigurationsdaten.RegNR3) * 2;
                        ID = Convert.ToInt32(Konfigurationsdaten.RegNR4);
                    }
                    catch
                    {
                        // A failed conversion resets all three values to 0, so the comparison
                        // fails on the mismatching key part.
                        c1 = 0;
                        c2 = 0;
                        ID = 0;
                    }
                    for (int i = 0; i < Konfigurationsdaten.RegName.Length; i++)
                    {
                        int o = (int)Konfigurationsdaten.RegName[i];
                        c1 = c1 + 4 + o * 10 / 3 + ID * 2;
                        c2 = c2 + 5 + o * 5 / 2 + ID * 3;
                    }
                    while (c1 > 9999) { c1 = c1 - 10000; }
                    while (c2 > 9999) { c2 = c2 - 10000; }
                    while (c1 < 1000) { c1 = c1 + 1000; }
                    while (c2 < 1000) { c2 = c2 + 1000; }
                    string solution = c1.ToString() + "-" + c2.ToString() + "-" + PrgID.ToString() + "-" + ID.ToString();
                    string eingabe = Konfigurationsdaten.RegNR1 + "-" + Konfigurationsdaten.RegNR2 + "-" + Konfigurationsdaten.RegNR3 + "-" + Konfigurationsdaten.RegNR4;
                    if (solution == eingabe)
                    {
                        // The thank-you message appears only when the fields were editable, that
                        // is for a new registration.
                        if (konfiguation1.tb_RegName.IsEnabled)
                        {
                            var settings = new MetroDialogSettings()
                            {
                                AnimateShow = true,
                                AnimateHide = true,
                                AffirmativeButtonText = "OK"
                            };
                            if (LANG_DE)
                                await this.ShowMessageAsync("Danke für Ihre Registrierung!", "Das Programm wurde für sie unter dem Namen " + Konfigurationsdaten.RegName + " registriert.", MessageDialogStyle.Affirmative, settings);
                            else
                                await this.ShowMessageAsync("Thank you for your registration!", "The program is registered under the name " + Konfigurationsdaten.RegName + ".", MessageDialogStyle.Affirmative, settings);
                        }
                        SHARE = false;
                    }
                    else
                    {
                        Konfigurationsdaten.RegName = "";
                        Konfigurationsdaten.RegNR1 = "";
                        Konfigurationsdaten.RegNR2 = "";
                        Konfigurationsdaten.RegNR3 = "";
                        Konfigurationsdaten.RegNR4 = "";
                        SHARE = true;
                        var settings = new MetroDialogSettings()
                        {
                            AnimateShow = true,
                            AnimateHide = true,
                            AffirmativeButtonText = "OK"
                        };
                        if (LANG_DE)
                            await this.ShowMessageAsync("Fehler!", "Die angegebenen Registrierungsdaten sind nicht korrekt.", MessageDialogStyle.Affirmative, settings);
                        else
                            await this.ShowMessageAsync("Error!", "The specified registration datas are incorrect.", MessageDialogStyle.Affirmative, settings);
                    }
                }
                else if (!string.IsNullOrEmpty(Konfigurationsdaten.RegName) || !string.IsNullOrEmpty(Konfigurationsdaten.RegNR1) || !string.IsNullOrEmpty(Konfigurationsdaten.RegNR2) || !string.IsNullOrEmpty(Konfigurationsdaten.RegNR3) || !string.IsNullOrEmpty(Konfigurationsdaten.RegNR4))
                {
                    Konfigurationsdaten.RegName = "";
                    Konfigurationsdaten.RegNR1 = "";
                    Konfigurationsdaten.RegNR2 = "";
                    Konfigurationsdaten.RegNR3 = "";
                    Konfigurationsdaten.RegNR4 = "";
                    SHARE = true;
                    var settings = new MetroDialogSettings()
                    {
                        AnimateShow = true,
                        AnimateHide = true,
                        AffirmativeButtonText = "OK"
                    };
                    if (LANG_DE)
                    { await this.ShowMessageAsync("Fehler!", "Die angegebenen Registrierungsdaten sind nicht vollständig.", MessageDialogStyle.Affirmative, settings); }
                    else
                    { await this.ShowMessageAsync("Error!", "The specified registration datas are incomplete.", MessageDialogStyle.Affirmative, settings); }
                }
                // Same Run-key handling as in the constructor, now following the new setting.
                if (Konfigurationsdaten.Autostart)
                {
                    try
                    {
                        using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                        {
                            Assembly curAssembly = Assembly.GetExecutingAssembly();
                            rkApp.SetValue(curAssembly.GetName().Name, curAssembly.Location + " autostart");
                        }
                    }
                    catch { }
                }
                else
                {
                    try
                    {

                        using (RegistryKey rkApp = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                        {
                            Assembly curAssembly = Assembly.GetExecutingAssembly();
                            rkApp.DeleteValue(curAssembly.GetName().Name);
                        }
                    }
                    catch { }
                }

                // SaveKonfig encrypts the fields in memory, so LadeKonfiguration reads the file
                // back to restore plain values and to recompute dov.
                SaveKonfig();
                LadeKonfiguration();
            }
            PAUSE_DIALOG = false;
        } //Btn_Settings_Click

        /// <summary>
        /// Applies the tray behaviour only when the Info setting is on: minimized shows the tray
        /// icon without a taskbar button, the other states show the taskbar button.
        /// </summary>
        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!Konfigurationsdaten.Info) return;

            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
                case System.Windows.WindowState.Minimized:
                    {
                        // Remove Window from Taskbar, add NotifyIcon to Tray
                        nIcon.Visible = true;
                        this.ShowInTaskbar = false;
                        break;
                    }
                case System.Windows.WindowState.Maximized:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
            }

        }

        /// <summary>
        /// Repeats the tray handling for every later state change, again only with the Info setting
        /// on.
        /// </summary>
        private void MetroWindow_StateChanged(object sender, EventArgs e)
        {
            if (!Konfigurationsdaten.Info) return;
            switch (this.WindowState)
            {
                case System.Windows.WindowState.Normal:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
                case System.Windows.WindowState.Minimized:
                    {
                        // Remove Window from Taskbar, add NotifyIcon to Tray
                        nIcon.Visible = true;
                        this.ShowInTaskbar = false;
                        break;
                    }
                case System.Windows.WindowState.Maximized:
                    {
                        nIcon.Visible = false;
                        this.ShowInTaskbar = true;
                        break;
                    }
            }
        }

        /// <summary>
        /// Asks for confirmation, then removes the job, saves the jobs file and registers the
        /// remaining hotkeys again; refused while a job runs.
        /// </summary>
        private async void Loeschen_Click(object sender, RoutedEventArgs e)
        {
            if (AKTIV == true) return;
            this.PAUSE_DIALOG = true;

            if_file Aufgabe;
            if (sender is Button) Aufgabe = (sender as Button).CommandParameter as if_file;
            else Aufgabe = (sender as System.Windows.Controls.MenuItem).CommandParameter as if_file;
            var settings = new MetroDialogSettings()
            {
                AnimateShow = true,
                AnimateHide = true,
                AffirmativeButtonText = "Ja",
                NegativeButtonText = "Nein"
            };
            // Starts as Negative, so any answer other than yes keeps the job.
            MessageDialogResult result = MessageDialogResult.Negative;
            if (LANG_DE)
                result = await this.ShowMessageAsync("Automatisierung löschen", "Wollen Sie die Automatisierung " + Aufgabe.Name + " wirklich löschen?", MessageDialogStyle.AffirmativeAndNegative, settings);
            else
                result = await this.ShowMessageAsync("Delete automation", "Do you want delete the automation " + Aufgabe.Name, MessageDialogStyle.AffirmativeAndNegative, settings);
            if (result == MessageDialogResult.Affirmative)
            {
                this.IfFileCollection.Remove(Aufgabe);
                SaveJob();
                // Releasing and registering again means a deleted hotkey job's combination no
                // longer fires.
                this.UnregisterHotKey();

                foreach (if_file iffile in this.IfFileCollection)
                {
                    if (iffile.IfMode == IfMode.hotkey)
                    {
                        uint mod = 0;
                        if (iffile.Option_Alt == true) mod = mod + MOD_ALT;
                        if (iffile.Option_STRG == true) mod = mod + MOD_CONTROL;
                        if (iffile.Option_Shift == true) mod = mod + MOD_SHIFT;
                        if (iffile.Option_Windows == true) mod = mod + MOD_WIN;
                        Console.WriteLine("Register HotKey " + iffile.Hotkey.ToString() + " " + mod.ToString());
                        if (!RegisterHotKey(this._windowHandle, HOTKEY_ID, mod, (uint)iffile.Hotkey))
                        {
                            Console.WriteLine("Error HotKey");
                            Log("Eine Tastenkombination konnte nicht registriert werden. Bitte prüfen Sie ob eine Kombination doppelt vergeben wurde.", true);
                        }
                    }
                }

            }
            this.PAUSE_DIALOG = false;

        }
    }

}
