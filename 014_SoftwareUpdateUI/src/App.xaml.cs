/*
 * Copies the startup command-line arguments into the application Properties Action, OldFile and
 * NewFile, using an empty string for any missing key.
 */
using System.Windows;

namespace SoftwareUpdateUI
{
    public partial class App
    {
        void App_OnStartup(object sender, StartupEventArgs e)
        {
            var arguments = new Arguments(e.Args);
            // With no arguments at all, none of the three properties is added.
            if(arguments.Count.Equals(0)) return;
            Properties.Add("Action",arguments["action"] ?? string.Empty);
            Properties.Add("OldFile", arguments["old_file"] ?? string.Empty);
            Properties.Add("NewFile", arguments["new_file"] ?? string.Empty);
        }
    }
}
