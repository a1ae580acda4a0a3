/*
 * Defines integer codes for existing-file handling, trigger kind and timer unit, plus a
 * change-notifying type that holds one entry's settings. Each if_file setter stores its value and
 * then raises PropertyChanged with the property's name, so bindings refresh on every assignment,
 * even when the value is unchanged. The int properties Option_Exists, IfMode and TimerMode share
 * their names with the constant classes, but nothing here ties them together or checks their
 * range, so any int is accepted. Inside if_file those names resolve to the int properties, so
 * reaching the constants there needs the qualified form, such as Automizer.IfMode.hotkey.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Automizer
{
    public class Option_Exists
    {
        /// <summary>
        /// Values are plain ints rather than an enum. Because 0 is also the default of an unset int
        /// field, skip is what a new if_file reports.
        /// </summary>
        public const int skip = 0;
        public const int rename = 1;
        /// <summary>
        /// Only 0 to 2 are declared here, but the property that takes these values stores any int.
        /// </summary>
        public const int overwrite = 2;
    }

    public class IfMode
    {
        /// <summary>
        /// A fresh if_file has its ifmode field at 0, so it starts out equal to changedfile.
        /// </summary>
        public const int changedfile = 0;
        public const int hotkey = 1;
        public const int timer = 2;
        public const int usb = 3;
    }

    public class TimerMode
    {
        // Minuten, Stunden, Tage, Monate stehen in sb_TimerArt an Index 0 bis 3; Wochen bietet
        // die Liste nicht an
        public const int minutes = 0;
        public const int hours = 1;
        public const int days = 2;
        /// <summary>
        /// Sorted by value, the order is minutes, hours, days, months, weeks, which differs from
        /// the order of declaration.
        /// </summary>
        public const int weeks = 4;
        public const int months = 3;
    }

    /// <summary>
    /// Fields keep their defaults until set: strings and both lists are null, ints are 0, bools are
    /// false and zuletzt is DateTime.MinValue.
    /// </summary>
    public class if_file : INotifyPropertyChanged
    {
        // Instanzvariablen
        private int id;
        private string name, ordner_ziel, params1, ordner_original, user, pass, status, clipboardtext, usb_serialnumber, url;
        private string info_if, info_then, info_icon;
        private string prg_name, prg_parameter;
        private bool prg_warten;
        private int fortschritt;
        /// <summary>
        /// The timer and timermode fields are stored separately. Nothing here combines them or
        /// checks that timermode is a TimerMode value; 5, for example, is accepted.
        /// </summary>
        private int ifmode, timer, timermode, hotkey;
        private int mode, option_exists;
        private bool option_unterordner, option_versteckt, option_system;
        private bool option_strg, option_alt, option_shift, option_windows;
        /// <summary>
        /// Reads as DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime zuletzt;
        /// <summary>
        /// Both lists are null until assigned, so callers must create them before adding entries.
        /// </summary>
        private List<String> liste_include, liste_exclude;

        // Events
        public event PropertyChangedEventHandler PropertyChanged;

        // Methods
        void NotifyPropertyChanged(string info)
        {
            // Does nothing when no handler is attached. The name string must match the property
            // exactly, because listeners compare it to decide which value to reread; a typo still
            // compiles but leaves bound views stale.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        // Properties
        public int ID
        {
            get
            {
                return id;
            }
            set
            {
                // There is no uniqueness check, so two instances can share an ID.
                id = value;
                NotifyPropertyChanged("ID");
            }
        }

        public string Info_If
        {
            get
            {
                return info_if;
            }
            set
            {
                info_if = value;
                NotifyPropertyChanged("Info_If");
            }
        }

        public string Info_Then
        {
            get
            {
                return info_then;
            }
            set
            {
                info_then = value;
                NotifyPropertyChanged("Info_Then");
            }
        }

        public string Info_Icon
        {
            get
            {
                return info_icon;
            }
            set
            {
                info_icon = value;
                NotifyPropertyChanged("Info_Icon");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string Ordner_Ziel
        {
            get
            {
                return ordner_ziel;
            }
            set
            {
                ordner_ziel = value;
                NotifyPropertyChanged("Ordner_Ziel");
            }
        }

        public string Params1
        {
            get
            {
                return params1;
            }
            set
            {
                params1 = value;
                NotifyPropertyChanged("Params1");
            }
        }

        public string Ordner_Original
        {
            get
            {
                return ordner_original;
            }
            set
            {
                ordner_original = value;
                NotifyPropertyChanged("Ordner_Original");
            }
        }

        public string User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
                NotifyPropertyChanged("User");
            }
        }

        public string Pass
        {
            get
            {
                return pass;
            }
            set
            {
                // Stored and announced exactly as given; this class does not encrypt the value.
                pass = value;
                NotifyPropertyChanged("Pass");
            }
        }

        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                NotifyPropertyChanged("Status");
            }
        }

        public string ClipboardText
        {
            get
            {
                return clipboardtext;
            }
            set
            {
                clipboardtext = value;
                NotifyPropertyChanged("ClipboardText");
            }
        }

        /// <summary>
        /// Stored as plain text, with no check on its format.
        /// </summary>
        public string USB_SerialNumber
        {
            get
            {
                return usb_serialnumber;
            }
            set
            {
                usb_serialnumber = value;
                NotifyPropertyChanged("USB_SerialNumber");
            }
        }

        public string URL
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                NotifyPropertyChanged("URL");
            }
        }

        public string Prg_Name
        {
            get
            {
                return prg_name;
            }
            set
            {
                prg_name = value;
                NotifyPropertyChanged("Prg_Name");
            }
        }

        public string Prg_Parameter
        {
            get
            {
                return prg_parameter;
            }
            set
            {
                prg_parameter = value;
                NotifyPropertyChanged("Prg_Parameter");
            }
        }

        public bool Prg_Warten
        {
            get
            {
                return prg_warten;
            }
            set
            {
                prg_warten = value;
                NotifyPropertyChanged("Prg_Warten");
            }
        }

        /// <summary>
        /// Accepts any int; nothing limits it to a range.
        /// </summary>
        public int Fortschritt
        {
            get
            {
                return fortschritt;
            }
            set
            {
                // Raised on every assignment, so each progress update costs one event.
                fortschritt = value;
                NotifyPropertyChanged("Fortschritt");
            }
        }

        /// <summary>
        /// The four modifier flags are independent, and setting one raises only its own
        /// notification.
        /// </summary>
        public bool Option_STRG
        {
            get
            {
                return option_strg;
            }
            set
            {
                option_strg = value;
                NotifyPropertyChanged("Option_STRG");
            }
        }

        public bool Option_Alt
        {
            get
            {
                return option_alt;
            }
            set
            {
                option_alt = value;
                NotifyPropertyChanged("Option_Alt");
            }
        }

        public bool Option_Shift
        {
            get
            {
                return option_shift;
            }
            set
            {
                option_shift = value;
                NotifyPropertyChanged("Option_Shift");
            }
        }

        public bool Option_Windows
        {
            get
            {
                return option_windows;
            }
            set
            {
                option_windows = value;
                NotifyPropertyChanged("Option_Windows");
            }
        }

        public bool Option_Unterordner
        {
            get
            {
                return option_unterordner;
            }
            set
            {
                option_unterordner = value;
                NotifyPropertyChanged("Option_Unterordner");
            }
        }

        public bool Option_Versteckt
        {
            get
            {
                return option_versteckt;
            }
            set
            {
                option_versteckt = value;
                NotifyPropertyChanged("Option_Versteckt");
            }
        }
        public bool Option_System
        {
            get
            {
                return option_system;
            }
            set
            {
                option_system = value;
                NotifyPropertyChanged("Option_System");
            }
        }

        /// <summary>
        /// Example: assigning 2 matches IfMode.timer, but 7 is stored just the same.
        /// </summary>
        public int IfMode
        {
            get
            {
                return ifmode;
            }

            set
            {
                ifmode = value;
                NotifyPropertyChanged("IfMode");
            }
        }
        /// <summary>
        /// Zero is the default and is stored without complaint.
        /// </summary>
        public int Timer
        {
            get
            {
                return timer;
            }

            set
            {
                timer = value;
                NotifyPropertyChanged("Timer");
            }
        }

        /// <summary>
        /// Assigning TimerMode.weeks stores 4. Because months is 3, code that maps this value to a
        /// list index cannot assume the values follow the order of declaration.
        /// </summary>
        public int TimerMode
        {
            get
            {
                return timermode;
            }
            set
            {
                timermode = value;
                NotifyPropertyChanged("TimerMode");
            }
        }

        public int Hotkey
        {
            get
            {
                return hotkey;
            }
            set
            {
                hotkey = value;
                NotifyPropertyChanged("Hotkey");
            }
        }

        public int Mode
        {
            get
            {
                return mode;
            }
            set
            {
                mode = value;
                NotifyPropertyChanged("Mode");
            }
        }

        /// <summary>
        /// A new instance reads 0 here, which equals Option_Exists.skip.
        /// </summary>
        public int Option_Exists
        {
            get
            {
                return option_exists;
            }
            set
            {
                option_exists = value;
                NotifyPropertyChanged("Option_Exists");
            }
        }

        public DateTime Zuletzt
        {
            get
            {
                return zuletzt;
            }
            set
            {
                zuletzt = value;
                NotifyPropertyChanged("Zuletzt");
            }
        }

        /// <summary>
        /// The setter notifies only when the list reference is replaced. Add or Remove on the
        /// returned list raises nothing, so a caller that needs a refresh must assign a list.
        /// </summary>
        public List<String> Liste_Include
        {
            get
            {
                return liste_include;
            }
            set
            {
                liste_include = value;
                NotifyPropertyChanged("Liste_Include");
            }
        }

        /// <summary>
        /// As with Liste_Include, the getter returns the live list, so edits made through it change
        /// this instance directly.
        /// </summary>
        public List<String> Liste_Exclude
        {
            get
            {
                return liste_exclude;
            }
            set
            {
                liste_exclude = value;
                NotifyPropertyChanged("Liste_Exclude");
            }
        }
    }
}
