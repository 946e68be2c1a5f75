using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ViewPoint.Tests
{
    /// <summary>
    /// Starts a built program copied beside the tests, as its users start it, and returns its exit
    /// code and what it printed.
    /// </summary>
    public static class ProgramRunner
    {
        public static (int ExitCode, string Output) Run(string program, IDictionary<string, string> environment, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            foreach (var variable in environment)
            {
                info.Environment[variable.Key] = variable.Value;
            }

            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, output);
            }
        }
    }
}
