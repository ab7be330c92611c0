using System.Windows;

namespace 빛나플레이어
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
    }
}
