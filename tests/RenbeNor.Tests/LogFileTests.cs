/*
 * Checks that saveAsFile.Write appends each message as its own line, prefixed by a bracketed
 * hh:mm:ss time, to a per-day file under year and month folders of filePath.
 */
using RenbeNor.LIB;
using System;
using System.IO;
using Xunit;

namespace RenbeNor.Tests
{
    public class LogFileTests
    {
        [Fact]
        public void WriteAppendsTimedLinesToTheDailyFile()
        {
            // A fresh GUID folder keeps lines from earlier runs out of the count of two.
            saveAsFile.filePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            saveAsFile.Write("$010                          #");
            saveAsFile.Write("$G01                          #");

            DateTime now = DateTime.Now;
            string[] lines = File.ReadAllLines(Path.Combine(saveAsFile.filePath, now.ToString("yyyy"), now.ToString("MM"), now.ToString("yyyy-MM-dd") + ".txt"));
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\[\d\d:\d\d:\d\d\] \$010 +#$", lines[0]);
            Assert.Matches(@"^\[\d\d:\d\d:\d\d\] \$G01 +#$", lines[1]);
        }
    }
}
