/*
 * Writes each message to a new text file in LogDirectory, named from the call's local time to the
 * millisecond plus a counter. GetTargetFilePath creates the directory if it is missing and raises
 * the counter until the name is free, so messages within one millisecond get separate files.
 */
namespace EVDELIN.Framework.Logging.Sql
{
    using System;
    using System.IO;

    public class FileLogger
    {
        public string LogDirectory { get; set; }

        public void SaveLogFile(string message)
        {
            File.WriteAllText(GetTargetFilePath(), message);
        }

        private string GetTargetFilePath()
        {
            if (!Directory.Exists(LogDirectory))
            {
                Directory.CreateDirectory(LogDirectory);
            }

            // Read once so that candidate names differ only in the counter.
            DateTime timeStamp = DateTime.Now;
            int number = 0;
            string filePath = CreateFilePath(timeStamp, number);

            while (File.Exists(filePath))
            {
                ++number;
                filePath = CreateFilePath(timeStamp, number);
            }

            return filePath;
        }

        private string CreateFilePath(DateTime timeStamp, int number)
        {
            // Zero padding keeps each field fixed-width, e.g. month 3 gives "03" and millisecond 7
            // gives "007".
            string fileName = string.Format("{0}.{1}.{2}.{3}.{4}.{5}.{6}.{7}.txt",
                timeStamp.Year,
                Pad(timeStamp.Month, 2),
                Pad(timeStamp.Day, 2),
                Pad(timeStamp.Hour, 2),
                Pad(timeStamp.Minute, 2),
                Pad(timeStamp.Second, 2),
                Pad(timeStamp.Millisecond, 3),
                number);

            return Path.Combine(LogDirectory, fileName);
        }

        private string Pad(int input, int width)
        {
            return input.ToString().PadLeft(width, '0');
        }
    }
}
