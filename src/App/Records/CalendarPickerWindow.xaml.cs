/*
 * Shows a calendar in a small window and hands the chosen date back through Tag, which callers
 * read after the window closes. Tag starts as null and stays null on Escape. It gets the selected
 * date on Enter or double-click in the calendar, and the button and window-level Enter fall back
 * to the current time when nothing is selected. The constructors choose where the window appears:
 * at the right edge of the primary screen, or just under a given button or text box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    /// <summary>
    /// Логика взаимодействия для CalendarPickerWindow.xaml
    /// </summary>
    public sealed partial class CalendarPickerWindow : Window
    {
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        public CalendarPickerWindow()
        {
            InitializeComponent();
            this.Tag = null;
            //
            Left = SystemParameters.PrimaryScreenWidth - Width;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2.0;
        }

        public CalendarPickerWindow(Button bt)
        {
            InitializeComponent();
            this.Tag = null;

            Point relativePoint = new Point(0d, 0d);
            // The control's top-left corner in screen coordinates; adding the control's Height to
            // Y places the window directly below it, left-aligned.
            Point ptTree = bt.PointToScreen(relativePoint);
            //
            Top = ptTree.Y + bt.Height;
            Left = ptTree.X;
        }

        public CalendarPickerWindow(TextBox tb)
        {
            InitializeComponent();
            this.Tag = null;

            Point relativePoint = new Point(0d, 0d);
            Point ptTree = tb.PointToScreen(relativePoint);
            //
            Top = ptTree.Y + tb.Height;
            Left = ptTree.X;
        }

        private void Calendar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Calendar tb = sender as Calendar;
                // There is no fallback to the current time here, so with no date selected Tag is
                // set to null, the same as a cancel.
                this.Tag = tb.SelectedDate;
                this.Close();
            }
        }
        private void Calendar_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Calendar tb = sender as Calendar;
            this.Tag = tb.SelectedDate;
            this.Close();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.calendar.SelectedDate != null)
            {
                Tag = this.calendar.SelectedDate;
                this.Close();
            }
            else
            {
                // Fallback when nothing is selected: the current date including the time of day.
                Tag = DateTime.Now;
            }
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                if (this.calendar.SelectedDate != null)
                {
                    Tag = this.calendar.SelectedDate;
                }
                else
                {
                    Tag = DateTime.Now;
                }
                this.Close();
            }
            else
                if (e.Key == Key.Escape)
                {
                    // Escape resets Tag to null so the caller sees no date was chosen.
                    Tag = null;
                    this.Close();
                }
        }
    }
}
