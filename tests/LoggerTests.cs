/*
 * Checks that Logger.Error writes the message, a newline, then the exception text to
 * solvivio.gripper.log beside the program, appending in call order. Deleting the file first keeps
 * earlier runs out of the check.
 */
using System;
using System.IO;
using solvivio.gripper.infrastructure.log;
using Xunit;

namespace solvivio.gripper.tests
{
    public class LoggerTests
    {
        [Fact]
        public void ErrorsAreAppendedToTheLogFileBesideTheProgram()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "solvivio.gripper.log");
            File.Delete(file);
            Logger.Error("first", new InvalidOperationException("no port"));
            Logger.Error("second", new TimeoutException());
            var log = File.ReadAllText(file);
            Assert.Contains("first" + Environment.NewLine + "System.InvalidOperationException: no port", log);
            Assert.True(log.IndexOf("first") < log.IndexOf("second"));
        }
    }
}
