/*
 * Stand-in for dmslib's TextBoxWithButton control (the maker's library can't be had): a read-only
 * text and a small button whose click raises the control's MouseDown.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace dmslib
{
    public class TextBoxWithButton : UserControl
    {
        TextBox textBox = new TextBox { IsReadOnly = true };

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public TextBoxWithButton()
        {
            Button button = new Button { Content = "...", Width = 24 };
            // A Button marks MouseDown handled, so its click raises the control's own MouseDown.
            button.Click += (sender, e) => RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left) { RoutedEvent = MouseDownEvent });

            DockPanel panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(textBox);
            Content = panel;
        }
    }
}
