using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace 빛나플레이어
{
    /// <summary>
    /// Interaction logic for locaWindow.xaml
    /// </summary>
    public partial class locaWindow : Window
    {
        /// <summary>
        /// Owner window passed in by the caller; the dialog reads and writes the shared settings
        /// directly.
        /// </summary>
        private MainWindow mw;
        public locaWindow(MainWindow mw_)
        {
            mw = mw_;
            InitializeComponent();
            tx.Focus();

            tx.Text = 빛나플레이어.Properties.Settings.Default.x.ToString();
            ty.Text = 빛나플레이어.Properties.Settings.Default.y.ToString();
            tw.Text = 빛나플레이어.Properties.Settings.Default.w.ToString();
            th.Text = 빛나플레이어.Properties.Settings.Default.h.ToString();
        }

        /// <summary>
        /// Blocks any typed text containing a non-digit, so a minus sign cannot be entered. Pasted
        /// text does not raise this event and still reaches the fields.
        /// </summary>
        private void Window_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        /// <summary>
        /// Enter in any box and the button share this path. Setting DialogResult closes the modal
        /// dialog, and the caller reapplies the window position only on true.
        /// </summary>
        private void 제출()
        {
            // X and Y are stored as signed 16-bit values, width and height as unsigned ones. An
            // empty box, non-digit text or a value above 32767 or 65535 keeps the dialog open and
            // the settings unchanged.
            if (short.TryParse(tx.Text, out short x) && short.TryParse(ty.Text, out short y)
                && ushort.TryParse(tw.Text, out ushort w) && ushort.TryParse(th.Text, out ushort h))
            {
                빛나플레이어.Properties.Settings.Default.x = x;
                빛나플레이어.Properties.Settings.Default.y = y;
                빛나플레이어.Properties.Settings.Default.w = w;
                빛나플레이어.Properties.Settings.Default.h = h;
                빛나플레이어.Properties.Settings.Default.Save();
                this.DialogResult = true;
            }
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

        private void tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

        }
    }
}
