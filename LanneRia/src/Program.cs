using System;
using System.IO;
using System.Reflection;

namespace LanneRia
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            using (var game = new Game1())
                game.Run();
        }

        public static string GetLinkerTime(this Assembly assembly, TimeZoneInfo target = null)
        {
            var filePath = assembly.Location;
            const int c_PeHeaderOffset = 60;
            const int c_LinkerTimestampOffset = 8;

            var buffer = new byte[2048];

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                stream.Read(buffer, 0, 2048);

            var offset = System.BitConverter.ToInt32(buffer, c_PeHeaderOffset);
            var secondsSince1970 = System.BitConverter.ToInt32(buffer, offset + c_LinkerTimestampOffset);
            var epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

            var linkTimeUtc = epoch.AddSeconds(secondsSince1970);

            var tz = target ?? TimeZoneInfo.Local;
            var localTime = TimeZoneInfo.ConvertTimeFromUtc(linkTimeUtc, tz);

            return localTime.ToShortDateString();
        }
        public static string VersionNum = "Steam Build " + Assembly.GetExecutingAssembly().GetLinkerTime();
    }
#endif
}
