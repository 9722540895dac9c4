/*
 * Timestamps each message, prints it, and appends it to lansavex.log. Any failure while writing
 * the file is swallowed.
 */
using System;
using System.IO;
namespace lansavex.Util
{
    public static class Logging
    {
        public static void Log(string msg)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg;
            Console.WriteLine(line);
            try
            {
                // Relative path, so the log lands in the process's current directory.
                File.AppendAllText("lansavex.log", line + Environment.NewLine);
            }
            catch
            {

            }
        }

        public static void Log(Exception e)
        {
            Log(e.ToString());
        }
    }
}
