using System;

namespace FenriTor.Indexus.Common.Handler
{
    /// <summary>
    /// Writes one line a message to the console's error stream.
    /// </summary>
    public static class LogHandler
    {
        public static void Error(Exception exception)
        {
            Console.Error.WriteLine("ERROR " + exception);
        }

        public static void Info(string message)
        {
            Console.Error.WriteLine("INFO " + message);
        }
    }
}
