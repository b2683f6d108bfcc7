/*
 * A whole-number field built in code. A DockPanel docks both buttons to the right and lets the
 * text box fill the rest.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace BaseLib.Wpf
{
    /// <summary>A whole number of at least 1, typed in or stepped with the + and - buttons.</summary>
    public class NumericUpDownControl : UserControl
    {
        private readonly TextBox text = new TextBox {Text = "1"};

        public NumericUpDownControl()
        {
            var down = new Button {Content = "-", Width = 20};
            var up = new Button {Content = "+", Width = 20};
            down.Click += (s, e) => Value--;
            up.Click += (s, e) => Value++;
            // Children docked right stack inward from the right edge in the order they are added.
            // Up is added first, so it sits outermost with down to its left.
            DockPanel.SetDock(down, Dock.Right);
            DockPanel.SetDock(up, Dock.Right);
            var panel = new DockPanel();
            panel.Children.Add(up);
            panel.Children.Add(down);
            panel.Children.Add(text);
            Content = panel;
        }

        public double Value
        {
            // Unparsable text reads as 1, and any other value is rounded and held at 1 or more.
            // For example "2.6" reads as 3 and "-4" as 1, so "-" at 1 stays at 1.
            get => double.TryParse(text.Text, NumberStyles.Any, CultureInfo.CurrentCulture, out double v) ? Math.Max(1, Math.Round(v)) : 1;
            set => text.Text = Math.Max(1, Math.Round(value)).ToString(CultureInfo.CurrentCulture);
        }
    }
}
