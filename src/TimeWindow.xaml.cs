using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace 빛나플레이어
{
    /// <summary>
    /// Interaction logic for TimeWindow.xaml
    /// </summary>
    public partial class TimeWindow : Window
    {
        /// <summary>
        /// Owner window passed in by the caller; the entered seconds are written to its input.
        /// </summary>
        private MainWindow mw;
        public TimeWindow(MainWindow mw_, string title, string message)
        {
            mw = mw_;
            InitializeComponent();
            Title = title;
            this.message.Content = message;
            // The preset is selected, so typed seconds replace it.
            tb.Text = mw.input.ToString();
            tb.SelectAll();
            tb.Focus();
        }

        /// <summary>
        /// Blocks any typed text containing a non-digit, as in locaWindow.
        /// </summary>
        private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Enter in the box and the button share this path. An empty box, or a number too large
        /// for an int, leaves the caller's preset input as it is.
        /// </summary>
        private void 제출()
        {
            if (int.TryParse(tb.Text, out int seconds))
            {
                mw.input = seconds;
            }
            this.DialogResult = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            제출();
        }

        private void tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                제출();
            }
        }
    }
}
