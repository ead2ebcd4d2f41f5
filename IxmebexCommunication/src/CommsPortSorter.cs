using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Ixmebex.Communication
{
    /// <summary>
    /// Orders port names with their numbers taken as numbers, so COM2 comes before COM10 and
    /// NSH\2A before NSH\10A; text parts compare without regard to case.
    /// </summary>
    public class CommsPortSorter : IComparer<string>
    {
        /// <summary>Compares two port names part by part.</summary>
        public int Compare(string x, string y)
        {
            string[] xParts = Regex.Split(x, @"(\d+)");
            string[] yParts = Regex.Split(y, @"(\d+)");
            for (int i = 0; i < Math.Min(xParts.Length, yParts.Length); i++)
            {
                long nX, nY;
                int nResult = long.TryParse(xParts[i], out nX) && long.TryParse(yParts[i], out nY)
                    ? nX.CompareTo(nY)
                    : string.Compare(xParts[i], yParts[i], StringComparison.OrdinalIgnoreCase);
                if (nResult != 0)
                {
                    return nResult;
                }
            }
            return xParts.Length.CompareTo(yParts.Length);
        }
    }
}
