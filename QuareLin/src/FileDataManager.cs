/*
 * Keeps track of remote items handed to the shell through drag-and-drop or the clipboard, so that
 * a file that later appears on disk can be traced back to its item. Building a virtual data object
 * registers each item under its temporary file name in one shared dictionary. CreatedFileDataCheck
 * and PasteFileDataCheck then look up a path by its file name alone and remove the entry.
 * PasteFileData only reads the entry. One instance is shared through the static instance property.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using QuareLin.Model;
using BELBELIO.Common;
using BELBELIO.Net;
using Newtonsoft.Json;

namespace QuareLin
{
    public class FileDataManager
    {
        private static FileDataManager _instance;
        public static FileDataManager instance
        {
            get 
            {
                if (_instance == null)
                {
                    _instance = new FileDataManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// The key is the temporary file name only, not a full path, so two items with the same
        /// name share one entry and the later registration replaces the earlier one.
        /// </summary>
        private Dictionary<string, RemoteItem> _virFileDataDictionary = new Dictionary<string, RemoteItem>();
        /// <summary>
        /// CreatedFileDataCheck calls this with the matched item and the full created path; if it
        /// is left unset, matches are removed without notice.
        /// </summary>
        public Action<RemoteItem, string> fileCreatedHandler;

        /// <summary>
        /// Registers every item under its temporary file name and describes each one as a virtual
        /// file of that name, with descriptors in the same order as the item list.
        /// </summary>
        private VirtualFileDataObject GenerateVirtualFileDataObject(List<RemoteItem> items) 
        {
          
            var fileDescriptors = items.Select(item =>
            {
                var name = item.temporaryFileName;

                if(_virFileDataDictionary.ContainsKey(name))
                {
                    _virFileDataDictionary[name] = item;
                }
                else
                {
                    _virFileDataDictionary.Add(name, item);
                }


                return new VirtualFileDataObject.FileDescriptor
                {
                    Name = name,
                    StreamContents = stream =>
                    {

                    }
                };
            }).ToArray();

            VirtualFileDataObject dataObject = new VirtualFileDataObject(null, delegate (VirtualFileDataObject requestObj) 
            {

            });

            dataObject.SetData(fileDescriptors);
            dataObject.IsAsynchronous = false;

            return dataObject;
        }

        public void SetVirtualDragData(DependencyObject dragObject, List<RemoteItem> items, DragDropEffects allowedEffects, BrowseLocation location) 
        {
            // Only an exact Copy or Move value picks an operation code; None or combined flags
            // such as Copy|Move leave it at 0.
            byte fileOperation = 0;
            if (System.Windows.DragDropEffects.Copy == allowedEffects)
            {
                fileOperation = 5;
            }
            else if (System.Windows.DragDropEffects.Move == allowedEffects)
            {
                fileOperation = 2;
            }

            string[] filePaths = items.Select(item =>
            {
                return item.temporaryFileName;
            }).ToArray();

            DataObject dataObject = new DataObject();
            // These four bytes become the "Preferred DropEffect" data: the operation code in the
            // first byte, the browse location cast to a byte in the second, and zeros after.
            byte[] dropEffect = new byte[] { fileOperation, (byte)location, 0x00, 0x00 };
            MemoryStream dropEffectStream = new MemoryStream();
            dropEffectStream.Write(dropEffect, 0, dropEffect.Length);
            dataObject.SetData(DataFormats.FileDrop, filePaths);
            dataObject.SetData("Preferred DropEffect", dropEffectStream);
            // The file-drop list is placed on the clipboard first; the items are registered in the
            // dictionary only afterwards, just before DoDragDrop starts.
            Clipboard.SetDataObject(dataObject);

            VirtualFileDataObject virtualFileData = GenerateVirtualFileDataObject(items);
            VirtualFileDataObject.DoDragDrop(dragObject, virtualFileData, allowedEffects);

        }

        public void SetVirtualClipbardData(List<RemoteItem> items, DragDropEffects allowedEffects, BrowseLocation location)
        {
            VirtualFileDataObject virtualFileData = GenerateVirtualFileDataObject(items);

            // The virtual object itself goes onto the clipboard and carries the allowed effects as
            // its preferred drop effect.
            virtualFileData.PreferredDropEffect = allowedEffects;
            Clipboard.SetDataObject(virtualFileData);

            byte fileOperation = 0;
            if (System.Windows.DragDropEffects.Copy == allowedEffects)
            {
                fileOperation = 5;
            }
            else if (System.Windows.DragDropEffects.Move == allowedEffects)
            {
                fileOperation = 2;
            }

            string[] filePaths = items.Select(item =>
            {
                return item.temporaryFileName;
            }).ToArray();

            DataObject dataObject = new DataObject();
            byte[] dropEffect = new byte[] { fileOperation, 0x00, 0x00, 0x00 };
            MemoryStream dropEffectStream = new MemoryStream();
            dropEffectStream.Write(dropEffect, 0, dropEffect.Length);
            dataObject.SetData(DataFormats.FileDrop, filePaths);
            dataObject.SetData("Preferred DropEffect", dropEffectStream);
        }

        /// <summary>
        /// Consumes the entry, so a second file with the same name is not matched until the item is
        /// registered again; for example, "C:\x\a.txt" and "D:\a.txt" both look up "a.txt".
        /// </summary>
        public void CreatedFileDataCheck(string path) 
        {
            var name = System.IO.Path.GetFileName(path);

            if (_virFileDataDictionary.ContainsKey(name))
            {
                var item = _virFileDataDictionary[name];
                _virFileDataDictionary.Remove(name);

                if (fileCreatedHandler != null) fileCreatedHandler(item, path);
            }
        }

        /// <summary>
        /// Uses the same lookup and removal as CreatedFileDataCheck but returns the item instead of
        /// passing it to the handler, and returns null for an unknown name.
        /// </summary>
        public RemoteItem PasteFileDataCheck(string path)
        {
            var name = System.IO.Path.GetFileName(path);

            if (_virFileDataDictionary.ContainsKey(name))
            {
                var item = _virFileDataDictionary[name];
                _virFileDataDictionary.Remove(name);
                return item;
            }

            return null;
        }

        /// <summary>
        /// Reads without removing, so repeated calls for the same name return the same item.
        /// </summary>
        public RemoteItem PasteFileData(string path)
        {
            var name = System.IO.Path.GetFileName(path);

            if (_virFileDataDictionary.ContainsKey(name))
            {
                return _virFileDataDictionary[name];
            }

            return null;
        }
    }
}
