/*
 * Runs in the background to copy changed profile and command (gesture) files from a source folder
 * into update files under a target folder. Execute first seeds the reply with empty paths, Replace
 * modes and the caller's last hashes, then tries the profile and then the command. Each update
 * hashes its source with SHA-256 and acts only when that hash differs from the last one and the
 * file loads with at least one entry. Only then does it write the update file and fill in its
 * path, mode and new hash. Errors are swallowed, and any output path already chosen is deleted.
 */
using DataApp.Shared.Engine.Constant;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WPFGUI.Command.GestureStorage;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DataCompare.WPFGUI.Tasks
{
    public class TaskResourceUpdate : IAsynAction<ResourceUpdateMessage, ResourceUpdateReply>
    {
        public TaskResourceUpdate()
        {
        }

        public void Initialise(Monitor<ResourceUpdateMessage, ResourceUpdateReply> monitor)
        {
        }

        public void Execute(Monitor<ResourceUpdateMessage, ResourceUpdateReply> monitor)
        {
            // Seeding with the last hashes means a skipped or failed update hands back the same
            // hash, so the next run compares against it again.
            monitor.Result = new ResourceUpdateReply
            {
                ProfileUpdate = string.Empty,
                ProfileMode = ImportMergeMode.Replace,
                ProfileHash = monitor.Parameter.ProfileLastHash,
                CommandUpdate = string.Empty,
                CommandMode = ImportMergeMode.Replace,
                CommandHash = monitor.Parameter.CommandLastHash
            };

            // The two updates are independent: the command update still runs when the profile
            // update returns false.
            UpdateProfile(monitor);
            UpdateCommand(monitor);
        }

        public void Abandon()
        {
        }

        public bool UpdateProfile(Monitor<ResourceUpdateMessage, ResourceUpdateReply> monitor)
        {
            // A missing profile name, source or target path leaves the reply at its seeded values.
            if (string.IsNullOrEmpty(monitor.Parameter.ProfileName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(monitor.Parameter.SourcePath))
            {
                return false;
            }

            if (string.IsNullOrEmpty(monitor.Parameter.TargetPath))
            {
                return false;
            }
            // Stays empty until the output path is chosen, so an error before then makes
            // DeleteFile do nothing.
            string strOutFile = string.Empty;

            try
            {
                string strSourceFile = Path.Combine(monitor.Parameter.SourcePath, monitor.Parameter.ProfileName);

                if (File.Exists(strSourceFile))
                {
                    string strHash = CalculateFileHash(strSourceFile);

                    // An empty hash means the file could not be read, and that is treated as
                    // nothing to update.
                    if (!string.IsNullOrEmpty(strHash) && !string.Equals(strHash, monitor.Parameter.ProfileLastHash))
                    {
                        var dataProfileCollection = DataProfileCollection.FromFile(strSourceFile);

                        // A file that loads with no profiles is not written out.
                        if (dataProfileCollection.Count > 0)
                        {
                            // The output path is assigned before writing, so if ToFile throws, the
                            // catch can remove the partial file.
                            strOutFile = FilePath.Profiles_GetUpdatePath(monitor.Parameter.TargetPath);
                            DataProfileCollection.ToFile(dataProfileCollection, strOutFile, false);

                            // Reply fields change only here, after a successful write.
                            monitor.Result.ProfileUpdate = strOutFile;
                            monitor.Result.ProfileMode = monitor.Parameter.ProfileMode;
                            monitor.Result.ProfileHash = strHash;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                // Removes any output written before the error, and the method then returns false.
                DeleteFile(strOutFile);
            }
            return false;
        }
        public bool UpdateCommand(Monitor<ResourceUpdateMessage, ResourceUpdateReply> monitor)
        {
            if (string.IsNullOrEmpty(monitor.Parameter.CommandName))
            {
                return false;
            }

            if (string.IsNullOrEmpty(monitor.Parameter.SourcePath))
            {
                return false;
            }

            if (string.IsNullOrEmpty(monitor.Parameter.TargetPath))
            {
                return false;
            }
            string strOutFile = string.Empty;

            try
            {
                string strSourceFile = Path.Combine(monitor.Parameter.SourcePath, monitor.Parameter.CommandName);

                if (File.Exists(strSourceFile))
                {
                    string strHash = CalculateFileHash(strSourceFile);

                    // Same rules as the profile update, against the command name and its last
                    // hash.
                    if (!string.IsNullOrEmpty(strHash) && !string.Equals(strHash, monitor.Parameter.CommandLastHash))
                    {
                        var gestureItemSet = GestureItemSet.FromFile(strSourceFile);

                        // An empty gesture set produces no update file.
                        if (gestureItemSet.Count > 0)
                        {
                            strOutFile = FilePath.Gestures_GetUpdatePath(monitor.Parameter.TargetPath);
                            GestureItemSet.ToFile(gestureItemSet, strOutFile, false);

                            monitor.Result.CommandUpdate = strOutFile;
                            monitor.Result.CommandMode = monitor.Parameter.CommandMode;
                            monitor.Result.CommandHash = strHash;
                            return true;
                        }
                    }
                }
            }
            catch
            {
                DeleteFile(strOutFile);
            }
            return false;
        }
        /// <summary>
        /// Returns the SHA-256 of the file as lowercase hex, 64 characters for the 32-byte digest,
        /// or an empty string if the file cannot be opened or read.
        /// </summary>
        private string CalculateFileHash(string fileName)
        {
            try
            {
                // Opens read-only and lets other readers share the file, with a sequential-scan
                // hint for the single pass.
                using (System.IO.Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read, 1024, FileOptions.SequentialScan))
                {
                    using (SHA256 sha256 = SHA256.Create())
                    {
                        var hash = sha256.ComputeHash(stream);
                        StringBuilder sb = new StringBuilder(hash.Length * 2);

                        foreach (byte b in hash)
                        {
                            // Two digits per byte, so a byte of 10 becomes "0a" and a byte of 255
                            // becomes "ff".
                            sb.AppendFormat("{0:x2}", b);
                        }
                        return sb.ToString();
                    }
                }
            }
            catch { }
            return string.Empty;
        }

        /// <summary>
        /// Ignores an empty path and any error from the delete.
        /// </summary>
        private void DeleteFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            try
            {
                File.Delete(filePath);
            }
            catch { }
        }
    }
}
