// Stand-in for WpfControls.WindowLayoutHandler: keeps window bounds per key for the process.
using System.Collections.Generic;
using System.Windows;

namespace WpfControls
{
    public static class WindowLayoutHandler
    {
        static readonly Dictionary<string, Rect> bounds = new();

        // Restores the bounds saved under key (default: the window type name) and saves them again on closing.
        public static void Handle(Window window, string key = null)
        {
            key ??= window.GetType().FullName;
            window.SourceInitialized += (s, e) =>
            {
                if (bounds.TryGetValue(key, out var r)) { window.Left = r.Left; window.Top = r.Top; window.Width = r.Width; window.Height = r.Height; }
            };
            window.Closing += (s, e) => bounds[key] = new Rect(window.Left, window.Top, window.Width, window.Height);
        }
    }
}
