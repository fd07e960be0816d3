/*
 * Shows a splash control in the main window while a main view of type T is built on a later
 * dispatcher pass, then swaps to that view. The swap happens once the view is ready and a minimum
 * display time has passed. Initialize stores its settings in static properties that all the
 * methods share, puts the splash into a new Grid as the window content, and schedules creation of
 * the view. The view is added to the same Grid, hidden and not hit-testable. CloseSplash then
 * removes the splash, reveals the view and raises ViewLoaded. When initializeOnLoad is false,
 * other code must call CloseSplash.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PCSpeedUp
{
    public static class ControlSplashScreen
    {
        public static event RoutedEventHandler ViewLoaded;
        /// <summary>
        /// Raised with a null sender once the main view becomes visible; does nothing when there
        /// are no subscribers.
        /// </summary>
        private static void RaiseViewLoaded()
        {
            if (ViewLoaded!=null)
            {
                ViewLoaded(null, new RoutedEventArgs());
            }
        }

        static Grid LayoutRoot { get; set; }
        static UserControl SplashScreenControl { get; set; }
        static MainWindow MainPageView { get; set; }
        static DateTime StartTime { get; set; }
        static int Width { get; set; }
        static int Height { get; set; }
        /// <summary>
        /// This is an absolute deadline, not a duration: for example, a minSplashTime of 2000 gives
        /// the current time plus two seconds.
        /// </summary>
        static DateTime MinSplashTime { get; set; }
        static Type MainScreenType { get; set; }
        static bool IsChangeOnLoad { get; set; }
        /// <summary>
        /// Does nothing if the main window already has content, so later calls are ignored. T must
        /// derive from MainWindow and have a parameterless constructor, because it is created
        /// through Activator and cast.
        /// </summary>
        public static void Initialize<T>(UserControl splashScreen,int width, int height,bool initializeOnLoad,double minSplashTime)
        {
            if (Application.Current.MainWindow.Content==null)
            {
                SplashScreenControl = splashScreen;
                var now = DateTime.Now;
                StartTime = now;
                MinSplashTime = now.AddMilliseconds(minSplashTime);
                IsChangeOnLoad = initializeOnLoad;
                // The window size can only be set on the out-of-browser window.
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Width = width;
                    Application.Current.MainWindow.Height = height;
                }
                MainScreenType = typeof(T);
                LayoutRoot = new Grid();
                LayoutRoot.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                LayoutRoot.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                LayoutRoot.Children.Add(splashScreen);
                Application.Current.MainWindow.Content = LayoutRoot;
                CreateMainView();                
            }
        }

        private static void CreateMainView()
        {
            // A 1 ms timer defers construction to a later dispatcher pass, so the splash can
            // render before the view's constructor runs.
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(1);
            timer.Tick += (sender, e) =>
            {
                ((DispatcherTimer)sender).Stop();
                
                MainPageView = (MainWindow)Activator.CreateInstance(MainScreenType);
                // Hidden and non-interactive so it can share the Grid with the splash without
                // showing or taking input until CloseSplash.
                MainPageView.Opacity = 0;
                MainPageView.IsHitTestVisible = false;

                if (!App.LoadedMainWind.Equals(1))
                {
                    MainPageView.viewMainBox.Width = Application.Current.MainWindow.Width;
                    MainPageView.viewMainBox.Height = Application.Current.MainWindow.Height;
                }
                // Only in this mode does the view's Loaded event close the splash automatically.
                if (IsChangeOnLoad)
                    MainPageView.Loaded += MainPageView_Loaded;
                LayoutRoot.Children.Add(MainPageView);
            };
            timer.Start();
        }


        static void MainPageView_Loaded(object sender, RoutedEventArgs e)
        {
            CloseSplash();
        }

        public static void CloseSplash()
        {
            // After the splash has been removed, Contains fails, so repeated calls do nothing.
            if (LayoutRoot != null && LayoutRoot.Children.Contains(SplashScreenControl))
            {
                if (MinSplashTime < DateTime.Now)
                {
                    SplashScreenControl.Opacity = 0;
                    LayoutRoot.Children.Remove(SplashScreenControl);
                    MainPageView.Opacity = 1;
                    MainPageView.IsHitTestVisible = true;
                    RaiseViewLoaded();
                }
                else
                {
                    // If the deadline has not been reached, this retries after the remaining time.
                    // For example, a call 500 ms early fires again about 500 ms later and then
                    // takes the first branch. The clamp keeps the interval from going negative.
                    var timer = new DispatcherTimer();
                    var remaining = MinSplashTime - DateTime.Now;
                    timer.Interval = remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
                    timer.Tick += (sender, e) =>
                    {
                        ((DispatcherTimer)sender).Stop();
                        CloseSplash();
                    };
                    timer.Start();
                }

            }
        }
    }
}
