using System.Collections.Generic;
using Microsoft.Win32;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Reads registry keys in both the 32-bit and the 64-bit view.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Adds the value names of key sKeyPath under hive, from the 32-bit view and then the 64-bit
        /// view, to valueNames (each name once), and the view it was found in (32 or 64) to values.
        /// Returns the number of names in valueNames.
        /// </summary>
        public static int GetValueNamesFrom32n64BitReg(RegistryHive hive, string sKeyPath, List<string> valueNames, List<int> values)
        {
            foreach (RegistryView view in new RegistryView[] { RegistryView.Registry32, RegistryView.Registry64 })
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (RegistryKey key = baseKey.OpenSubKey(sKeyPath))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (string sName in key.GetValueNames())
                    {
                        if (!valueNames.Contains(sName))
                        {
                            valueNames.Add(sName);
                            values.Add(view == RegistryView.Registry32 ? 32 : 64);
                        }
                    }
                }
            }
            return valueNames.Count;
        }
    }
}
