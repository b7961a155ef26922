/*
 * Event argument types for shell and file-system change notifications. ShellChangeEventArgs
 * carries raw shell change flags with two item ID list pointers. FileSystemEventArgs describes one
 * changed file or folder by change type, path and pointer, and RenameEventArgs adds the previous
 * path.
 */
using System;
using System.IO;
using BELBELIO.Common;

namespace QuareLin
{
    internal class ShellChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The pointers are stored as given; this class neither copies nor frees them.
        /// </summary>
        internal ShellChangeEventArgs(ShellAPI.SHCNE changes, IntPtr pidl1, IntPtr pidl2)
        {
            Changes = changes;
            PIDL1 = pidl1;
            PIDL2 = pidl2;
        }

        public ShellAPI.SHCNE Changes { get; private set; }
        public IntPtr PIDL1 { get; private set; }
        public IntPtr PIDL2 { get; private set; }
    }

    public class FileSystemEventArgs : EventArgs
    {
        public FileSystemEventArgs(WatcherChangeTypes changeType, Boolean isFolder, IntPtr pidl, String fullPath)
        {
            ChangeType = changeType;
            IsFolder = isFolder;
            PIDL = pidl;
            FullPath = fullPath;
        }

        /// <summary>
        /// Lets subclasses start empty and fill in values through the protected setters.
        /// </summary>
        protected FileSystemEventArgs()
        { }

        public WatcherChangeTypes ChangeType { get; protected set; }
        public virtual String FullPath { get; protected set; }
        /// <summary>
        /// Derived from FullPath on every read: "C:\a\b.txt" gives "b.txt", and a path ending in a
        /// separator gives an empty string.
        /// </summary>
        public virtual String Name
        {
            get
            {
                return System.IO.Path.GetFileName(FullPath);
            }
        }
        public virtual IntPtr PIDL { get; protected set; }
        public virtual Boolean IsFolder { get; protected set; }
    }

    public class RenameEventArgs : FileSystemEventArgs
    {
        public RenameEventArgs(WatcherChangeTypes changeType, Boolean isFolder, IntPtr pidl, String fullPath, String oldFullPath)
            : base(changeType, isFolder, pidl, fullPath)
        {
            OldFullPath = oldFullPath;
        }

        public virtual String OldFullPath { get; protected set; }
        /// <summary>
        /// Derived from OldFullPath in the same way that Name is derived from FullPath.
        /// </summary>
        public virtual String OldName
        {
            get
            {
                return System.IO.Path.GetFileName(OldFullPath);
            }
        }
    }

}
