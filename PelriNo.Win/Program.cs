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

        /// <summary>Creates the application with the modules of the parts in the build and sets them up.</summary>
        public static PelriNoWinApplication CreateApplication()
        {
            PelriNoWinApplication application = new PelriNoWinApplication();
            application.Setup();
            return application;
        }
    }
}
