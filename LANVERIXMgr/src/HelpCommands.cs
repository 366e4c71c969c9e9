/*
 * Static helpers for the About and Help commands.
 */
using System;
using System.Windows;
using System.IO;
using System.Diagnostics;

namespace LANVERIX.Mgr {
    public static class HelpCommands {
        private const string HelpFileName = "GarriRo License Manager.chm";

        public static void AboutBox(Window owner) {
            new AboutBoxWindow(owner).ShowDialog();
        }

        /// <summary>
        /// Opens the help file beside the executable with its associated program; nothing happens
        /// if the file is absent.
        /// </summary>
        public static void ViewHelp() {
            var helpFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, HelpFileName);
            if (File.Exists(helpFilePath)) {
                Process.Start(helpFilePath); 
            }
        }

    }

}
