/*
 * Command-line entry point that runs either a group listing (--getUsers domain group) or a login
 * check (--login domain group user password). It then maps the resulting ReturnValue to console
 * text, a log entry and a process exit code. Missing arguments or an unknown command leave the
 * InvalidUsage default, and an unreachable domain becomes ConnectionFailure.
 */
using System;
using System.DirectoryServices.AccountManagement;


namespace ViewPointActiveDirectoryAuth
{
    class Program
    {
        /// <summary>
        /// Static so that the catch block and the result switch in Main share one instance.
        /// </summary>
        private static Logger logger = new Logger();



        static void Main(string[] args)
        {
            var auth = new Authenticator();
            // Stays InvalidUsage when the command matches neither case or when an argument index
            // is missing.
            var rtnval = ReturnValue.InvalidUsage;

            try
            {
                // An empty args array throws here and lands in the IndexOutOfRangeException catch,
                // as does --login with fewer than four further arguments.
                string command = args[0];

                switch (command)
                {
                    case "--getUsers":
                        rtnval = auth.GetUsersFromGroup(args[1], args[2]);
                        break;

                    case "--login":
                        rtnval = auth.ValidateCredentials(args[1], args[2], args[3], args[4]);
                        break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                //do nothing, just leave default value and display usage later
            }
            catch (PrincipalServerDownException e)
            {
                // Thrown when the PrincipalContext cannot reach the domain; args[1] then holds the
                // domain that is logged in the ConnectionFailure case below.
                Console.WriteLine(e.Message);
                logger.Log("ERROR", e.Message);
                rtnval = ReturnValue.ConnectionFailure;
            }

            // Exit codes are 0 for success, 1 for any failed authentication, 10 for bad usage, 20
            // for a connection failure, 21 for a missing group and 99 for anything else.
            switch (rtnval)
            {
                case ReturnValue.ValidAuth:
                    Console.WriteLine("Successful Authentication");
                    // args[3] exists in these authentication cases because only --login, which
                    // indexes up to args[4], can return them.
                    logger.Log("INFO", "Successful Authentication for user: " + args[3]);
                    Environment.Exit(0);
                    break;

                case ReturnValue.InvalidAuth:
                    Console.WriteLine("Failed Authentication");
                    logger.Log("INFO", "Failed Authentication for user: " + args[3]);
                    Environment.Exit(1);
                    break;

                case ReturnValue.UserNotEnabled:
                    Console.WriteLine("Failed Authentication");
                    logger.Log("INFO", "Failed Authentication for user: " + args[3] + " (User Not Enabled)");
                    Environment.Exit(1);
                    break;

                case ReturnValue.WrongSecurityGroup:
                    Console.WriteLine("Failed Authentication");
                    logger.Log("INFO", "Failed Authentication for user: " + args[3] + " (Wrong Security Group)");
                    Environment.Exit(1);
                    break;

                case ReturnValue.InvalidUser:
                    Console.WriteLine("Failed Authentication");
                    logger.Log("INFO", "Failed Authentication for user: " + args[3] + " (User Does Not Exist)");
                    Environment.Exit(1);
                    break;

                // Falls out of Main without calling Exit, so the process ends with code 0 after
                // the users have been printed.
                case ReturnValue.UsersFound:
                    break;

                case ReturnValue.InvalidUsage:
                    Console.WriteLine("Invalid Usage");
                    logger.Log("INFO", "Invalid Usage");
                    Environment.Exit(10);
                    break;

                case ReturnValue.ConnectionFailure:
                    Console.WriteLine("Failed Connection to specified server");
                    logger.Log("INFO", "Failed Connection to specified server: " + args[1]);
                    Environment.Exit(20);
                    break;
                case ReturnValue.GroupNotFound:
                    Console.WriteLine("Failed to find specified group");
                    logger.Log("INFO", "Failed to find specified group - " + args[2]);
                    Environment.Exit(21);
                    break;

                default:
                    Console.WriteLine("Unknown Error");
                    logger.Log("ERROR", "Unknown Return Value");
                    Environment.Exit(99);
                    break;
            }
        }
    }
}
