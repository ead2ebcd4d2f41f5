using System;


namespace Ixmebex
{
    /// <summary>
    /// Process-wide holder for the current job name; the private constructor allows only static
    /// use.
    /// </summary>
    public class JobInfo
    {
        //Class holds static methods and properties thus provide Get and Set for JobName
        private static String s_JobName = String.Empty;

        //Prevent instatiation
        private JobInfo()
        {
            
        }

        //PUBLIC PROPERTIES
        public static String JobName
        {
            get { return s_JobName; }
            // Setting the name is not synchronised, and the last writer wins.
            set { s_JobName = value; }
        }
    }
}
