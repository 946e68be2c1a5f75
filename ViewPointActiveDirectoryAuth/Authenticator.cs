/*
 * Queries an Active Directory domain through a service account whose name and password come from
 * the VP_AD_USERNAME and VP_AD_PASSWORD environment variables. One method prints and logs the
 * enabled users of a group. The other checks that a user exists, belongs to the group and is
 * enabled before testing the password, and reports the first check that fails as a ReturnValue.
 * Each call opens and disposes its own PrincipalContext, so no directory connection is shared
 * between calls.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace ViewPointActiveDirectoryAuth
{
    public class Authenticator
    {
        /// <summary>
        /// Returns GroupNotFound when the group lookup yields null, and otherwise UsersFound, even
        /// when no enabled user is listed.
        /// </summary>
        public ReturnValue GetUsersFromGroup(string domain, string groupname)
        {
            string username = Environment.GetEnvironmentVariable("VP_AD_USERNAME");
            string password = Environment.GetEnvironmentVariable("VP_AD_PASSWORD");

            using (var principalContext = new PrincipalContext(ContextType.Domain, domain, username, password))
            {
                var groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, groupname);

                if (groupPrincipal != null)
                {
                    // Passing true makes the search recursive, so users reached only through
                    // nested groups are listed too.
                    using var principalSearchResult = groupPrincipal.GetMembers(true);
                    var logger = new Logger();

                    foreach (Principal member in principalSearchResult)
                    {
                        // Binds the member to a using declaration so it is disposed at the end of
                        // each iteration.
                        using var principal = member;
                        var user = member as UserPrincipal;
                        // Skips principals that are not users, such as groups, and users whose
                        // Enabled flag is null or false.
                        if (user != null && user.Enabled.HasValue && user.Enabled.Value)
                        {
                            // A null attribute concatenates as empty text, so a user with no phone
                            // number still yields a record ending in " | ".
                            String record = user.SamAccountName + " | " +
                            user.GivenName + " | " +
                            user.Surname + " | " +
                            user.EmailAddress + " | " +
                            user.VoiceTelephoneNumber;

                            Console.WriteLine(record);
                            logger.Log("INFO", "User Found: " + record);
                        }
                    }

                    return ReturnValue.UsersFound;
                }
                else
                {
                    return ReturnValue.GroupNotFound;
                }
            }
        }

        public ReturnValue ValidateCredentials(string domain, string groupname, string username, string password)
        {
            string adUsername = Environment.GetEnvironmentVariable("VP_AD_USERNAME");
            string adPassword = Environment.GetEnvironmentVariable("VP_AD_PASSWORD");

            using (var principalContext = new PrincipalContext(ContextType.Domain, domain, adUsername, adPassword))
            {
                var userPrincipal = UserPrincipal.FindByIdentity(principalContext, IdentityType.SamAccountName, username);
                // Both lookups run before any check, but a missing group is reported only after
                // the user has been found.
                var groupPrincipal = GroupPrincipal.FindByIdentity(principalContext, groupname);


                if (userPrincipal != null)
                {
                    if (groupPrincipal != null)
                    {
                        // The password is tested last, so a user outside the group or a disabled
                        // user gets WrongSecurityGroup or UserNotEnabled without the password ever
                        // being sent to the domain.
                        if (userPrincipal.IsMemberOf(groupPrincipal))
                        {
                            if (userPrincipal.Enabled.HasValue && userPrincipal.Enabled.Value)
                            {
                                bool res = principalContext.ValidateCredentials(username, password);
                                if (res == true)
                                    return ReturnValue.ValidAuth;
                                else
                                    return ReturnValue.InvalidAuth;
                            }
                            else
                            {
                                return ReturnValue.UserNotEnabled;
                            }
                        }
                        else
                        {
                            return ReturnValue.WrongSecurityGroup;
                        }
                    }
                    else
                    {
                        return ReturnValue.GroupNotFound;
                    }
                }
                else
                {
                    return ReturnValue.InvalidUser;
                }
            }
        }




    }
}
