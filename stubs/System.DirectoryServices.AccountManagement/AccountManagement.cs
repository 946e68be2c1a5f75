// Stand-in for the System.DirectoryServices.AccountManagement library and for the domain
// controller it talks to, which can't be had here. It holds only the members the domain tool
// calls. A domain is the file <domain>.txt in the folder named by AD_STANDIN_DIR, one principal a
// line, fields split by '|'; blank lines and lines starting with '#' are skipped:
//   user|samAccountName|givenName|surname|email|phone|enabled|password  (enabled: true, false or empty)
//   group|name|member,member,...                                        (users' or groups' names)
// Names match without regard to case, passwords exactly. The service account is not checked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain
    }

    public enum IdentityType
    {
        SamAccountName
    }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message)
        {
        }
    }

    public class PrincipalContext : IDisposable
    {
        internal Dictionary<string, Principal> Principals = new Dictionary<string, Principal>(StringComparer.OrdinalIgnoreCase);

        public PrincipalContext(ContextType contextType, string name, string userName, string password)
        {
            string file = Path.Combine(Environment.GetEnvironmentVariable("AD_STANDIN_DIR") ?? "", name + ".txt");
            if (!File.Exists(file))
            {
                throw new PrincipalServerDownException("The server could not be contacted: " + name);
            }

            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                {
                    continue;
                }

                string[] fields = line.Split('|');
                Principal principal;
                if (fields[0] == "group")
                {
                    principal = new GroupPrincipal { MemberNames = fields[2].Split(',', StringSplitOptions.RemoveEmptyEntries) };
                }
                else
                {
                    principal = new UserPrincipal
                    {
                        GivenName = fields[2],
                        Surname = fields[3],
                        EmailAddress = fields[4],
                        VoiceTelephoneNumber = fields[5],
                        Enabled = fields[6] == "" ? null : bool.Parse(fields[6]),
                        Password = fields[7]
                    };
                }
                principal.SamAccountName = fields[1];
                principal.Context = this;
                Principals[fields[1]] = principal;
            }
        }

        public bool ValidateCredentials(string userName, string password)
        {
            var user = Principal.Find(this, userName) as UserPrincipal;
            return user != null && user.Password == password;
        }

        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        internal PrincipalContext Context;

        public string SamAccountName { get; internal set; }

        public void Dispose()
        {
        }

        internal static Principal Find(PrincipalContext context, string name)
        {
            Principal principal;
            return context.Principals.TryGetValue(name, out principal) ? principal : null;
        }
    }

    public class UserPrincipal : Principal
    {
        internal string Password;

        public bool? Enabled { get; internal set; }
        public string GivenName { get; internal set; }
        public string Surname { get; internal set; }
        public string EmailAddress { get; internal set; }
        public string VoiceTelephoneNumber { get; internal set; }

        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            return Find(context, identityValue) as UserPrincipal;
        }

        // Direct membership only.
        public bool IsMemberOf(GroupPrincipal group)
        {
            return group.MemberNames.Contains(SamAccountName, StringComparer.OrdinalIgnoreCase);
        }
    }

    public class PrincipalSearchResult<T> : List<T>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class GroupPrincipal : Principal
    {
        internal string[] MemberNames;

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return Find(context, identityValue) as GroupPrincipal;
        }

        // With recursive, the members of each member group follow in turn; each principal is
        // given once, even where groups nest in a loop.
        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            var members = new PrincipalSearchResult<Principal>();
            var groups = new List<GroupPrincipal> { this };
            for (int i = 0; i < groups.Count; i++)
            {
                foreach (string name in groups[i].MemberNames)
                {
                    Principal member = Find(Context, name);
                    if (member != null && !members.Contains(member))
                    {
                        members.Add(member);
                        if (recursive && member is GroupPrincipal)
                        {
                            groups.Add((GroupPrincipal)member);
                        }
                    }
                }
            }
            return members;
        }
    }
}
