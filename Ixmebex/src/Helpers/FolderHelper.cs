using System;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Locations of the application's folders.
    /// </summary>
    public static class FolderHelper
    {
        /// <summary>
        /// The machine-wide application data folder, under which the product keeps its own files.
        /// </summary>
        public static string GetPrivateFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
    }
}
