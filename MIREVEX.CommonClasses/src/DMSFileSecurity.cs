using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Opens files the program writes to every user of the machine, so that lists and sessions
    /// saved by one user can be changed by another.
    /// </summary>
    public static class DMSFileSecurity
    {
        #region Public Members

        /// <summary>
        /// Grants the built-in Users group full control of the file (Windows ACLs; throws where the
        /// file system has none).
        /// </summary>
        public static void AddFileSecurityAllUsers(string fileName)
        {
            SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            FileSecurity security = File.GetAccessControl(fileName);
            security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl, AccessControlType.Allow));
            File.SetAccessControl(fileName, security);
        }

        /// <summary>
        /// Grants the built-in Users group full control of the folder and of what is created in it
        /// (Windows ACLs; throws where the file system has none).
        /// </summary>
        public static void AddDirectorySecurityAllUsers(string directoryName)
        {
            SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
            DirectorySecurity security = Directory.GetAccessControl(directoryName);
            security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            Directory.SetAccessControl(directoryName, security);
        }

        #endregion
    }
}
