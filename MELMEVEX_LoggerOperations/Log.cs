using System.Diagnostics;

namespace MELMEVEX_LoggerOperations
{
    /// <summary>
    /// Operations the commands log with.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Times the command method that creates it, from StartTimer on.
        /// </summary>
        public class MethodBase
        {
            private readonly Stopwatch _timer = new Stopwatch();

            public void StartTimer()
                => _timer.Restart();
        }
    }
}
