/*
 * Wraps a single file as a shell item, built either from a path or from a PIDL relative to a
 * parent folder. A file has no listing, so sub-item notifications are accepted and ignored.
 */
using System.Runtime.InteropServices.ComTypes;
using System;
using System.Windows.Forms;
using BELBELIO.Common;

namespace QuareLin.Model
{
	public class LocalFileItem : LocalItem
	{
	    public LocalFileItem(string path, BrowseLocation browseLocation, DisplayType displayType = DisplayType.LargeIcon, bool isHidden = false, LocalItem parent = null) :
			base(LocalItem.PIDLFromPath(path, null), browseLocation, displayType, isHidden, parent)
		{
			pIDL = PIDLFromPath(path, null);
			loadFileInfo();
		}

		/// <summary>
		/// parent is required: its PIDL is combined with the relative one to form the absolute
		/// PIDL, and relPIDL is the last ID of the PIDL passed in.
		/// </summary>
		public LocalFileItem(IntPtr pIDL, BrowseLocation browseLocation, DisplayType displayType = DisplayType.LargeIcon, bool isHidden = false, LocalItem parent = null) :
			base(pIDL, browseLocation, displayType, isHidden, parent)
		{
			this.pIDL = ShellAPI.ILCombine(parent.getPIDL(), pIDL);
			relPIDL = ILFindLastID(pIDL);
			loadFileInfo();
		}
	    
		public override bool isDirectory()
		{
			return false;
		}

		// A file has no children to keep.
		public override void createSubItem(string path) { }

		public override void deleteSubItem(string path) { }

		public override void changeSubItem(string path) { }

		public override void renameSubItem(string oldPath, string newPath) { }
	}
}
