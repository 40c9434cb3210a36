// Stand-in for the maker's toolkit (FENROREX.Toolkit.Wpf): the window rectangle kept in the registry.
using System.Globalization;
using System.Windows;
using Microsoft.Win32;

namespace FENROREX.Toolkit.Wpf
{
    /// <summary>
    /// Keeps a window's rectangle and full-screen mode under HKCU\Software\{name}: loaded on
    /// request, saved when the window closes.
    /// </summary>
    public class WindowRectSettings
    {
        private readonly string _keyPath;
        private readonly Window _window;
        private readonly Size _defaultSize;
        private bool _isFullscreen;
        private WindowStyle _style;
        private ResizeMode _resizeMode;
        private WindowState _state;

        public WindowRectSettings(string name, Window window, Size defaultSize)
        {
            _keyPath = @"Software\" + name;
            _window = window;
            _defaultSize = defaultSize;
            _window.Closing += (sender, e) => SaveToRegistry();
        }

        /// <summary>Switches between a borderless maximized window and the window as it was.</summary>
        public void ToggleFullscreen()
        {
            if (_isFullscreen)
            {
                _window.WindowStyle = _style;
                _window.ResizeMode = _resizeMode;
                _window.WindowState = _state;
            }
            else
            {
                _style = _window.WindowStyle;
                _resizeMode = _window.ResizeMode;
                _state = _window.WindowState;
                // Leaving Maximized first lets the borderless window cover the task bar.
                _window.WindowState = WindowState.Normal;
                _window.WindowStyle = WindowStyle.None;
                _window.ResizeMode = ResizeMode.NoResize;
                _window.WindowState = WindowState.Maximized;
            }

            _isFullscreen = !_isFullscreen;
        }

        /// <summary>Restores the saved rectangle and full-screen mode; with nothing saved, the default size.</summary>
        public void LoadFromRegestry()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(_keyPath))
            {
                var saved = key?.GetValue("WindowRect") as string;
                if (saved == null)
                {
                    _window.Width = _defaultSize.Width;
                    _window.Height = _defaultSize.Height;
                    return;
                }

                var rect = Rect.Parse(saved);
                _window.Left = rect.Left;
                _window.Top = rect.Top;
                _window.Width = rect.Width;
                _window.Height = rect.Height;
                if ((int)key.GetValue("Fullscreen", 0) == 1 && !_isFullscreen)
                {
                    ToggleFullscreen();
                }
            }
        }

        private void SaveToRegistry()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_keyPath))
            {
                key.SetValue("WindowRect", _window.RestoreBounds.ToString(CultureInfo.InvariantCulture));
                key.SetValue("Fullscreen", _isFullscreen ? 1 : 0);
            }
        }
    }
}
