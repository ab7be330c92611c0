// Stand-in for the Vlc.DotNet.Core and Vlc.DotNet.Wpf packages, which the package registry does not
// serve. It holds only the members MainWindow calls and hands the playing to the served LibVLCSharp
// package: VLC decodes each frame into memory and the provider copies it into a WPF bitmap.
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using LibVLCSharp.Shared;

namespace Vlc.DotNet.Core
{
    public class VlcMediaPlayerEndReachedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Plays one media at a time on a LibVLCSharp player and reports its end.
    /// </summary>
    public class VlcMediaPlayer
    {
        private readonly LibVLC libVlc;

        internal VlcMediaPlayer(LibVLC libVlc)
        {
            this.libVlc = libVlc;
            Player = new MediaPlayer(libVlc);
            Player.EndReached += (sender, e) => EndReached?.Invoke(this, new VlcMediaPlayerEndReachedEventArgs());
        }

        internal MediaPlayer Player { get; }

        /// <summary>
        /// Raised on a VLC thread when the media has played to its end.
        /// </summary>
        public event EventHandler<VlcMediaPlayerEndReachedEventArgs> EndReached;

        public void Play(Uri uri, params string[] options)
        {
            // The player holds its own reference to the media, so this one can be released.
            using (var media = new Media(libVlc, uri, options))
            {
                Player.Play(media);
            }
        }
    }
}

namespace Vlc.DotNet.Wpf
{
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using Vlc.DotNet.Core;

    /// <summary>
    /// Makes VLC draw into memory and shows each frame as <see cref="VideoSource"/>.
    /// </summary>
    public class VlcVideoSourceProvider : INotifyPropertyChanged
    {
        private const int BytesPerPixel = 4;
        private readonly Dispatcher dispatcher;
        private readonly object frameLock = new object();
        private IntPtr frame;
        private int frameWidth;
        private int frameHeight;
        private WriteableBitmap bitmap;

        public VlcVideoSourceProvider(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public VlcMediaPlayer MediaPlayer { get; private set; }

        public ImageSource VideoSource => bitmap;

        /// <summary>
        /// Loads libvlc from the given folder and creates the player that draws through this provider.
        /// </summary>
        public void CreatePlayer(DirectoryInfo libvlcDirectory)
        {
            LibVLCSharp.Shared.Core.Initialize(libvlcDirectory.FullName);
            MediaPlayer = new VlcMediaPlayer(new LibVLC());
            MediaPlayer.Player.SetVideoFormatCallbacks(VideoFormat, CleanupVideo);
            MediaPlayer.Player.SetVideoCallbacks(LockFrame, null, DisplayFrame);
        }

        /// <summary>
        /// Called by VLC when a video starts: asks for 32-bit BGR frames of the video's size and makes
        /// the bitmap they are shown in.
        /// </summary>
        private uint VideoFormat(ref IntPtr opaque, IntPtr chroma, ref uint width, ref uint height, ref uint pitches, ref uint lines)
        {
            Marshal.Copy(Encoding.ASCII.GetBytes("RV32"), 0, chroma, 4);
            pitches = width * BytesPerPixel;
            lines = height;
            int w = (int)width;
            int h = (int)height;
            lock (frameLock)
            {
                frame = Marshal.AllocHGlobal((int)(pitches * lines));
                frameWidth = w;
                frameHeight = h;
            }
            dispatcher.BeginInvoke(new Action(() =>
            {
                bitmap = new WriteableBitmap(w, h, 96, 96, PixelFormats.Bgr32, null);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(VideoSource)));
            }));
            return 1;
        }

        private void CleanupVideo(ref IntPtr opaque)
        {
            lock (frameLock)
            {
                Marshal.FreeHGlobal(frame);
                frame = IntPtr.Zero;
            }
        }

        private IntPtr LockFrame(IntPtr opaque, IntPtr planes)
        {
            Marshal.WriteIntPtr(planes, frame);
            return IntPtr.Zero;
        }

        /// <summary>
        /// Called by VLC when a decoded frame is due: copies it into the bitmap on the UI thread.
        /// </summary>
        private void DisplayFrame(IntPtr opaque, IntPtr picture)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                lock (frameLock)
                {
                    if (frame != IntPtr.Zero && bitmap != null && bitmap.PixelWidth == frameWidth && bitmap.PixelHeight == frameHeight)
                    {
                        int stride = frameWidth * BytesPerPixel;
                        bitmap.WritePixels(new Int32Rect(0, 0, frameWidth, frameHeight), frame, stride * frameHeight, stride);
                    }
                }
            }));
        }
    }
}
