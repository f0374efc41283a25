/*
 * Application entry point. It turns on visual styles, initializes SkinCrafter and loads the hw.skf
 * skin from the skf folder beside the executable, then runs FormHW as the main window. Once that
 * window closes, it removes the skin decoration and terminates SkinCrafter.
 */
using System;

using System.Management;
using System.Windows.Forms;
using System.Data.OleDb;
using DMSoft;

namespace SelnoMex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);


            string appDataFilePath = Application.LocalUserAppDataPath;
            System.Console.WriteLine(appDataFilePath);

            //Hotwire skin formatting
            // Read the skf file in the local path to change the calibration form and hotwire forms appearance.
            string sAppPath = System.Windows.Forms.Application.StartupPath;
            string filename = sAppPath + @"\skf\hw.skf";

            // Initialize SkinCrafter.
            SkinCrafter.Init();
            // Get a skin from pool.
            SkinCrafter skinOb = new SkinCrafter();
            // Initialize your license key.
            skinOb.InitLicenKeys("Sample Licensee", "", "licensee@mail.example", "YOUR-SKINCRAFTER-LICENSE-KEY");
            // Initialize decoration.
            skinOb.InitDecoration(true);
            // Load skin from file if required.
            skinOb.LoadSkinFromFile(filename);
            // Application.Run blocks until FormHW closes, so the skin teardown below runs only
            // after the main window is gone.
            Application.Run(new FormHW());

            // destroy skin from pool.
            skinOb.DeInitDecoration();
            // Terminate SkinCrafter.
            SkinCrafter.Terminate();

        }
    }
}
