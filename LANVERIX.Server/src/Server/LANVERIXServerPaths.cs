/*
 * Resolves the server's settings folder under the machine-wide application data folder, and one
 * subfolder per account beneath it, creating each folder the first time it is asked for. A folder
 * created here grants everyone read-and-execute rights; a folder that already exists is returned
 * with its rights untouched.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace LANVERIX.Server {
    public static class LANVERIXServerPaths {
        public static string BaseSettings {
            get {
                return CreateIfMissing(Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "GarriRo", "LicenseManagerServer"));
            }
        }

        /// <summary>
        /// The folder name is accountId.ToString(), and reading BaseSettings first also creates the
        /// parent folder if it is missing.
        /// </summary>
        public static string AccountData(object accountId) {
            return CreateIfMissing(Path.Combine(
                BaseSettings, accountId.ToString()));
        }

        static string CreateIfMissing(string path) {
            if (!Directory.Exists(path)) {
                Directory.CreateDirectory(path);
                try {
                    var sec = Directory.GetAccessControl(path);
                    // With both inherit flags and NoPropagateInherit, the rule reaches the
                    // folder's direct files and subfolders but not deeper levels.
                    var accessrule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.ReadAndExecute, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow);
                    sec.AddAccessRule(accessrule);
                    Directory.SetAccessControl(path, sec);
                } catch (PlatformNotSupportedException) {
                    // No Windows ACLs here (Mono): the folder keeps the rights it was made with.
                }
            }
            return path;
        }
    }
}
