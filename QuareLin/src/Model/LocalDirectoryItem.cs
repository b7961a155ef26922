/*
 * Wraps a shell folder (the desktop, a drive, a library entry or an ordinary directory) as a
 * browsable item whose children are listed through the Windows shell COM interfaces. Each
 * constructor resolves an absolute PIDL and binds an IShellFolder. The load methods then enumerate
 * child PIDLs and turn each one into a LocalDirectoryItem or LocalFileItem through
 * addSubItemFromPIDL. Loaded directories are indexed in the shared directory dictionary and drive
 * roots in driveItemMap, so the sub-item handlers can later find, replace or remove them by path.
 * Those handlers act only in directory-only mode and only once a load has set subDirectoryLoaded.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.ComTypes;
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Web;
using BELBELIO.Common;

namespace QuareLin.Model
{
	public class LocalDirectoryItem : LocalItem
	{
    	/// <summary>
    	/// Filled only by loadFolderSubItems, which walks the whole subtree; it is kept apart from
    	/// the Items collection that the other loaders fill.
    	/// </summary>
    	public List<LocalItem> children { get; set; } = new List<LocalItem>();

		/// <summary>
		/// Registers this item for its drive root when it is directory-only and its path ends in a
		/// colon and backslash, such as C:\. An existing entry for the same root is replaced, so
		/// the most recently built item wins. Any exception is ignored.
		/// </summary>
		public void checkDrive()
		{
		    try
		    {
		        if (directoryOnly && getPath().EndsWith(":\\"))
		        {
		            var driveInfo = new DriveInfo(getPath());
		            if (driveInfo != null)
		            {
		                if (driveItemMap.ContainsKey(getPath()))
		                    driveItemMap.Remove(getPath());
		                driveItemMap.Add(getPath(), this);
		            }
		        }
		    }
		    catch (Exception e)
		    {
		    }
		}

		private object lockObject = new object();
	    /// <summary>
	    /// Builds a folder from a file-system path by binding through rootShell, which the desktop
	    /// constructor obtains. The bind's HRESULT is checked only after the result is wrapped and
	    /// checkDrive has run.
	    /// </summary>
	    public LocalDirectoryItem(string path, BrowseLocation browseLocation, DisplayType displayType = DisplayType.LargeIcon, bool isHidden = false, LocalItem parent = null) :
			base(LocalItem.PIDLFromPath(path, null), browseLocation, displayType, isHidden, parent)
		{
			pIDL = LocalItem.PIDLFromPath(path, null);
			// relPIDL points at the last item ID inside the absolute PIDL; it is not a separate
			// allocation.
			relPIDL = ILFindLastID(pIDL);
			loadFileInfo();
			
			IntPtr ppv = IntPtr.Zero;
			int hr = rootShell.BindToObject(pIDL, IntPtr.Zero, ref ShellAPI.IID_IShellFolder2, ref ppv);
			
			shellFolder = (ShellAPI.IShellFolder)Marshal.GetTypedObjectForIUnknown(ppv, typeof(ShellAPI.IShellFolder));
			
			checkDrive();

			if (hr != 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
		}

		// It is also used to generate the desktop.
		public LocalDirectoryItem(IntPtr pIDL, BrowseLocation browseLocation, bool directoryOnly, DisplayType displayType = DisplayType.LargeIcon, bool isHidden = false, LocalItem parent = null) :
			base(pIDL, browseLocation, displayType, isHidden, parent)
		{
			this.Items = new ObservableCollection<BELBELIOItem>();
			this.directoryOnly = directoryOnly;
			int hr;

			// With no parent the item is the desktop. It becomes rootShell, takes its PIDL from
			// CSIDL_DESKTOP, is indexed, and is locked against rename, move and copy.
			if (parent == null) // desktop
			{
				hr = ShellAPI.SHGetDesktopFolder(ref rootShell);
				shellFolder = rootShell;
				if (hr != 0)
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				hr = ShellAPI.SHGetSpecialFolderLocation(IntPtr.Zero, ShellAPI.CSIDL.CSIDL_DESKTOP, ref this.pIDL);
				relPIDL = ILFindLastID(this.pIDL);
				if (hr != 0)
				{
					Marshal.ThrowExceptionForHR(hr);
				}
				loadFileInfo();

				addDirectoryDict(this);
				checkDrive();

				canRename = false;
				canMove = false;
				canCopy = false;
				return;
			}

			// A library child is first combined under the library PIDL only to read its real path.
			// It is then re-addressed by a PIDL built from that path, so the item refers to the
			// underlying folder. Such items cannot be renamed, moved or copied.
			if (IsLibraryItem(parent.getPath()))
			{
				this.pIDL = ShellAPI.ILCombine(parent.getPIDL(), pIDL);
				relPIDL = ILFindLastID(pIDL);

				var path = getPath();
				this.pIDL = LocalItem.PIDLFromPath(path, null);
				relPIDL = ILFindLastID(this.pIDL);
				
				canRename = false;
				canMove = false;
				canCopy = false;
			}
			else
			{
				this.pIDL = ShellAPI.ILCombine(parent.getPIDL(), pIDL);
				relPIDL = ILFindLastID(this.pIDL);
			}
			loadFileInfo();
			
			IntPtr ppv = IntPtr.Zero;
			// Binds the relative PIDL against the parent's folder. If no interface comes back, the
			// constructor returns without wrapping a folder or checking the HRESULT, so the item
			// is still constructed.
			hr = parent.getShellFolder().BindToObject(pIDL, IntPtr.Zero, ref ShellAPI.IID_IShellFolder2, ref ppv);
			if (ppv == IntPtr.Zero)
			{
				return;
			}
			shellFolder = (ShellAPI.IShellFolder)Marshal.GetTypedObjectForIUnknown(ppv, typeof(ShellAPI.IShellFolder));
			
			checkDrive();

			if (hr != 0)
			{
				Marshal.ThrowExceptionForHR(hr);
			}
		}
	    
		public override bool isDirectory()
		{
			return true;
		}

		/// <summary>
		/// Rebuilds Items depth levels deep. New children are appended and reloaded with depth - 1,
		/// and only then are the first prevCount entries, the old ones, removed, so the list is
		/// never empty mid-refresh. Depth 2 reloads children and grandchildren; a negative depth
		/// never reaches 0, so recursion stops only at folders with no subfolders.
		/// </summary>
		public void reloadSubItem(int depth)
		{
			if (!directoryOnly)
			    return;

			if( depth == 0)
				return;
				
			var subItems = loadSubFolder(directoryOnly, DisplayType.LargeIcon);
			var prevCount = Items.Count;
			foreach (BELBELIOItem item in subItems)
			{
				Items.Add(item);
				(item as LocalDirectoryItem).reloadSubItem(depth - 1);
			}

			for (var i = 0; i < prevCount; ++i)
				Items.RemoveAt(0);
		}

		/// <summary>
		/// Directory-only lists follow the shared LocalItem.sortType and isSortAsc; all other lists
		/// sort by name, ascending.
		/// </summary>
		public void SortItems(ObservableCollection<BELBELIOItem> items)
		{
			bool isDirectoryOnly = directoryOnly;
			items.Sort((a, b) =>
			{
				return isDirectoryOnly ? a.CompareTo(b, LocalItem.sortType, LocalItem.isSortAsc) : a.CompareTo(b, SortType.NAME, true);
			});
		}

		/// <summary>
		/// Adds the child at path, but only for a directory-only item whose children are already
		/// loaded, and only if the path still exists. The child is found by enumerating this
		/// folder, gets its first level of subfolders, and Items is re-sorted.
		/// </summary>
		public override void createSubItem(string path)
		{
		    if (!directoryOnly)
		        return;
		    if (!subDirectoryLoaded)
		        return;
		    var _pIDL = LocalItem.PIDLFromPath(path, null);
		    if (!File.Exists(path) && !Directory.Exists(path))
		    {
		        return;
		    }
		    var item = getSubFolder(directoryOnly, displayType, path);
		    if (item != null)
		    {
		        Items.Add(item);
		        if (directoryOnly)
		        {
		            var dirItem = (item as LocalDirectoryItem);
		            var subItems = dirItem.loadSubFolder(directoryOnly, DisplayType.LargeIcon);
		            foreach (BELBELIOItem subItem in subItems)
		            {
		                dirItem.Items.Add(subItem);
		                SortItems(dirItem.Items);
		            }
		        }

		        SortItems(Items);
		    }
		}

		/// <summary>
		/// Removes the first child whose Path equals path. It and its loaded descendants are
		/// unregistered from the directory dictionary first. An unknown path changes nothing, and
		/// exceptions are ignored.
		/// </summary>
		public override void deleteSubItem(string path)
		{
		    if (!directoryOnly)
		        return;
		    if (!subDirectoryLoaded)
		        return;
		    try
		    {
		        var items = Items.Where((item) => item.Path == path);
		        if (items.Count() == 0)
		            return;
		    
		        var foundItem = items.First();
			    if (foundItem == null)
				    return;
			    removeDirectoryDict(foundItem as LocalDirectoryItem);
			    Items.Remove(foundItem);
		    }
		    catch (Exception e)
			{
			    
			}
		}

		/// <summary>
		/// A changed child is read again in place of the old one.
		/// </summary>
		public override void changeSubItem(string path)
		{
			renameSubItem(path, path);
		}

		/// <summary>
		/// The old entry is unregistered and removed before the new path is looked up. That way a
		/// changed item, where oldPath equals newPath, is read again rather than duplicated. The
		/// new child gets one level of subfolders, and both lists are sorted.
		/// </summary>
		public override void renameSubItem(string oldPath, string newPath)
		{
		    if (!directoryOnly)
		        return;
		    if (!subDirectoryLoaded)
		        return;
		    var items = Items.Where((item) => item.Path == oldPath);
		    if (items.Count() == 0)
		        return;
		    var oldItem = items.First();
			if (oldItem == null)
				return;
			removeDirectoryDict(oldItem as LocalDirectoryItem);
			Items.Remove(oldItem);

			var newItem = getSubFolder(directoryOnly, displayType, newPath);
			// Gone again before it could be read, so only the old entry leaves the listing.
			if (newItem == null)
				return;
			Items.Add(newItem);
			if (directoryOnly)
			{
				var dirItem = (newItem as LocalDirectoryItem);
				var subItems = dirItem.loadSubFolder(directoryOnly, DisplayType.LargeIcon);
				foreach (BELBELIOItem subItem in subItems)
				{
					dirItem.Items.Add(subItem);
				}
				SortItems(dirItem.Items);
			}
			SortItems(Items);
		}

		/// <summary>
		/// Turns a PIDL relative to this folder into an item, or null. The attribute mask serves as
		/// both the request to GetAttributesOf and its answer; a result of 0 skips the child.
		/// </summary>
		private LocalItem addSubItemFromPIDL(IntPtr subPIDL, bool directoryOnly, DisplayType displayType)
		{
			ShellAPI.SFGAO attributes = ShellAPI.SFGAO.SFGAO_FILESYSTEM | ShellAPI.SFGAO.SFGAO_FOLDER           |
			            ShellAPI.SFGAO.SFGAO_FILESYSANCESTOR | ShellAPI.SFGAO.SFGAO_STREAM         |
			            ShellAPI.SFGAO.SFGAO_NONENUMERATED | ShellAPI.SFGAO.SFGAO_HIDDEN         |
			            ShellAPI.SFGAO.SFGAO_CANRENAME | ShellAPI.SFGAO.SFGAO_CANMOVE | ShellAPI.SFGAO.SFGAO_CANCOPY;
		    
			string itemPath = pathFromPIDL(subPIDL);
			var fileInfo = (itemPath != null && itemPath.Length > 0) ? new System.IO.FileInfo(itemPath) : null;
			shellFolder.GetAttributesOf(1, new IntPtr[] { subPIDL }, ref attributes);
			if (attributes == 0)
			{
			    return null;
			}
			
			// A folder that is also a stream, or any .zip file, counts as an archive and is
			// handled as a file, not a directory.
			bool isArchive = ((attributes & ShellAPI.SFGAO.SFGAO_FOLDER) != 0 && (attributes & ShellAPI.SFGAO.SFGAO_STREAM) != 0)
			    || ( fileInfo != null && fileInfo.Extension.ToLower() == ".zip");
			bool isFolder = (attributes & ShellAPI.SFGAO.SFGAO_FOLDER) != 0;
			bool isFileSysAncestor = (attributes & ShellAPI.SFGAO.SFGAO_FILESYSANCESTOR) != 0;
			
			bool isRecycleBin = false;
			bool isHidden = (attributes & ShellAPI.SFGAO.SFGAO_HIDDEN) != 0;
			
			bool canMove = (attributes & ShellAPI.SFGAO.SFGAO_CANMOVE) != 0;
			bool canCopy = (attributes & ShellAPI.SFGAO.SFGAO_CANCOPY) != 0;
			bool canRename = (attributes & ShellAPI.SFGAO.SFGAO_CANRENAME) != 0;
			
			if (isFolder && !isArchive)
			{
			    string[] paths = { @"::{645FF040-5081-101B-9F08-00AA002F954E}" };  // Recycle bin
			    foreach (string path in paths)
				    if (path == itemPath)
					    isRecycleBin = true;
		    }
		    
			LocalItem retItem = null;
		    // Non-archive folders, the recycle bin and file-system ancestors become directories
		    // carrying the shell's rename, move and copy flags. Other children become files only
		    // when files are wanted, so in directory-only mode they yield null.
		    if ((isFolder && !isArchive) || isRecycleBin || isFileSysAncestor)
			{
				retItem = new LocalDirectoryItem(subPIDL, browseLocation, directoryOnly, displayType, isHidden, this) { canRename = canRename, canMove = canMove, canCopy = canCopy};
				// A child whose folder is the rootShell object is discarded before it is indexed.
				if (retItem.getShellFolder() == rootShell)
				{
					return null;
				}
				if (directoryOnly)
					addDirectoryDict(retItem as LocalDirectoryItem);
			}
			else if (!directoryOnly)
			{
				retItem = new LocalFileItem(subPIDL, browseLocation, displayType, isHidden, this){ canMove = canMove, canCopy = canCopy};
			}
			return retItem;		
		}
		
		/// <summary>
		/// Indexes by Path, or by Name when Path is empty; an item with neither is not indexed.
		/// Each key holds a list, so several items sharing a path are all kept.
		/// </summary>
		public void addDirectoryDict(LocalDirectoryItem item)
		{
		    var path = item.Path;
	        if (path.Length == 0)
	            path = item.Name; 

		    if (path.Length == 0)
		        return;

		    if (getDirectoryDict().ContainsKey(path))
			    getDirectoryDict()[path].Add(item);
			else
			{
				var items = new List<BELBELIOItem>();
				items.Add(item);
				getDirectoryDict().Add(path, items);
			}
		}

		/// <summary>
		/// Unregisters the item and, recursively, its loaded children, then drops the key once its
		/// list is empty. Lookup uses Path only; when that key is absent nothing happens, not even
		/// the recursion.
		/// </summary>
		public void removeDirectoryDict(LocalDirectoryItem item)
		{
           var path = item.Path;

			if (getDirectoryDict().ContainsKey(path))
			{
				foreach (BELBELIOItem subItem in item.Items)
			        removeDirectoryDict(subItem as LocalDirectoryItem);

				getDirectoryDict()[path].Remove(item);
				if (getDirectoryDict()[path].Count == 0)
					getDirectoryDict().Remove(path);
			}
		}

		/// <summary>
		/// Enumerates folders and hidden items, plus files unless directory-only, into a new sorted
		/// collection; Items is left untouched. Each child PIDL is freed once its item is built,
		/// since the item keeps its own ILCombine result. Errors are shown in a message box.
		/// subDirectoryLoaded is set afterwards, but not on the two early returns.
		/// </summary>
		public ObservableCollection<BELBELIOItem> loadSubFolder(bool directoryOnly, DisplayType displayType)
		{
			ObservableCollection<BELBELIOItem> subFolder = new ObservableCollection<BELBELIOItem>();
			
			try
			{
			    ShellAPI.IEnumIDList enumIDList = null;
				ShellAPI.SHCONTF shcontf = ShellAPI.SHCONTF.SHCONTF_FOLDERS | ShellAPI.SHCONTF.SHCONTF_INCLUDEHIDDEN;
				if (!directoryOnly)
				    shcontf |= ShellAPI.SHCONTF.SHCONTF_NONFOLDERS;

				IntPtr ppv = IntPtr.Zero;
				int hr = shellFolder.EnumObjects(IntPtr.Zero, shcontf, out ppv);
				if (ppv == IntPtr.Zero)
				{
					return subFolder;
				}
				enumIDList = (ShellAPI.IEnumIDList)Marshal.GetTypedObjectForIUnknown(ppv, typeof(ShellAPI.IEnumIDList));

				if (hr != 0)
				{
					return subFolder;
				}
				IntPtr childPIDL;
				int retrieved;

				enumIDList.Next(1, out childPIDL, out retrieved);
				// Next hands back one PIDL at a time; the loop ends when no PIDL comes back or
				// retrieved is not 1.
				while (!childPIDL.Equals(IntPtr.Zero) && retrieved == 1)
				{
					LocalItem item = addSubItemFromPIDL(childPIDL, directoryOnly, displayType);
					if (item != null)
					{
					    subFolder.Add(item);
					}
					
					Marshal.FreeCoTaskMem(childPIDL);
					childPIDL = IntPtr.Zero;
					retrieved = 0;
					enumIDList.Next(1, out childPIDL, out retrieved);
				}
				if (enumIDList != null)
				{
					Marshal.ReleaseComObject(enumIDList);
					Marshal.Release(ppv);
				}

				SortItems(subFolder);

			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			subDirectoryLoaded = true;
			return subFolder;
		}

		/// <summary>
		/// Finds the child whose full path, combined from this PIDL and the child's, equals path.
		/// The first match is built with addSubItemFromPIDL and enumeration stops. Returns null
		/// when nothing matches or the child is filtered out.
		/// </summary>
		public BELBELIOItem getSubFolder(bool directoryOnly, DisplayType displayType, string path)
		{
			BELBELIOItem subFolder = null;
			try
			{
			    ShellAPI.IEnumIDList enumIDList = null;
				ShellAPI.SHCONTF shcontf = ShellAPI.SHCONTF.SHCONTF_FOLDERS | ShellAPI.SHCONTF.SHCONTF_INCLUDEHIDDEN;
				if (!directoryOnly)
				    shcontf |= ShellAPI.SHCONTF.SHCONTF_NONFOLDERS;
				IntPtr ppv = IntPtr.Zero;
				int hr = shellFolder.EnumObjects(IntPtr.Zero, shcontf, out ppv);
				// An inaccessible folder yields no enumerator and holds no such child.
				if (ppv == IntPtr.Zero)
				{
					return subFolder;
				}
				enumIDList = (ShellAPI.IEnumIDList)Marshal.GetTypedObjectForIUnknown(ppv, typeof(ShellAPI.IEnumIDList));

				if (hr != 0)
				{
					return subFolder;
				}
				IntPtr childPIDL;
				int retrieved;

				enumIDList.Next(1, out childPIDL, out retrieved);
				while (!childPIDL.Equals(IntPtr.Zero) && retrieved == 1)
				{
					IntPtr fullPIDL = ShellAPI.ILCombine(pIDL, childPIDL);
					string childPath = pathFromPIDL(fullPIDL);
					Marshal.FreeCoTaskMem(fullPIDL);

					if (childPath == path)
					{
						subFolder = addSubItemFromPIDL(childPIDL, directoryOnly, displayType);
						Marshal.FreeCoTaskMem(childPIDL);
						break;
					}
					Marshal.FreeCoTaskMem(childPIDL);
					childPIDL = IntPtr.Zero;
					retrieved = 0;
					enumIDList.Next(1, out childPIDL, out retrieved);
				}
				if (enumIDList != null)
				{
					Marshal.ReleaseComObject(enumIDList);
					Marshal.Release(ppv);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			subDirectoryLoaded = true;
			return subFolder;
		}

		/// <summary>
		/// Walks the whole subtree depth first with no limit, appending each built child to
		/// children unsorted and recursing into every directory child. Errors are shown in a
		/// message box and end the walk of that folder.
		/// </summary>
		public void loadFolderSubItems(bool directoryOnly)
		{
			try
			{
				ShellAPI.IEnumIDList enumIDList = null;
				ShellAPI.SHCONTF shcontf = ShellAPI.SHCONTF.SHCONTF_FOLDERS | ShellAPI.SHCONTF.SHCONTF_INCLUDEHIDDEN;
				if (!directoryOnly)
				    shcontf |= ShellAPI.SHCONTF.SHCONTF_NONFOLDERS;
				
				IntPtr ppv = IntPtr.Zero;
				int hr = shellFolder.EnumObjects(IntPtr.Zero, shcontf, out ppv);
				// An inaccessible folder yields no enumerator and is skipped.
				if (ppv == IntPtr.Zero)
				{
					return;
				}
				enumIDList = (ShellAPI.IEnumIDList)Marshal.GetTypedObjectForIUnknown(ppv, typeof(ShellAPI.IEnumIDList));

				if (hr != 0)
				{
					return;
				}
				IntPtr childPIDL;
				int retrieved;

				enumIDList.Next(1, out childPIDL, out retrieved);
				while (!childPIDL.Equals(IntPtr.Zero) && retrieved == 1)
				{
					LocalItem item = addSubItemFromPIDL(childPIDL, directoryOnly, DisplayType.LargeIcon);
					if (item != null)
					{
						children.Add(item);
					}

					Marshal.FreeCoTaskMem(childPIDL);
					childPIDL = IntPtr.Zero;
					retrieved = 0;

					// Recursing after the child PIDL is freed works because the item holds its own
					// combined PIDL.
					if (item != null && item.isDirectory())
						(item as LocalDirectoryItem).loadFolderSubItems(directoryOnly);
					enumIDList.Next(1, out childPIDL, out retrieved);
				}
				if (enumIDList != null)
				{
					Marshal.ReleaseComObject(enumIDList);
					Marshal.Release(ppv);
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message, "Error:", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			return;
		}
		/// <summary>
		/// Set by loadSubFolder and getSubFolder; until then the change handlers ignore
		/// notifications.
		/// </summary>
		private bool subDirectoryLoaded;
		/// <summary>
		/// Shared across all instances: maps a drive root path to the latest directory item built
		/// for it.
		/// </summary>
		public static Dictionary<string, LocalDirectoryItem> driveItemMap = new Dictionary<string, LocalDirectoryItem>();
	}
}
