/*
 * Checks the built ViewPoint_DailyCodeChecker program. It must accept today's code for each code
 * type, and reject a wrong code, a wrong argument count or an unknown type with its own exit code
 * and message. Today's codes are read from the program's assembly by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

namespace ViewPoint.Tests
{
    public class DailyCodeCheckerTests
    {
        // Today's code for a type, read from the program's own fields after its GenerateCodes runs.
        private static string TodaysCode(string field)
        {
            Type program = Type.GetType("ViewPoint_DailyCodeChecker.Program, ViewPoint_DailyCodeChecker");
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            // GenerateCodes fills the field, so it must run before the field is read. Both are
            // private statics, hence the NonPublic and Static flags.
            program.GetMethod("GenerateCodes", flags).Invoke(null, null);
            return (string)program.GetField(field, flags).GetValue(null);
        }

        private static (int ExitCode, string Output) Check(params string[] args)
        {
            // No variables are added; the child still inherits the test process's environment.
            return ProgramRunner.Run("ViewPoint_DailyCodeChecker", new Dictionary<string, string>(), args);
        }

        [Theory]
        [InlineData("cloud", "twilioCode")]
        [InlineData("pro", "proCode")]
        [InlineData("netapp", "netAppCode")]
        public void TodaysCodeSucceeds(string type, string field)
        {
            // The code is computed here and again inside the started program, so both must give
            // the same value at the time of the run.
            var result = Check(type, TodaysCode(field));

            Assert.Equal(0, result.ExitCode);
            Assert.Equal("Success!", result.Output.Trim());
        }

        [Theory]
        [InlineData(1, "Incorrect code", "cloud", "0")]
        [InlineData(1, "Incorrect code", "pro", "0")]
        [InlineData(1, "Incorrect code", "netapp", "0")]
        [InlineData(10, "Invalid usage - wrong number of arguments (expected 2, received 0)")]
        [InlineData(10, "Invalid usage - wrong number of arguments (expected 2, received 3)", "cloud", "1", "2")]
        [InlineData(10, "Invalid code type", "other", "12345")]
        public void WrongCodeOrUsageFails(int exitCode, string message, params string[] args)
        {
            var result = Check(args);

            Assert.Equal(exitCode, result.ExitCode);
            // StartsWith leaves room for anything printed after the message.
            Assert.StartsWith(message, result.Output);
        }
    }
}
