using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace ViewPoint.Tests
{
    public class ActiveDirectoryAuthTests : IDisposable
    {
        // A domain for the stand-in: alice enabled, bob disabled, carol of unknown state, dave
        // only through the nested group, erin outside the group.
        private const string Domain =
            "user|alice|Alice|Archer|alice@test|101|true|alicepass\n" +
            "user|bob|Bob|Baker|bob@test|102|false|bobpass\n" +
            "user|carol|Carol|Cooper|carol@test|103||carolpass\n" +
            "user|dave|Dave|Dyer|dave@test|104|true|davepass\n" +
            "user|erin|Erin|Evans|erin@test|105|true|erinpass\n" +
            "group|Staff|alice,bob,carol,Developers\n" +
            "group|Developers|dave\n";

        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public ActiveDirectoryAuthTests()
        {
            File.WriteAllText(Path.Combine(folder, "corp.test.txt"), Domain);
        }

        public void Dispose()
        {
            // The recursive delete also removes ad_log.txt and anything else the program wrote
            // here.
            Directory.Delete(folder, true);
        }

        private (int ExitCode, string Output) Run(params string[] args)
        {
            return RunLoggingTo(folder, args);
        }

        private (int ExitCode, string Output) RunLoggingTo(string logFolder, params string[] args)
        {
            // The child process gets these on top of its inherited environment. AD_STANDIN_DIR
            // stays on the test folder even when the log goes elsewhere.
            var environment = new Dictionary<string, string>
            {
                ["AD_STANDIN_DIR"] = folder,
                ["VP_TEMP_DIRECTORY"] = logFolder
            };
            return ProgramRunner.Run("ViewPointActiveDirectoryAuth", environment, args);
        }

        private string Log()
        {
            // Throws if the program wrote no log, which fails the test.
            return File.ReadAllText(Path.Combine(folder, "ad_log.txt"));
        }

        [Fact]
        public void GetUsersListsEnabledUsersOfNestedGroups()
        {
            // Staff's members come out as alice, bob, carol, Developers, then dave through the
            // nested group. Bob is disabled, carol's enabled field is empty and Developers is a
            // group, so only alice and dave remain, in that order.
            var result = Run("--getUsers", "corp.test", "Staff");

            Assert.Equal(0, result.ExitCode);
            string[] expected = { "alice | Alice | Archer | alice@test | 101", "dave | Dave | Dyer | dave@test | 104" };
            Assert.Equal(expected, result.Output.TrimEnd().Split(Environment.NewLine));
            string log = Log();
            Assert.Contains("User Found: " + expected[0], log);
            Assert.Contains("User Found: " + expected[1], log);
        }

        [Theory]
        [InlineData(21, "Failed to find specified group - Nobody", "--getUsers", "corp.test", "Nobody")]
        [InlineData(21, "Failed to find specified group - Nobody", "--login", "corp.test", "Nobody", "alice", "alicepass")]
        [InlineData(20, "Failed Connection to specified server: nowhere.test", "--getUsers", "nowhere.test", "Staff")]
        [InlineData(10, "Invalid Usage")]
        [InlineData(10, "Invalid Usage", "--getUsers", "corp.test")]
        [InlineData(10, "Invalid Usage", "--login", "corp.test", "Staff", "alice")]
        [InlineData(10, "Invalid Usage", "--other", "corp.test", "Staff")]
        public void FailuresExitWithTheirCode(int exitCode, string logged, params string[] args)
        {
            // Each failure must exit with its code and also log its message, even the
            // invalid-usage case with no arguments at all.
            Assert.Equal(exitCode, Run(args).ExitCode);
            Assert.Contains(logged, Log());
        }

        [Theory]
        [InlineData("alice", "alicepass", 0, "Successful Authentication for user: alice")]
        [InlineData("alice", "wrong", 1, "Failed Authentication for user: alice")]
        [InlineData("bob", "bobpass", 1, "Failed Authentication for user: bob (User Not Enabled)")]
        [InlineData("carol", "carolpass", 1, "Failed Authentication for user: carol (User Not Enabled)")]
        [InlineData("erin", "erinpass", 1, "Failed Authentication for user: erin (Wrong Security Group)")]
        [InlineData("nobody", "alicepass", 1, "Failed Authentication for user: nobody (User Does Not Exist)")]
        public void LoginChecksUserGroupStateAndPassword(string user, string password, int exitCode, string logged)
        {
            Assert.Equal(exitCode, Run("--login", "corp.test", "Staff", user, password).ExitCode);
            // Only the last log line is checked, by its ending after a "]: " prefix. Carol's empty
            // enabled field counts as not enabled, and erin exists but is outside Staff.
            Assert.EndsWith("]: " + logged, Log().TrimEnd());
        }

        [Fact]
        public void LoginSucceedsWhenTheLogFolderIsMissing()
        {
            // The missing subfolder is never created, so the log can't be written there, yet login
            // must still exit 0 and print its result.
            var result = RunLoggingTo(Path.Combine(folder, "missing"), "--login", "corp.test", "Staff", "alice", "alicepass");

            Assert.Equal(0, result.ExitCode);
            Assert.Contains("Successful Authentication", result.Output);
        }
    }
}
