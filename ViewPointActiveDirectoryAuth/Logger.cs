/*
 * Defines the ReturnValue outcome codes that Authenticator returns and Program maps to exit codes.
 * Also defines a logger that appends one timestamped line per call to ad_log.txt in the directory
 * named by VP_TEMP_DIRECTORY.
 */
using System;
using System.IO;

namespace ViewPointActiveDirectoryAuth
{
    public enum ReturnValue
    {
        ValidAuth,
        InvalidAuth,
        InvalidUser,
        UserNotEnabled,
        WrongSecurityGroup,
        GroupNotFound,
        ConnectionFailure,
        UsersFound,
        InvalidUsage
    }

    public class Logger
    {
        /// <summary>
        /// Computed once per Logger. If the variable is unset, null concatenates as empty text,
        /// which leaves the root-relative path "/ad_log.txt".
        /// </summary>
        string logFileLocation = Environment.GetEnvironmentVariable("VP_TEMP_DIRECTORY") + "/ad_log.txt";

        public void Log(string level, string message)
        {
            // Access-denied and I/O errors, such as a missing directory, are printed, not thrown.
            try
            {
                // Opens and closes the file on each call, creating it if it is absent, so no
                // handle stays open between entries.
                using (StreamWriter writer = File.AppendText(logFileLocation))
                {
                    writer.WriteLine("{0}[{1}]: {2}", DateTime.Now.ToString("yyyyMMdd HH:mm:ss"), level, message);
                }
            }
            catch (Exception exception) when (exception is UnauthorizedAccessException || exception is IOException)
            {
                Console.WriteLine(exception.Message);
            }
        }

    }
}
