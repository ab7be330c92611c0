using System.Windows;

namespace 빛나플레이어
{
    /// <summary>
    /// Borderless output window. MainWindow places and sizes it from the settings and shows each
    /// image in 표출이미지 and each video in VlcControl.
    /// </summary>
    public partial class Window1 : Window
    {
        private MainWindow mw;
        public Window1(MainWindow mw_)
        {
            mw = mw_;
            InitializeComponent();
        }
    }
}
