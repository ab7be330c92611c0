/*
 * Plays a looping playlist of images and videos in a separate output window (Window1), while the
 * main window edits, saves and loads that playlist as XML. Rows are Myd objects in an
 * ObservableCollection bound to the grid dg. Play runs on a worker thread, walks the rows in
 * order, pushes every UI change through Dispatcher.Invoke and wraps back to row 0. The static
 * flags play and videoend are shared between the UI thread, the worker and the VLC end-of-media
 * handler, and the wait loops poll them every 100 ms. The output window's position and size come
 * from app settings, which locaWindow edits and change_win applies.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Serialization;
using Vlc.DotNet.Core;
using Vlc.DotNet.Wpf;
using Rectangle = System.Drawing.Rectangle;

namespace 빛나플레이어
{
    /// <summary>
    /// One playlist row, serialized by XmlSerializer through its public properties. Play branches
    /// on sort ("이미지" or "동영상"), and any other value is skipped without waiting. ratio "채움" selects
    /// Stretch.Fill, and any other value selects Uniform.
    /// </summary>
    public class Myd
    {
        public string sort { get; set; }
        public string ratio { get; set; }
        /// <summary>
        /// Seconds. For images it is the display length taken from TimeWindow. For videos it starts
        /// as the shell-reported duration and is overwritten with the measured playback seconds
        /// after each play.
        /// </summary>
        public int time { get; set; }
        public string path { get; set; }
    }

    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class MainWindow : Window
    {
        private Window1 w1;
        private ObservableCollection<Myd> mylist = new ObservableCollection<Myd>();
        /// <summary>
        /// Button_Click_2 sets this to 1 before opening TimeWindow, then reads it back as the
        /// image's display time.
        /// </summary>
        public int input = 0;
        public int wbgv = 0;
        /// <summary>
        /// Shared with the worker thread. Play sets it true, and clearing it from the start/stop
        /// button or Window_Closed makes the worker leave its wait loop within about 100 ms.
        /// </summary>
        public static bool play;
        /// <summary>
        /// Set by MediaPlayer_EndReached and polled by Play's video wait loop.
        /// </summary>
        public static bool videoend;
        public static bool wthr;
        /// <summary>
        /// Opened writable. A value named "빛나플레이어" holding the process path turns on
        /// start-with-Windows, and its presence alone decides the checkbox state at startup.
        /// </summary>
        private Microsoft.Win32.RegistryKey runRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

        private readonly Image videoContent;
        public VlcVideoSourceProvider sourceProvider;
        private Rectangle rect1;
        private Rectangle r1;
        private Rectangle r2;
        private Rectangle r3;
        private Rectangle r4;
        private Rectangle r5;
        private Rectangle r6;
        private Rectangle r7;
        private BitmapSource tt1;
        private BitmapSource tt2;
        private BitmapSource tt3;
        private BitmapSource tt4;
        private BitmapSource tt5;
        private BitmapSource tt6;
        private BitmapSource tt7;
        
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public MainWindow()
        {
            videoContent = new Image() { ClipToBounds = true };
            rect1 = new Rectangle(0, 0, 144, 45);
            r1 = new Rectangle(0, 0, 144, 45);
            r2 = new Rectangle(144, 0, 144, 45);
            r3 = new Rectangle(288, 0, 144, 45);
            r4 = new Rectangle(432, 0, 144, 45);
            r5 = new Rectangle(0, 45, 144, 45);
            r6 = new Rectangle(118, 45, 144, 45);
            r7 = new Rectangle(236, 45, 144, 45);
            InitializeComponent();
            dg.SelectionUnit = DataGridSelectionUnit.FullRow;
            dg.SelectionMode = DataGridSelectionMode.Single;
            // The output window is created and shown before VLC setup so its VlcControl can host
            // videoContent, which later receives the bound video frames.
            w1 = new Window1(this);
            w1.Show();
            w1.VlcControl.Child = videoContent;
            // Picks the native libvlc folder next to the entry assembly by pointer size: 4 bytes
            // selects win-x86, and anything else selects win-x64.
            var diretinfo = new DirectoryInfo(Path.Combine(new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName, "libvlc", IntPtr.Size == 4 ? "win-x86" : "win-x64"));
            sourceProvider = new VlcVideoSourceProvider(Dispatcher);
            // The binding makes videoContent show whatever frame source the provider publishes as
            // VideoSource, so it must exist before playback starts.
            videoContent.SetBinding(Image.SourceProperty, new System.Windows.Data.Binding("VideoSource") { Source = sourceProvider });
            sourceProvider.CreatePlayer(diretinfo);

            // The handler only flips videoend. Play notices the flag on its next 100 ms poll.
            sourceProvider.MediaPlayer.EndReached += MediaPlayer_EndReached;

            change_win();
            // A null GetValue means the Run value is absent, so startup is off.
            if (runRegKey.GetValue("빛나플레이어") == null)
            {
                chkRunProgram.IsChecked = false;
            }
            else
            {
                chkRunProgram.IsChecked = true;
            }

            // Fires every 5 seconds into timer_Tick2, whose body is empty.
            DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick2);
            timer.Interval = TimeSpan.FromMilliseconds(5000);
            timer.Start();

            dg.ItemsSource = mylist;
            // When the last saved or loaded project still exists, it is loaded and playback starts
            // at once. playb stays disabled until Play re-enables it through the dispatcher.
            if (System.IO.File.Exists(빛나플레이어.Properties.Settings.Default.프로젝트경로))
            {
                load(빛나플레이어.Properties.Settings.Default.프로젝트경로);
                playb.IsEnabled = false;
                System.Threading.Thread m = new System.Threading.Thread(Play);
                m.Start();
            }
            else
            {
                filename.Content = "열린 파일 없음.";
            }
        }

        /// <summary>
        /// Position is applied as stored, while width and height are clamped to at least 10. For
        /// example, a stored w of 0 gives a width of 10, and 800 stays 800.
        /// </summary>
        private void change_win()
        {
            w1.Left = 빛나플레이어.Properties.Settings.Default.x;
            w1.Top = 빛나플레이어.Properties.Settings.Default.y;

            if (빛나플레이어.Properties.Settings.Default.w > 10)
            {
                w1.Width = 빛나플레이어.Properties.Settings.Default.w;

            }
            else
            {
                w1.Width = 10;
            }

            if (빛나플레이어.Properties.Settings.Default.h > 10)
            {
                w1.Height = 빛나플레이어.Properties.Settings.Default.h;
            }
            else
            {
                w1.Height = 10;
            }
        }

        /// <summary>
        /// Runs on a worker thread, so every control access goes through Dispatcher.Invoke, and the
        /// catch/finally pair restores the buttons however the loop ends.
        /// </summary>
        private void Play()
        {
            try
            {
                play = true;
                Dispatcher.Invoke(new Action(() =>
                {
                    playb.Content = "정지";
                    playb.IsEnabled = true;
                    fileg.IsEnabled = false;
                    edg.IsEnabled = false;
                }));

                int play_r = 0;
                // The row count is taken once, and the index wraps at this value.
                int last = dg.Items.Count;
                // With an empty list the loop never runs, and finally re-enables the controls
                // immediately.
                if (last > 0)
                {
                    Stopwatch stopwatch = new Stopwatch();
                    long waiting;
                    string beforeSort = "";
                    while (play)
                    {
                        Dispatcher.Invoke(new Action(() =>
                        {
                            dg.SelectedIndex = play_r;
                        }));
                        // A missing file or an unknown sort falls through with no wait, so the
                        // loop moves straight to the next row.
                        switch (mylist[play_r].sort)
                        {
                            case "이미지":
                                if (System.IO.File.Exists(mylist[play_r].path))
                                {
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        if (mylist[play_r].ratio == "채움")
                                        {
                                            w1.표출이미지.Stretch = System.Windows.Media.Stretch.Fill;
                                        }
                                        else
                                        {
                                            w1.표출이미지.Stretch = System.Windows.Media.Stretch.Uniform;
                                        }
                                        w1.표출이미지.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(mylist[play_r].path));
                                        w1.표출이미지.Visibility = Visibility.Visible;
                                    }));
                                    // Converts seconds to milliseconds, so a time of 5 gives 5000
                                    // ms. Checking play on every 100 ms tick lets a stop end the
                                    // wait early.
                                    waiting = mylist[play_r].time * 1000;
                                    stopwatch.Start();
                                    while (stopwatch.ElapsedMilliseconds < waiting && play)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            // Integer division shows whole seconds. For example,
                                            // 2750 ms elapsed on a 5-second row shows "2 / 5".
                                            timelabel.Content = (stopwatch.ElapsedMilliseconds / 1000).ToString() + " / " + mylist[play_r].time.ToString();
                                        }));
                                    }
                                    stopwatch.Stop();
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        w1.표출이미지.Visibility = Visibility.Hidden;
                                    }));
                                }
                                break;
                            case "동영상":
                                if (System.IO.File.Exists(mylist[play_r].path))
                                {
                                    // Cleared before starting so an EndReached left over from the
                                    // previous video doesn't end this one immediately.
                                    videoend = false;
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        if (mylist[play_r].ratio == "채움")
                                        {
                                            w1.VlcControl.Stretch = System.Windows.Media.Stretch.Fill;
                                        }
                                        else
                                        {
                                            w1.VlcControl.Stretch = System.Windows.Media.Stretch.Uniform;
                                        }
                                        // The "no-audio" option is passed to VLC together with the
                                        // file URI.
                                        sourceProvider.MediaPlayer.Play(new Uri(mylist[play_r].path), "no-audio");
                                        w1.VlcControl.Visibility = Visibility.Visible;
                                    }));

                                    stopwatch.Start();
                                    // Has no timeout: it ends only on EndReached or on a stop.
                                    while (!videoend && play)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            timelabel.Content = (stopwatch.ElapsedMilliseconds / 1000).ToString() + " / " + mylist[play_r].time.ToString();
                                        }));
                                    }
                                    stopwatch.Stop();
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        w1.VlcControl.Visibility = Visibility.Hidden;
                                        // Writes the measured seconds back into the row. For
                                        // example, a stop after 12.9 s stores 12, so the grid
                                        // shows what was actually played.
                                        mylist[play_r].time = (int)(stopwatch.ElapsedMilliseconds / 1000);
                                    }));
                                }
                                break;
                        }
                        beforeSort = mylist[play_r].sort;
                        // Reset zeroes the elapsed time. Without it, the next Start would resume
                        // counting from the previous row's total.
                        stopwatch.Reset();
                        play_r += 1;
                        // Wraps to the first row. With last = 3, the step after row 2 goes back to
                        // row 0.
                        if (play_r >= last)
                        {
                            play_r = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, and its message is shown in errorlabel.
                Dispatcher.Invoke(new Action(() =>
                {
                    errorlabel.Content = "에러발생->" + ex.Message;
                }));
            }
            finally
            {
                // Restores the editing controls and clears play so the next start click launches a
                // new thread instead of stopping.
                Dispatcher.Invoke(new Action(() =>
                {
                    playb.Content = "시작";
                    playb.IsEnabled = true;
                    fileg.IsEnabled = true;
                    edg.IsEnabled = true;
                }));
                play = false;
            }
        }

        private void MediaPlayer_EndReached(object? sender, VlcMediaPlayerEndReachedEventArgs e)
        {
            videoend = true;
        }

        private void timer_Tick(object sender, EventArgs e)
        {
        }

        private void timer_Tick2(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Writes the whole list as XML and stores the path in settings so the next startup loads
        /// it. The path also goes into the filename label, which Button_Click_8 later reads as its
        /// save target.
        /// </summary>
        private void saveas()
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "BNDP 파일|*.bndp";
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            sfd.FileName = "제목 없음.bndp";

            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Myd>));
                using (StreamWriter w = new StreamWriter(sfd.FileName))
                {
                    serializer.Serialize(w, mylist);
                    빛나플레이어.Properties.Settings.Default.프로젝트경로 = sfd.FileName;
                    빛나플레이어.Properties.Settings.Default.Save();
                    filename.Content = sfd.FileName;
                }
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            saveas();
        }

        /// <summary>
        /// The false argument to DeleteValue means a missing value raises no exception.
        /// </summary>
        private void chkRunProgram_Click(object sender, RoutedEventArgs e)
        {
            if (chkRunProgram.IsChecked == true)
                runRegKey.SetValue("빛나플레이어", Environment.ProcessPath);
            else
                runRegKey.DeleteValue("빛나플레이어", false);
        }

        /// <summary>
        /// Clears the list and the label only. The stored project path stays, so the next startup
        /// still loads the last saved or loaded file.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("프로젝트를 새로 만드시겠습니까?", "새로 만들기", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                mylist.Clear();
                filename.Content = "";
            }
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("빛나플레이어 버전 1.0\nvendor.example", "프로그램 정보");
        }

        /// <summary>
        /// Deserialization yields a new collection instance, so the grid is detached and rebound to
        /// it. Read or parse exceptions are not caught here and reach the caller, which is the
        /// constructor at startup.
        /// </summary>
        private void load(string loc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Myd>));
            filename.Content = loc;
            using (StreamReader r = new StreamReader(loc))
            {
                dg.ItemsSource = null;
                mylist = (ObservableCollection<Myd>)serializer.Deserialize(r);
                dg.ItemsSource = mylist;

                빛나플레이어.Properties.Settings.Default.프로젝트경로 = loc;
                빛나플레이어.Properties.Settings.Default.Save();
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
            fd.Filter = "BNDP 파일|*.bndp";
            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                load(fd.FileName);
            }
        }

        /// <summary>
        /// Overwrites the file named in the label if it exists. Otherwise it falls back to Save As,
        /// which is the case after a new project leaves the label empty.
        /// </summary>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            string loc = (string)filename.Content;
            if (System.IO.File.Exists(loc))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ObservableCollection<Myd>));
                using (StreamWriter w = new StreamWriter(loc))
                {
                    serializer.Serialize(w, mylist);
                    MessageBox.Show("저장되었습니다.");
                }
            }
            else
            {
                saveas();
            }
        }

        private void chkRunProgram_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Removes the selected row. SelectedIndex is -1 when nothing is selected, and the guard
        /// skips that case.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            if (dg.Items.Count > 0 && dg.SelectedIndex >= 0)
            {
                mylist.RemoveAt(dg.SelectedIndex);
            }
        }

        /// <summary>
        /// Closing the main window ends the whole app, including the separate output window. The
        /// playback thread is told to stop, so it does not keep the process alive.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            play = false;
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Moves the selected row up one place. Row 0 and "no selection" (-1) are excluded.
        /// </summary>
        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            int rowindex = dg.SelectedIndex;
            if (rowindex > 0)
            {
                mylist.Move(rowindex, rowindex - 1);
            }
        }

        /// <summary>
        /// Moves the selected row down one place. The last row is excluded because it has no
        /// successor.
        /// </summary>
        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            int rowindex = dg.SelectedIndex;
            if (rowindex >= 0 && rowindex < dg.Items.Count - 1)
            {
                mylist.Move(rowindex, rowindex + 1);
            }
        }

        /// <summary>
        /// Toggles playback. The button is disabled until Play re-enables it, either at start or in
        /// its finally block after a stop, so a double click cannot start two threads.
        /// </summary>
        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            playb.IsEnabled = false;
            if (play)
            {
                play = false;
            }
            else
            {
                System.Threading.Thread m = new System.Threading.Thread(Play);
                m.Start();
            }
        }

        /// <summary>
        /// locaWindow returns true only after saving valid settings, so the output window is
        /// repositioned only on success.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            locaWindow crw = new locaWindow(this);
            if (crw.ShowDialog() == true)
            {
                change_win();
            }
        }

        /// <summary>
        /// Adds an image row only if TimeWindow is confirmed. Answering Yes stores "유지" (Uniform),
        /// and No stores "채움" (Fill).
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Filter = "*.bmp; *.jpg; *.png; *.jpeg | *.BMP; *.JPG; *.PNG; *.JPEG";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                input = 1;
                TimeWindow crw = new TimeWindow(this, "시간입력", "표출시간을 입력해주세요. (단위:초)");
                if (crw.ShowDialog() == true)
                {
                    string r = "채움";
                    if (MessageBox.Show("비율을 유지하시겠습니까?", "비율유지", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        r = "유지";
                    }
                    mylist.Add(new Myd() { sort = "이미지", ratio = r, time = input, path = openFileDialog1.FileName });
                }
            }
        }

        /// <summary>
        /// Adds a video row whose time comes from the shell's formatted duration. Fewer than three
        /// colon-separated parts leave it at 0, and non-numeric parts make Convert.ToInt32 throw.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            openFileDialog1.Filter = "동영상 파일 | *.ES; *.PS; *.TS; *.PVA; *.MP3; *.AVI; *.ASF; *.WMV; *.WMA; *.MP4; *.MOV; *.3GP; *.OGG; *.OGM; *.MKV; *.WAV";
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                int total_time = 0;

                using (var shell = Microsoft.WindowsAPICodePack.Shell.ShellObject.FromParsingName(openFileDialog1.FileName))
                {
                    var duration = shell.Properties.System.Media.Duration;
                    string durationText = duration.FormatForDisplay(Microsoft.WindowsAPICodePack.Shell.PropertySystem.PropertyDescriptionFormatOptions.None);

                    if (durationText != null)
                    {
                        string[] str_time = durationText.Split(":");
                        if (str_time.Length > 2 && str_time[2] != null)
                        {
                            // Converts hours:minutes:seconds to seconds. For example, "01:02:03"
                            // gives 3600 + 120 + 3 = 3723.
                            total_time = Convert.ToInt32(str_time[0]) * 3600 + Convert.ToInt32(str_time[1]) * 60 + Convert.ToInt32(str_time[2]);
                        }
                    }
                }

                string r = "채움";
                if (MessageBox.Show("비율을 유지하시겠습니까?", "비율유지", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    r = "유지";
                }
                mylist.Add(new Myd() { sort = "동영상", ratio = r, time = total_time, path = openFileDialog1.FileName });
            }
        }
    }
}
