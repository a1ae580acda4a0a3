// Stand-in for the MahApps.Metro package: the controls the program uses, built on plain WPF ones.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    /// <summary>A button that shows its Title.</summary>
    public class Tile : Button
    {
        public string Title
        {
            get { return Content as string; }
            set { Content = value; }
        }
    }

    /// <summary>A check box read as on or off; Toggled is raised whenever IsOn changes.</summary>
    public class ToggleSwitch : CheckBox
    {
        public event RoutedEventHandler Toggled;

        public object Header
        {
            get { return Content; }
            set { Content = value; }
        }

        public bool IsOn
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            Toggled?.Invoke(this, new RoutedEventArgs());
        }
    }

    /// <summary>A drop-down list of the items given in XAML or code.</summary>
    public class SplitButton : ComboBox
    {
    }

    /// <summary>A number box; ValueChanged is raised whenever Value changes, typed or set.</summary>
    public class NumericUpDown : TextBox
    {
        private double? value;
        private bool typing;

        public event RoutedPropertyChangedEventHandler<double?> ValueChanged;

        public double Minimum { get; set; } = double.MinValue;

        public double? Value
        {
            get { return value; }
            set
            {
                if (value < Minimum) value = Minimum;
                if (value == this.value) return;
                var old = this.value;
                this.value = value;
                if (!typing) Text = value?.ToString() ?? "";
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double?>(old, value));
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            typing = true;
            double typed;
            Value = double.TryParse(Text, out typed) ? typed : (double?)null;
            typing = false;
        }
    }
}
