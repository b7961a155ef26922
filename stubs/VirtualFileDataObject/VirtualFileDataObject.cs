// Stand-in for the VirtualFileDataObject library, which is not served here. It is written from
// QuareLin's calls only (FileDataManager.cs) and has just the members those calls use. Instead of
// offering virtual files through OLE streams, it writes them to a temporary folder when they are
// first asked for and offers those files as a plain file drop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace BELBELIO.Common
{
    /// <summary>
    /// A WPF data object (System.Windows.IDataObject, so Clipboard.SetDataObject and
    /// DragDrop.DoDragDrop take it) whose files are written only when a drop target or a paste
    /// asks for them. The first request for the file drop calls the start action, writes every
    /// FileDescriptor's StreamContents to a file in a new temporary folder, calls the end action,
    /// and answers with those paths; later requests get the same paths.
    /// </summary>
    public class VirtualFileDataObject : IDataObject
    {
        private const string PreferredDropEffectFormat = "Preferred DropEffect";

        /// <summary>
        /// One file to offer: its name (may hold sub folders, separated by '\') and the code that
        /// writes its contents to the stream it is given.
        /// </summary>
        public class FileDescriptor
        {
            public string Name { get; set; }

            public Action<Stream> StreamContents { get; set; }
        }

        private readonly Action<VirtualFileDataObject> _startAction;
        private readonly Action<VirtualFileDataObject> _endAction;
        private readonly DataObject _otherData = new DataObject();
        private List<FileDescriptor> _fileDescriptors = new List<FileDescriptor>();
        private string[] _writtenPaths;

        /// <param name="startAction">Called before the files are written; may be null.</param>
        /// <param name="endAction">Called after the files are written, also when writing fails; may be null.</param>
        public VirtualFileDataObject(Action<VirtualFileDataObject> startAction, Action<VirtualFileDataObject> endAction)
        {
            _startAction = startAction;
            _endAction = endAction;
        }

        /// <summary>
        /// Kept for the caller. The files are always written on the thread that asks for them
        /// (the UI thread for drag and drop and for paste), so they are complete when the target
        /// reads them.
        /// </summary>
        public bool IsAsynchronous { get; set; }

        /// <summary>
        /// Offered as "Preferred DropEffect" (a 4-byte DWORD) unless None; Move lets the shell
        /// treat a paste as a cut.
        /// </summary>
        public DragDropEffects PreferredDropEffect { get; set; } = DragDropEffects.None;

        /// <summary>
        /// Replaces the files to offer. Files already written stay offered.
        /// </summary>
        public void SetData(IEnumerable<FileDescriptor> fileDescriptors)
        {
            _fileDescriptors = fileDescriptors == null ? new List<FileDescriptor>() : fileDescriptors.ToList();
        }

        /// <summary>
        /// Starts a drag with this object and returns the effect the target chose.
        /// </summary>
        public static DragDropEffects DoDragDrop(DependencyObject dragSource, VirtualFileDataObject dataObject, DragDropEffects allowedEffects)
        {
            return DragDrop.DoDragDrop(dragSource, dataObject, allowedEffects);
        }

        private string[] WriteFiles()
        {
            if (_writtenPaths != null)
            {
                return _writtenPaths;
            }

            string folder = Path.Combine(Path.GetTempPath(), "VirtualFileDataObject", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            _startAction?.Invoke(this);
            try
            {
                // The drop list names each top-level entry once: "a\b.txt" and "a\c.txt" give "a".
                List<string> topLevel = new List<string>();
                foreach (FileDescriptor descriptor in _fileDescriptors)
                {
                    string relative = SafeRelativePath(descriptor.Name);
                    string path = Path.Combine(folder, relative);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        descriptor.StreamContents?.Invoke(stream);
                    }

                    string first = Path.Combine(folder, relative.Split(Path.DirectorySeparatorChar)[0]);
                    if (!topLevel.Contains(first))
                    {
                        topLevel.Add(first);
                    }
                }
                _writtenPaths = topLevel.ToArray();
            }
            finally
            {
                _endAction?.Invoke(this);
            }
            return _writtenPaths;
        }

        /// <summary>
        /// Keeps the name inside the temporary folder: drops empty, "." and ".." parts and
        /// replaces characters a file name cannot hold.
        /// </summary>
        private static string SafeRelativePath(string name)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            string[] parts = (name ?? "").Split('\\', '/')
                .Select(part => new string(part.Select(c => invalid.Contains(c) ? '_' : c).ToArray()).Trim())
                .Where(part => part.Length > 0 && part != "." && part != "..")
                .ToArray();
            return parts.Length == 0 ? "file" : Path.Combine(parts);
        }

        private bool OffersDropEffect
        {
            get { return PreferredDropEffect != DragDropEffects.None; }
        }

        #region IDataObject

        public object GetData(string format)
        {
            return GetData(format, true);
        }

        public object GetData(Type format)
        {
            return GetData(format.FullName, true);
        }

        public object GetData(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop)
            {
                return WriteFiles();
            }
            if (format == PreferredDropEffectFormat && OffersDropEffect)
            {
                return new MemoryStream(BitConverter.GetBytes((int)PreferredDropEffect));
            }
            return _otherData.GetData(format, autoConvert);
        }

        public bool GetDataPresent(string format)
        {
            return GetDataPresent(format, true);
        }

        public bool GetDataPresent(Type format)
        {
            return GetDataPresent(format.FullName, true);
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop)
            {
                return true;
            }
            if (format == PreferredDropEffectFormat && OffersDropEffect)
            {
                return true;
            }
            return _otherData.GetDataPresent(format, autoConvert);
        }

        public string[] GetFormats()
        {
            return GetFormats(true);
        }

        public string[] GetFormats(bool autoConvert)
        {
            List<string> formats = new List<string> { DataFormats.FileDrop };
            if (OffersDropEffect)
            {
                formats.Add(PreferredDropEffectFormat);
            }
            formats.AddRange(_otherData.GetFormats(autoConvert).Where(format => !formats.Contains(format)));
            return formats.ToArray();
        }

        // Other data set on the object (by a drop target or a drag helper) is kept beside the files.

        void IDataObject.SetData(object data)
        {
            _otherData.SetData(data);
        }

        public void SetData(string format, object data)
        {
            _otherData.SetData(format, data);
        }

        public void SetData(Type format, object data)
        {
            _otherData.SetData(format, data);
        }

        public void SetData(string format, object data, bool autoConvert)
        {
            _otherData.SetData(format, data, autoConvert);
        }

        #endregion
    }
}
