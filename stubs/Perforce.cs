// Stand-in for the outside RSG.SourceControl.Perforce library, which no registry serves: a
// workspace folder with no server behind it. It keeps no history, so "sync" fetches nothing,
// and it keeps the files opened for edit in the P4 object.
using System;
using System.Collections.Generic;
using System.IO;

namespace RSG.SourceControl.Perforce
{
    /// <summary>
    /// The action a file is opened for.
    /// </summary>
    public enum FileAction
    {
        None,
        Edit
    }

    /// <summary>
    /// A Perforce connection on one workspace folder.
    /// </summary>
    public class P4
    {
        private readonly HashSet<string> OpenedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public P4(string WorkspaceRoot)
        {
            this.WorkspaceRoot = WorkspaceRoot;
        }

        /// <summary>
        /// The folder that the workspace maps.
        /// </summary>
        public string WorkspaceRoot { get; private set; }

        /// <summary>
        /// The connection holds while the workspace folder exists.
        /// </summary>
        public bool IsValidConnection(bool CheckLogin, bool CheckClient)
        {
            return Directory.Exists(WorkspaceRoot);
        }

        /// <summary>
        /// Runs a command on the files given: "sync" (nothing to fetch), "edit" and
        /// "revert" (the workspace copy stays as it is).
        /// </summary>
        public void Run(string Command, string[] Args)
        {
            switch (Command)
            {
                case "sync":
                    break;
                case "edit":
                    if (IsInWorkspace(Args[0]))
                    {
                        OpenedFiles.Add(Normalize(Args[0]));
                    }
                    break;
                case "revert":
                    OpenedFiles.Remove(Normalize(Args[0]));
                    break;
                default:
                    throw new NotSupportedException(String.Format("The command '{0}' is not supported.", Command));
            }
        }

        internal bool IsOpened(string FilePath)
        {
            return OpenedFiles.Contains(Normalize(FilePath));
        }

        internal bool IsInWorkspace(string FilePath)
        {
            return Normalize(FilePath).StartsWith(Normalize(WorkspaceRoot), StringComparison.OrdinalIgnoreCase) && File.Exists(FilePath);
        }

        /// <summary>
        /// One separator for paths that mix backslashes and slashes.
        /// </summary>
        private static string Normalize(string FilePath)
        {
            return FilePath.Replace('\\', '/');
        }
    }

    /// <summary>
    /// The state of one file in the workspace.
    /// </summary>
    public class FileState
    {
        public FileState(P4 Connection, string FilePath)
        {
            OpenAction = Connection.IsOpened(FilePath) ? FileAction.Edit : FileAction.None;
            HeadChange = Connection.IsInWorkspace(FilePath) ? 1 : 0;
        }

        public FileAction OpenAction { get; private set; }

        /// <summary>
        /// 1 for a file in the workspace, 0 for one that is not: no history is kept.
        /// </summary>
        public int HeadChange { get; private set; }
    }
}
