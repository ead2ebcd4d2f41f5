using System.Threading;

namespace Ixmebex.Helpers
{
    /// <summary>
    /// Starts work on a new background thread.
    /// </summary>
    public static class SimpleThread
    {
        /// <summary>
        /// Starts start(parameter) on a new background thread and returns that thread.
        /// </summary>
        public static Thread Start(ParameterizedThreadStart start, object parameter)
        {
            Thread thread = new Thread(start);
            thread.IsBackground = true;
            thread.Start(parameter);
            return thread;
        }
    }
}
