/*
 * Collects timestamped text messages from any caller and shows them in one reused list window, and
 * separately shows a single message box whose title and text can be set or replaced. Text messages
 * go first into the locked displayMessages buffer, and Show then moves them into the window's view
 * model on the UI thread. Window creation, showing and closing all run through the application
 * dispatcher, and each window is placed relative to the main window when it first loads.
 * ChangeCriticalMessageBox relies on the view model that the last ShowCriticalMessageBox call
 * stored.
 */
using CriticalMessages.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using CriticalMessages.ViewModel;

namespace CriticalMessages.Model
{
    public static class CriticalUserMessageHandler
    {
        static CriticalUserMessages criticalUserMessages;
        static string criticalMessage;
        static string criticalTitle;
        static CriticalUserMessageBox criticalUserMessageBox;
        static CriticalUserMessageBoxViewModel criticalUserMessageBoxViewModel;
        /// <summary>
        /// Pending messages not yet copied to the window; every access is under a lock on this
        /// list, because producers and the UI-thread drain in Show may run on different threads.
        /// </summary>
        static List<string> displayMessages = new List<string>();
        public static void AddDisplayMessage(string message)
        {
            lock (displayMessages)
            {
                // The timestamp uses a 12-hour clock with an AM/PM marker and is separated from
                // the text by two spaces.
                displayMessages.Add(DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") + "  " + message);
            }
            Show();
        }

        public static void AddDisplayMessage(CriticalUserMessage criticalUserMessage)
        {
            // This overwrites Message on the caller's object, so the caller afterwards sees the
            // timestamped text.
            criticalUserMessage.Message = DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") + "  " + criticalUserMessage.Message;
            lock (displayMessages)
            {
                displayMessages.Add(criticalUserMessage.Message);
            }
            Show();
        }

        public static void DeleteDisplayMessageBox()
        {
            // Invoke runs the close synchronously on the UI thread. The field keeps the closed
            // window, and Show then sees it as not visible and builds a new one.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (criticalUserMessages != null)
                {
                    criticalUserMessages.Close();                    
                }
            });
        }
        public static void Show()
        {

            Application.Current.Dispatcher.Invoke(() =>
            {

                // A closed window cannot be shown again, so a window that is missing or no longer
                // visible is replaced with a fresh one.
                if ((criticalUserMessages == null) || (!criticalUserMessages.IsVisible))
                {
                    criticalUserMessages = new CriticalUserMessages();
                }

                CriticalUserMessagesViewModel criticalUserMessagesViewModel = criticalUserMessages.DataContext as CriticalUserMessagesViewModel;
                lock (displayMessages)
                {
                    foreach (string message in displayMessages)
                    {
                        criticalUserMessagesViewModel.CriticalMessages.Add(message);
                    }
                    // Clearing inside the same lock means a message added concurrently is either
                    // copied now or left for the next Show, never lost or duplicated.
                    displayMessages.Clear();
                }
                // The handler is attached only before the first load, so positioning happens once
                // per window and not on each later message.
                if (!criticalUserMessages.IsLoaded)
                {
                    criticalUserMessages.Loaded += OnLoaded;
                }
                if (!criticalUserMessages.IsVisible)
                {
                    criticalUserMessages.Show();
                }
            });
        }


        public static void AddCriticalMessageBox(string message, String title)
        {
            // These fields carry the text and title into ShowCriticalMessageBox, so they must be
            // set before it runs.
            criticalMessage = message;
            criticalTitle = title;
            ShowCriticalMessageBox();
        }

        public static void ChangeCriticalMessageBox(string message)
        {
            // The update runs on a thread-pool task and returns without waiting. It uses the view
            // model stored by the most recent ShowCriticalMessageBox.
            Task.Factory.StartNew(() =>
            {
                criticalUserMessageBoxViewModel.Message = message;
            });
        }

        public static void ShowCriticalMessageBox()
        {

            Application.Current.Dispatcher.Invoke(() =>
            {

                if ((criticalUserMessageBox == null) || (!criticalUserMessageBox.IsVisible))
                {
                    criticalUserMessageBox = new CriticalUserMessageBox();
                }
                criticalUserMessageBoxViewModel = criticalUserMessageBox.DataContext as CriticalUserMessageBoxViewModel;
                criticalUserMessageBoxViewModel.Message = criticalMessage;
                criticalUserMessageBoxViewModel.Title = criticalTitle;
                if (!criticalUserMessageBox.IsLoaded)
                {
                    criticalUserMessageBox.Loaded += OnMessageBoxLoaded;
                }
                if (!criticalUserMessageBox.IsVisible)
                {
                    criticalUserMessageBox.Show();
                }
            });
        }

        public static void DeleteCriticalMessageBox()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (criticalUserMessageBox != null)
                {
                    criticalUserMessageBox.Close();
                }
            });
        }

        private static void PositionAndSizeWindow(Window window)
        {
            if (double.IsNaN(window.Width))
            {
                window.Width = 320;
            }
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            double left;
            double top;
            double width;
            Window ParentWindow;
            ParentWindow = Application.Current.MainWindow;

            // For a maximized main window the code reads the non-public _actualLeft and _actualTop
            // fields rather than Left and Top, which hold its restored position.
            if (ParentWindow.WindowState == WindowState.Maximized)
            {
                var leftField = typeof(Window).GetField("_actualLeft",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                left = (double)leftField.GetValue(ParentWindow);

                var topField = typeof(Window).GetField("_actualTop",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                top = (double)topField.GetValue(ParentWindow);
            }
            else
            {
                left = ParentWindow.Left;
                top = ParentWindow.Top;
            }
            width = ParentWindow.ActualWidth;
            // With a main window at left 100 and width 1000 and this window 320 wide, Left is 100
            // + 500 - 160 = 440, and Top sits 30 units below the main window's top.
            window.Left = left + width / 2 - window.Width / 2;
            window.Top = top + 30;
        }
        private static void OnLoaded(Object sender, RoutedEventArgs e)
        {
            PositionAndSizeWindow(criticalUserMessages);
        }


        private static void CenterMessageBoxOverMainWindow(Window window)
        {
            // The default width is applied only when no width was set; the height is used as it
            // stands.
            if (double.IsNaN(window.Width))
            {
                window.Width = 520;
            }
            window.WindowStartupLocation = WindowStartupLocation.Manual;

            double left;
            double top;
            double width;
            double height;
            Window ParentWindow;
            ParentWindow = Application.Current.MainWindow;

            if (ParentWindow.WindowState == WindowState.Maximized)
            {
                var leftField = typeof(Window).GetField("_actualLeft",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                left = (double)leftField.GetValue(ParentWindow);

                var topField = typeof(Window).GetField("_actualTop",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                top = (double)topField.GetValue(ParentWindow);
            }
            else
            {
                left = ParentWindow.Left;
                top = ParentWindow.Top;
            }
            width = ParentWindow.ActualWidth;
            height = ParentWindow.ActualHeight;

            window.Left = left + width / 2 - window.Width / 2;
            // The box is centred on both axes. For example, with top 0, a main height 800 and a
            // box height 200, Top is 0 + 400 - 100 = 300.
            window.Top = top + height / 2 - window.Height /2;
        }
        private static void OnMessageBoxLoaded(Object sender, RoutedEventArgs e)
        {
            CenterMessageBoxOverMainWindow(criticalUserMessageBox);
        }
    }
}
