/*
 * Starts the WPF application by loading the saved settings, applying their subtitle server and
 * language, awaiting the database load, then showing the main window and passing it the first
 * command-line argument; on exit the settings are saved back.
 */
using System.Windows;
using belreren.Classes;
using belreren.Helpers;
using belreren.Language;
using libmpv.OSDB;

namespace belreren
{
    public partial class App : Application
    {
        public static App Instance { get; private set; }

        public App()
        {
            Instance = this;
        }

        protected override async void OnStartup(StartupEventArgs e)
        {
            DispatcherHelper.Initialize();
            base.OnStartup(e);
            // Load can replace ConfigMng.Instance, so it runs before the next lines read from it.
            AppSettings.ConfigMng.Load();
            OsdbClient.ServerUrl = AppSettings.ConfigMng.Instance.SubtitlesServer;
            LanguageManager.SetAppLanguage(null, AppSettings.ConfigMng.Instance.Language);
            await Database.LoadDatabaseAsync();
            var window = new MainWindow();
            window.Show();
            // A file or URL given on the command line opens straight in the player screen.
            if (e.Args.Length > 0)
            {
                window.OpenArgument(e.Args[0]);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            AppSettings.ConfigMng.Save();
            base.OnExit(e);
        }
    }
}
