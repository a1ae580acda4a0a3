/*
 * Holds configuration values as seven strings and two flags, each exposed as a property whose
 * setter stores the value and then raises PropertyChanged with that property's name through one
 * shared helper. Listeners such as data bindings hear of every assignment, even one that repeats
 * the current value, because no setter compares the old and new values. Nothing is validated or
 * persisted here; the class only carries the values and announces changes.
 */
using System.ComponentModel;

namespace Automizer
{
    public class Config_Data : INotifyPropertyChanged
    {
        // Instanzvariablen
        private string regname, regnr1, regnr2, regnr3, regnr4;
        private string ca, cb;
        /// <summary>
        /// Both flags are false on a new instance.
        /// </summary>
        private bool autostart, info;

        // Events
        public event PropertyChangedEventHandler PropertyChanged;

        // Methods
        void NotifyPropertyChanged(string info)
        {
            // Skips raising when no handler is attached. The name passed in is what listeners
            // match on, so it must be spelled exactly like the property.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        // Properties
        public string RegName
        {
            get
            {
                return regname;
            }
            set
            {
                regname = value;
                // Raised after the field is written, so a handler that reads RegName already sees
                // the new value.
                NotifyPropertyChanged("RegName");
            }
        }

        public string RegNR1
        {
            get
            {
                return regnr1;
            }
            set
            {
                regnr1 = value;
                NotifyPropertyChanged("RegNR1");
            }
        }
        public string RegNR2
        {
            get
            {
                return regnr2;
            }
            set
            {
                regnr2 = value;
                NotifyPropertyChanged("RegNR2");
            }
        }
        public string RegNR3
        {
            get
            {
                return regnr3;
            }
            set
            {
                regnr3 = value;
                NotifyPropertyChanged("RegNR3");
            }
        }
        public string RegNR4
        {
            get
            {
                return regnr4;
            }
            set
            {
                regnr4 = value;
                NotifyPropertyChanged("RegNR4");
            }
        }

        public string CA
        {
            get
            {
                return ca;
            }
            set
            {
                ca = value;
                NotifyPropertyChanged("CA");
            }
        }
        public string CB
        {
            get
            {
                return cb;
            }
            set
            {
                cb = value;
                NotifyPropertyChanged("CB");
            }
        }


        public bool Autostart
        {
            get
            {
                return autostart;
            }
            set
            {
                autostart = value;
                NotifyPropertyChanged("Autostart");
            }
        }

        public bool Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
                NotifyPropertyChanged("Info");
            }
        }

    }
}
