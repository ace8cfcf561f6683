/*
 * Adds or removes the current user's Run registry entry so the running assembly starts with
 * Windows, and reports whether that entry points to the current assembly's location.
 */
using System.Reflection;
using Microsoft.Win32;

namespace NorraniaClient
{
    public class RegistryUtility
    {
        public const string Regkeyname = "NorraniaClient";

       public static void SetWindowsStartValue(bool startWithWindows)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                if (key == null)
                    return;

                // Passing false means removing an entry that does not exist raises no error.
                if (!startWithWindows)
                    key.DeleteValue(Regkeyname, false);
                else
                    key.SetValue(Regkeyname, Assembly.GetExecutingAssembly().Location);
            }
        }

        public static bool GetWindowsStartValue()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                if (key == null)
                    return false;

                var value = key.GetValue(Regkeyname);

                // An entry that holds any other path counts as off.
                return value != null && value.ToString() == Assembly.GetExecutingAssembly().Location;
            }
        }
    }
}
