using System;
using System.Windows.Forms;

namespace PelriNo.Win
{
    /// <summary>The program's start: the one entry for users and for every job.</summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            PelriNoWinApplication application = CreateApplication();
            application.Start();
        }

        /// <summary>
        /// Creates the application with the modules of the parts in the build, sets up the image
        /// loader, points it at a new in-memory database, runs the modules' updaters on it and logs
        /// the administrator on.
        /// </summary>
        public static PelriNoWinApplication CreateApplication()
        {
            PelriNo.Images.ImageHelper.InitImageLoader();
            PelriNoWinApplication application = new PelriNoWinApplication();
            application.Setup();
            application.UpdateDatabase();
            application.LogonAdministrator();
            return application;
        }
    }
}
