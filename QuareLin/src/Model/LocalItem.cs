/*
 * Represents local shell items identified by Windows item ID lists (PIDLs) instead of by name.
 * loadFileInfo fills shInfo through SHGetFileInfo with the display name, type name and system icon
 * index. getIcon, getDisplayName and getTypeName read from shInfo, so loadFileInfo has to run
 * first. Paths come from the PIDL through the static rootShell folder, while sizes and dates are
 * read from the file system on every call. Icons and the directory dictionary are static caches
 * shared by all local items, and the factory methods build a directory or file item from a path.
 */
using System.Collections.Generic;
using System.Drawing;
using BELBELIO.Common;
using static BELBELIO.Common.ShellAPI;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Interop;
using System.Linq;

namespace QuareLin.Model
{
    public abstract class LocalItem : BELBELIOItem
    {
        /// <summary>
        /// canModify requires all three flags to be true; canMove being false also blanks both date
        /// columns.
        /// </summary>
        public bool canMove = true;
        public bool canCopy = true;
        public bool canRename = true;
        //FileInfo properties
        const uint FILE_ATTRIBUTE_READONLY = 0x00000001;
        const uint FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        const uint FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        const uint FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
        const uint FILE_ATTRIBUTE_DEVICE = 0x00000040;
        const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;
        const uint FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
        const uint FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200;
        const uint FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400;
        const uint FILE_ATTRIBUTE_COMPRESSED = 0x00000800;
        const uint FILE_ATTRIBUTE_OFFLINE = 0x00001000;
        const uint FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000;
        const uint FILE_ATTRIBUTE_ENCRYPTED = 0x00004000;
        const uint FILE_ATTRIBUTE_VIRTUAL = 0x00010000;
        public static string IID_Library = "::{031E4825-7B94-4DC3-B131-E946B44C8DD5}";
        /// <summary>
        /// Converted icons are keyed by the system image list index as text, with one cache per
        /// icon size, shared by every LocalItem so each index is converted once per size.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> _smallIconCache = new Dictionary<string, ImageSource>();
        private static readonly Dictionary<string, ImageSource> _largeIconCache = new Dictionary<string, ImageSource>();
        /// <summary>
        /// getDirectoryDict returns this same instance for every LocalItem, so findPathItem sees
        /// one cache across all local items.
        /// </summary>
        protected static Dictionary<string, List<BELBELIOItem>> _localDirectoryDict = new Dictionary<string, List<BELBELIOItem>>(); //캐시가 생겨서 모두 static 처리

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);
        [DllImport("comctl32.dll", SetLastError = true)]
        internal static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

        protected IntPtr relPIDL; //유상대경로, 부모에서 내려받지 않고 나에게 한번만 필요함
        protected IntPtr pIDL; //절대경로 경로 관리를 위해 Name을 사용하지 않는다. 이유는 실제 window 시스템과 약간 다른 경우가 존재하기 때문
        /// <summary>
        /// Must be assigned before getPath is used: loadName returns null without it, and
        /// pathFromPIDL then has no string to test.
        /// </summary>
        protected static IShellFolder rootShell;
        protected IShellFolder shellFolder;

        protected SHFILEINFO shInfo;
        static Dictionary<IntPtr, ImageSource> smallIconDict = new Dictionary<IntPtr, ImageSource>();
        static Dictionary<IntPtr, ImageSource> largeIconDict = new Dictionary<IntPtr, ImageSource>();
        protected IntPtr IconList;
        protected ImageSource icon;
        public bool isHidden;
        public bool directoryOnly;

        /// <summary>
        /// Static, so changeSort sets one order for all local items at once.
        /// </summary>
        protected static SortType sortType = SortType.NAME;
        protected static bool isSortAsc = true;

        /// <summary>
        /// The item takes ownership of pIDL and the finalizer frees it with FreeCoTaskMem, so the
        /// caller must not free it or hand one pointer to two items.
        /// </summary>
        public LocalItem(IntPtr pIDL, BrowseLocation browseLocation, DisplayType displayType = DisplayType.List, bool isHidden = false, LocalItem parent = null) : base(browseLocation, displayType, parent)
        {
            this.pIDL = pIDL;
            this.isHidden = isHidden;
        }

        /// <summary>
        /// Releases this item's own shell folder and frees its PIDL; the static rootShell is left
        /// alone.
        /// </summary>
        ~LocalItem()
        {
            if (shellFolder != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(shellFolder);
                shellFolder = null;
            }

            if (!pIDL.Equals(IntPtr.Zero))
            {
                Marshal.FreeCoTaskMem(pIDL);
            }

            pIDL = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        protected void loadFileInfo()
        {
            SHGFI flags = imageInfoFlag();
            // SHGFI_PIDL makes the first argument an item ID list, and SHGFI_USEFILEATTRIBUTES
            // makes the call use dwAttribute below instead of reading the item, so the type name
            // and icon follow folder-or-file.
            flags |= SHGFI.SHGFI_PIDL | SHGFI.SHGFI_USEFILEATTRIBUTES | SHGFI.SHGFI_DISPLAYNAME | SHGFI.SHGFI_TYPENAME | SHGFI.SHGFI_SYSICONINDEX;

            uint dwAttribute = (uint)(isDirectory() ? FileAttributes.Directory : FileAttributes.Normal);
            IconList = SHGetFileInfo(pIDL, dwAttribute, ref shInfo, (uint)Marshal.SizeOf(shInfo), flags);
        }

        protected SHGFI imageInfoFlag()
        {
            SHGFI flag = 0;
            // Only LargeIcon asks for large icons; every other display type, including List, uses
            // small ones.
            if (displayType == DisplayType.LargeIcon)
            {
                flag |= SHGFI.SHGFI_LARGEICON;
            }
            else
            {
                flag |= SHGFI.SHGFI_SMALLICON;
            }
            return flag;
        }

        public override ImageSource getIcon()
        {
            // The converted icon is kept per instance, so changing displayType after the first
            // call does not switch its size.
            if (icon == null)
            {
                Dictionary<string, ImageSource> iconCache = displayType == DisplayType.LargeIcon ? _largeIconCache : _smallIconCache;

                ImageSource savedIcon;
                // The key is the icon index as text, so iIcon 3 gives "3", looked up in the cache
                // for the current size.
                if (iconCache.TryGetValue($"{shInfo.iIcon}", out savedIcon))
                {
                    icon = savedIcon;
                    return icon;
                }
                SHIL imageListType = SHIL.SHIL_LARGE;
                if (displayType != DisplayType.LargeIcon)
                {
                    imageListType = SHIL.SHIL_SMALL;
                }

                IImageList imageList = null;
                SHGetImageList(imageListType, ref IID_IImageList, ref imageList);

                IntPtr hIcon = IntPtr.Zero;

                imageList.GetIcon(shInfo.iIcon, 1, ref hIcon);
                // The HICON from GetIcon is drawn into a managed Bitmap and then a BitmapSource,
                // after which the native handle is destroyed and zeroed.
                using (System.Drawing.Icon ic = System.Drawing.Icon.FromHandle(hIcon))
                {
                    if (ic != null)
                    {
                        using (System.Drawing.Bitmap bitmap = ic.ToBitmap())
                            icon = loadBitmap(bitmap);
                        iconCache.Add($"{shInfo.iIcon}", icon);
                    }
                    DestroyIcon(hIcon);
                    hIcon = IntPtr.Zero;
                }
            }
            return icon;
        }

        public override ImageSource getSelectedIcon()
        {
            return null;
        }

        public static BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            // GetHbitmap creates a GDI bitmap the caller owns; the finally deletes it whether or
            // not the WPF conversion succeeds.
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        public override string getDisplayName()
        {
            return shInfo.szDisplayName;
        }

        public override void setDisplayName(string newName)
        {
            // An unchanged name does nothing, so rebinding the same text does not touch the disk.
            if (getDisplayName() == newName)
            {
                return;
            }
            if (isDirectory())
            {
                new DirectoryInfo(getPath()).Rename(newName);
            }
            else
            {
                new FileInfo(getPath()).Rename(newName, getDisplayName());
            }
            // The cached name is updated only after the rename call returns, so if the call
            // throws, shInfo keeps the old name.
            shInfo.szDisplayName = newName;
        }

        public override string getPath()
        {
            return pathFromPIDL(pIDL);
        }

        protected override float getOpacity()
        {
            return isHidden ? 0.5f : 1f;
        }

        protected override string getTypeName()
        {
            return shInfo.szTypeName;
        }
        protected override string getFileSize()
        {
            // Directories, items without a path and items without a type name have no size; any
            // exception while reading the file also yields an empty string.
            if (!isDirectory() && Path.Length > 0 && TypeName.Length > 0)
            {
                try
                {
                    FileInfo fi = new FileInfo(Path);
                    fi.Refresh();
                    if (fi.Exists)
                    {
                        return BELBELIO.Common.Utils.ToFileSizeStr(fi.Length);
                    }
                }
                catch (Exception)
                { return ""; }
            }
            return "";
        }
        protected override long getFileLength()
        {
            // Same gate as getFileSize plus File.Exists; directories, missing files and unnamed
            // items count as 0 bytes, which is the value CompareSize sorts on.
            if (!isDirectory() && Path.Length > 0 && TypeName.Length > 0 && File.Exists(Path))
            {
                FileInfo fi = new FileInfo(Path);
                fi.Refresh();
                return fi.Length;
            }
            return 0;
        }

        protected override bool isLock()
        {
            return false;
        }
        protected override bool getHasMemo()
        {
            return false;
        }
        public override Dictionary<string, List<BELBELIOItem>> getDirectoryDict()
        {
            return _localDirectoryDict;
        }

        [DllImport("Shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern Int64 StrFormatByteSize(Int64 fileSize, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] StringBuilder buffer, int bufferSize);
        public static string StrFormatByteSize(Int64 filesize)
        {
            var sb = new StringBuilder(11);
            StrFormatByteSize(filesize, sb, sb.Capacity);
            return sb.ToString();
        }

        protected override string getModifyDate()
        {
            // Items that cannot move get no date, and neither do items with an empty path.
            if (this.Path.Length == 0 || this.canMove == false)
            {
                return "";
            }
            DateTime lastWriteTime = File.GetLastWriteTime(this.Path);
            // File.GetLastWriteTime returns a fixed default far before the Unix epoch for a
            // missing path instead of throwing. This test blanks that default and any time up to
            // the epoch; other times are formatted with the current culture.
            if ((long)lastWriteTime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds > 0)
            {
                return $"{lastWriteTime}";
            }
            else
            {
                return "";
            }
        }

        protected override string getCreatedDate()
        {
            if (this.Path.Length == 0 || this.canMove == false)
            {
                return "";
            }
            DateTime creationTime = File.GetCreationTime(this.Path);
            if ((long)creationTime.Subtract(new DateTime(1970, 1, 1)).TotalSeconds > 0)
            {
                return $"{creationTime}";
            }
            else
            {
                return "";
            }
        }
        #region 이름변경
        public override bool canModify()
        {
            return this.canMove && this.canCopy && this.canRename;
        }
        #endregion

        #region SHELL 32.DLL 코드 구현부

        public static bool IsLibraryItem(string path)
        {
            // True only when all three hold: OSInfo.below reports the system as below RS3, and the
            // path both starts with IID_Library and ends in ".library-ms".
            return OSInfo.below(OSInfo.OS.RS3)
                && path.StartsWith(IID_Library)
                && path.EndsWith(".library-ms");
        }
        public static string pathFromPIDL(IntPtr pIDL)
        {
            string path = loadName(rootShell, pIDL, SHGNO.SHGDN_FORPARSING);
            // A parsing name in "::{...}" class-identifier form is replaced by the file-system
            // path SHGetPathFromIDList writes into a 256-character buffer.
            if (path.StartsWith("::{") && path.EndsWith("}"))
            {
                StringBuilder sb = new StringBuilder(256);
                SHGetPathFromIDList(pIDL, sb);
                path = sb.ToString();
            }
            return path;
        }

        static int ItemIDSize(IntPtr pidl)
        {
            if (!pidl.Equals(IntPtr.Zero))
            {
                byte[] bytes = new byte[2];
                Marshal.Copy(pidl, bytes, 0, 2);
                // Reads the first two bytes of an item ID as a little-endian size, so bytes 0x14,
                // 0x00 give 20; a zero pointer and the two-zero terminator both give 0.
                return bytes[1] * 256 + bytes[0];
            }
            return 0;
        }

        public static IntPtr ILGetNext(IntPtr pidl)
        {
            int shift = ItemIDSize(pidl);
            return new IntPtr((long)pidl + shift);
        }

        /// <summary>
        /// Walks forward until the next item has size 0. For items of 20 and 30 bytes followed by a
        /// terminator, this returns the 30-byte item. For an empty list, ILGetNext returns the same
        /// pointer, so the method returns it.
        /// </summary>
        public static IntPtr ILFindLastID(IntPtr pidl)
        {
            IntPtr next = pidl;
            IntPtr last = ILGetNext(next);

            while (ItemIDSize(last) > 0)
            {
                next = last;
                last = ILGetNext(last);
            }

            return next;
        }

        private static string loadName(IShellFolder iShellFolder, IntPtr pIDL, SHGNO uFlags)
        {
            if (iShellFolder == null) return null;

            // Room for a STRRET: a 4-byte type field followed by MAX_PATH wide characters; the
            // type field is zeroed before the call.
            IntPtr pStr = Marshal.AllocCoTaskMem(MAX_PATH * sizeof(char) + 4);
            Marshal.WriteInt32(pStr, 0, 0);
            StringBuilder buf = new StringBuilder(MAX_PATH);

            try
            {
                // If GetDisplayNameOf fails, the builder stays empty and the method returns an
                // empty string, while a null folder returns null instead.
                if (iShellFolder.GetDisplayNameOf(pIDL, uFlags, pStr) == S_OK)
                    StrRetToBuf(pStr, pIDL, buf, MAX_PATH);
            }
            finally
            {
                if (pStr != IntPtr.Zero) Marshal.FreeCoTaskMem(pStr);
                pStr = IntPtr.Zero;
            }
            return buf.ToString();
        }

        /// <summary>
        /// Parses relative to the given folder or, when none is given, rootShell, requesting no
        /// attributes. The caller owns the resulting PIDL, which is IntPtr.Zero if the parse writes
        /// none.
        /// </summary>
        public static IntPtr PIDLFromPath(string path, IShellFolder shellFolder = null)
        {
            IntPtr pidl = IntPtr.Zero;
            uint eaten = 0;
            SFGAO flags = 0;

            //root folder
            (shellFolder ?? rootShell).ParseDisplayName(IntPtr.Zero,
                                                    IntPtr.Zero,
                                                    path,
                                                    ref eaten,
                                                    ref pidl,
                                                    ref flags);
            return pidl;
        }
        public IntPtr getPIDL()
        {
            return pIDL;
        }
        public IShellFolder getShellFolder()
        {
            return shellFolder ?? rootShell;
        }
        public IShellFolder getParentShellFolder()
        {
            // Top-level items use rootShell; otherwise the parent is expected to be a LocalItem.
            if (_parent == null)
            {
                return rootShell;
            }

            return (_parent as LocalItem).getShellFolder();
        }
        #endregion
        #region 정렬기능 구현부
        public static void changeSort(SortType sortType, bool isAsc)
        {
            LocalItem.sortType = sortType;
            LocalItem.isSortAsc = isAsc;
        }
        #endregion
        #region 파일 생성 Factory
        public static List<LocalItem> createFromPaths(string[] paths)
        {
            // Produces one item per path, in the same order; a path that throws in createFromPath
            // stops the whole list with that exception.
            return paths.Select(path =>
            {
                return createFromPath(path);
            }).ToList();
        }
        public static LocalItem createFromPath(string path)
        {
            // GetAttributes throws for a missing path, so no item is made for it. The Directory
            // flag picks a directory item and anything else a file item, both marked
            // BrowseLocation.Local.
            FileAttributes attr = File.GetAttributes(path);
            if (attr.HasFlag(FileAttributes.Directory))
            {
                return new LocalDirectoryItem(path, BrowseLocation.Local);
            }
            else
            {
                return new LocalFileItem(path, BrowseLocation.Local);
            }
        }
        #endregion
    }
}
