using System;

namespace unitechRFID.Util.Diagnotics
{
    /// <summary>
    /// Writes one line per message to standard error: the level, the tag and the message.
    /// </summary>
    public static class uniLogger
    {
        public static void D(string tag, string message)
        {
            Write("D", tag, message);
        }

        public static void I(string tag, string message)
        {
            Write("I", tag, message);
        }

        public static void E(string tag, string message)
        {
            Write("E", tag, message);
        }

        private static void Write(string level, string tag, string message)
        {
            Console.Error.WriteLine($"{level}/{tag}: {message}");
        }
    }
}
