// Stand-in for the Shell part of the Windows API Code Pack, which the package registry does not serve.
// It holds only the members MainWindow calls to learn a video's length, and hands the reading of the
// file to the served TagLibSharp package.
using System;

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public enum PropertyDescriptionFormatOptions
    {
        None
    }
}

namespace Microsoft.WindowsAPICodePack.Shell
{
    using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

    /// <summary>
    /// A file whose media duration can be read. Each step of the property chain
    /// Properties.System.Media.Duration leads back to the same file.
    /// </summary>
    public class ShellObject : IDisposable
    {
        private readonly string path;

        private ShellObject(string path)
        {
            this.path = path;
        }

        public static ShellObject FromParsingName(string path)
        {
            return new ShellObject(path);
        }

        public ShellObject Properties => this;

        public ShellObject System => this;

        public ShellObject Media => this;

        public ShellObject Duration => this;

        /// <summary>
        /// The duration as "hh:mm:ss", hours not wrapped at 24, or null where the file's format is
        /// not known or no duration can be read from it.
        /// </summary>
        public string FormatForDisplay(PropertyDescriptionFormatOptions options)
        {
            TimeSpan duration;
            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    duration = file.Properties?.Duration ?? TimeSpan.Zero;
                }
            }
            catch (Exception e) when (e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException)
            {
                return null;
            }
            if (duration <= TimeSpan.Zero)
            {
                return null;
            }
            return $"{(int)duration.TotalHours:00}:{duration.Minutes:00}:{duration.Seconds:00}";
        }

        public void Dispose()
        {
        }
    }
}
