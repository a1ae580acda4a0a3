// Stand-in for the Notification.Wpf package: a small notice window with title and message, shown
// on the application's dispatcher, so it may be called from worker threads.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Notification.Wpf
{
    public enum NotificationType
    {
        Information
    }

    public class NotificationManager
    {
        /// <summary>
        /// The notice closes after expirationTime (a few seconds when none is given); with
        /// TimeSpan.MaxValue it stays until clicked. A click closes it and runs onClick.
        /// </summary>
        public void Show(string title, string message, NotificationType type, string areaName, TimeSpan? expirationTime = null, Action onClick = null)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var text = new StackPanel { Margin = new Thickness(10) };
                text.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold });
                text.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
                var notice = new Window
                {
                    Title = title,
                    Content = text,
                    Width = 320,
                    SizeToContent = SizeToContent.Height,
                    WindowStyle = WindowStyle.ToolWindow,
                    ResizeMode = ResizeMode.NoResize,
                    Topmost = true,
                    ShowActivated = false,
                    ShowInTaskbar = false
                };
                notice.MouseLeftButtonUp += (s, e) =>
                {
                    notice.Close();
                    onClick?.Invoke();
                };
                if (expirationTime != TimeSpan.MaxValue)
                {
                    var timer = new DispatcherTimer { Interval = expirationTime ?? TimeSpan.FromSeconds(5) };
                    timer.Tick += (s, e) => notice.Close();
                    notice.Closed += (s, e) => timer.Stop();
                    timer.Start();
                }
                notice.Loaded += (s, e) =>
                {
                    notice.Left = SystemParameters.WorkArea.Right - notice.ActualWidth - 10;
                    notice.Top = SystemParameters.WorkArea.Bottom - notice.ActualHeight - 10;
                };
                notice.Show();
            }));
        }
    }
}
