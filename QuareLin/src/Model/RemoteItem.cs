/*
 * Models one entry of the remote file tree for the explorer views, wrapping the server's
 * FolderItem metadata, plus a separate file/folder size tree. Each RemoteItem constructor decides
 * the folder kind and then calls loadFileInfo. That method resolves an icon and shell type name,
 * first from static caches keyed by folder kind or file extension, and otherwise from bundled
 * resources or the Windows shell queried on placeholder entries under %TEMP%\dormenotmp. Directory
 * items can register themselves in a path-keyed dictionary owned by the tree's root item. Renames
 * go to the server, and a reload of the focused explorer view runs only once the server accepts
 * them. BELBELIOFile and BELBELIOFolder form an independent parent/child tree used for path
 * building and recursive size totals.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin.Model
{
    public class RemoteItem : BELBELIOItem
    {
        /// <summary>
        /// Win32 file attribute bits. loadSHFileInfo passes DIRECTORY or NORMAL to SHGetFileInfo
        /// depending on isDirectory().
        /// </summary>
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
        /// <summary>
        /// The StringValue text of each member forms directory cache keys in loadFileInfo, such as
        /// "Directory_myFolder". Declaration order also matters: canModify compares members with
        /// &gt;, so anything declared after movieStreaming counts as modifiable.
        /// </summary>
        public enum RemoteFolderType
        {
            [StringValue("togetherRoot")] togetherRoot,
            [StringValue("myFolderRoot")] myFolderRoot,
            [StringValue("guestRoot")] guestRoot,
            [StringValue("shareRoot")] shareRoot,
            [StringValue("trashRoot")] trashRoot,
            [StringValue("favorireRoot")] favorireRoot,
            [StringValue("shareMemberRoot")] shareMemberRoot,
            [StringValue("movieStreaming")] movieStreaming,
            [StringValue("myFolder")] myFolder,
            [StringValue("guest")] guest,
            [StringValue("share")] share,
            [StringValue("together")] together,
            [StringValue("file")] file
        }
        /// <summary>
        /// Server metadata behind this item: name, path, type ("D" for directories), id, owner,
        /// roles and dates. Most getters dereference it without a null check.
        /// </summary>
        protected FolderItem folderItem;
        /// <summary>
        /// Shared placeholder child that marks a node whose children are loaded lazily.
        /// HasDummyChild detects it by reference, so this single instance must be the one added.
        /// </summary>
        private static readonly BELBELIOItem DummyChild = new RemoteItem();
        /// <summary>
        /// When true, getOpacity returns 0.5 so the item renders dimmed.
        /// </summary>
        private bool isHidden = false;
        /// <summary>
        /// Path-to-items index. Only the root's instance is used, through getDirectoryDict. A list
        /// is kept per path because several items can share one path.
        /// </summary>
        protected Dictionary<string, List<BELBELIOItem>> _directoryDict = new Dictionary<string, List<BELBELIOItem>>();
        ImageSource icon;
        ImageSource selectedIcon;


        /// <summary>
        /// Static icon caches shared by every RemoteItem, one per display size, so each folder kind
        /// or extension is looked up in the shell at most once per size.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> _smallIconCache = new Dictionary<string, ImageSource>();
        private static readonly Dictionary<string, ImageSource> _largeIconCache = new Dictionary<string, ImageSource>();
        /// <summary>
        /// Shell type names keyed like the icon caches. A hit in an icon cache for `key` also reads
        /// this cache with `key`, so the two caches must be filled together.
        /// </summary>
        private static readonly Dictionary<string, string> _typeNameCache = new Dictionary<string, string>();

        private RemoteFolderType folderType = RemoteFolderType.file;
        /// <summary>
        /// Receives the results of the last SHGetFileInfo call; getTypeName returns its szTypeName
        /// and loadFileInfo uses its iIcon.
        /// </summary>
        private ShellAPI.SHFILEINFO shInfo;

        /// <summary>
        /// When true, directory items are added to the root's directory dictionary as they are
        /// built.
        /// </summary>
        public bool directoryOnly = false;
        /// <summary>
        /// Serializes the shell lookups and the cache writes in loadFileInfo across threads.
        /// </summary>
        private static object lockObject = new object();

        [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObject(IntPtr hObject);
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "DestroyIcon", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        static extern bool DestroyIcon(IntPtr handle);
        [System.Runtime.InteropServices.DllImport("Shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public static extern long StrFormatByteSize(Int64 fileSize, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPTStr)] System.Text.StringBuilder buffer, int bufferSize);

        /// <summary>
        /// Parameterless constructor, used for DummyChild. folderItem stays null, so isDirectory
        /// reports true and the name and path getters return "".
        /// </summary>
        public RemoteItem() : base()
        {

        }

        /// <summary>
        /// Builds a folder with an explicit kind; the type is always forced to "D". path is the
        /// server's, so the shell lookup uses %TEMP%\dormenotmp. Icon loading failures are logged,
        /// not thrown, so the item is still created.
        /// </summary>
        public RemoteItem(RemoteItem parent, String name, String path, RemoteFolderType folderType, bool directoryOnly, DisplayType displayType = DisplayType.List) : base(BrowseLocation.Remote, displayType, parent)
        {
            this.directoryOnly = directoryOnly;

            folderItem = new FolderItem();
            folderItem.name = name;
            folderItem.path = path;
            folderItem.type = "D";
            this.folderType = folderType;

            if (folderItem.type == "D" && directoryOnly == true) addDirectoryDict(this);

            try
            {
                path = System.IO.Path.GetTempPath();
                path = System.IO.Path.Combine(path, "dormenotmp");

                loadFileInfo(path);
            }
            catch (Exception e)
            {
                Logging.logMessage("exception : " + e.Message, LogLevel.WARN);
            }
        }

        /// <summary>
        /// Builds an item from server metadata. The folder kind is derived from
        /// folderItem.folderType, and the temp placeholder folder is created first if it is
        /// missing. Icon errors are logged and swallowed, and isHidden is set last.
        /// </summary>
        public RemoteItem(RemoteItem parent, FolderItem folderItem, bool directoryOnly, DisplayType displayType = DisplayType.List, bool isHidden= false) : base(BrowseLocation.Remote, displayType, parent)
        {
            this.directoryOnly = directoryOnly;

            this.folderItem = folderItem;
            this.folderType = this.convertFolderType();

            String path = System.IO.Path.GetTempPath();
            path = System.IO.Path.Combine(path, "dormenotmp");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (folderItem.type == "D" && directoryOnly == true) addDirectoryDict(this);
            
            try { loadFileInfo(path); }
            catch (Exception error) { Logging.logMessage(error.ToString(), LogLevel.WARN); }

            this.isHidden = isHidden;
        }

        /// <summary>
        /// Creates a new tree node for an existing item under another parent. It reuses the
        /// original's folderItem, directoryOnly and displayType, but folderType is recomputed from
        /// the metadata code rather than copied.
        /// </summary>
        public RemoteItem(RemoteItem parent, RemoteItem originalItem) : base(BrowseLocation.Remote, originalItem.displayType, parent)
        {
            directoryOnly = originalItem.directoryOnly;

            folderItem = originalItem.folderItem;
            folderType = convertFolderType();

            String path = System.IO.Path.GetTempPath();
            path = System.IO.Path.Combine(path, "dormenotmp");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            if (folderItem.type == "D" && directoryOnly == true) addDirectoryDict(this);
            
            try { loadFileInfo(path); }
            catch (Exception e) { Logging.logMessage(e.ToString(), LogLevel.WARN); }
        }

        /// <summary>
        /// Queries the shell for a type name and system image index for `path`, writing both into
        /// shInfo. The icon itself is fetched afterwards from the system image list in
        /// loadFileInfo.
        /// </summary>
        protected void loadSHFileInfo(String path)
        {
            ShellAPI.SHGFI flags = imageInfoFlag();
            flags |= ShellAPI.SHGFI.SHGFI_TYPENAME | ShellAPI.SHGFI.SHGFI_SYSICONINDEX;

            uint fileAttributes = isDirectory() ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
            
            ShellAPI.SHGetFileInfo(path, fileAttributes, ref shInfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shInfo), flags);
        }

        /// <summary>
        /// Large shell icons for the LargeIcon view, small ones for every other display type.
        /// </summary>
        protected ShellAPI.SHGFI imageInfoFlag()
        {
            ShellAPI.SHGFI flag = 0;

            if (displayType == DisplayType.LargeIcon)
            {
                flag |= ShellAPI.SHGFI.SHGFI_LARGEICON;
            }
            else
            {
                flag |= ShellAPI.SHGFI.SHGFI_SMALLICON;
            }

            return flag;
        }

        /// <summary>
        /// Resolves icon, selectedIcon and the type name. A folder of kind shareRoot gets the key
        /// "Directory_shareRoot"; a file named report.pdf gets ".pdf". The cache is picked by
        /// display size. On a miss, special folder kinds get fixed resource icons and return early.
        /// Other folders use "_normal"/"_selected" cache entries. myFolderRoot and plain files fall
        /// through to the locked shell lookup at the end.
        /// </summary>
        private void loadFileInfo(String path)
        {
            ImageSource image;

            Dictionary<string, ImageSource> iconCache =
                (displayType == DisplayType.LargeIcon) ? _largeIconCache : _smallIconCache;

            string key = "Directory_" + EnumUtils.toStringValue(folderType);
            // Files are keyed only by extension, so every ".txt" shares one icon and type name. A
            // name without an extension gives the key "".
            if (!isDirectory()) key = System.IO.Path.GetExtension(folderItem.name);

            if (iconCache.TryGetValue(key, out image))
            {
                shInfo.szTypeName = _typeNameCache[key];
                icon = image;
            }
            else
            {
                if (isDirectory())
                {
                    if (folderType == RemoteFolderType.myFolderRoot)
                    {
                        // Points the shell lookup at the C: drive root, and then falls through to
                        // the shared shell lookup below.
                        path = "C:\\";
                    }
                    else if (folderType == RemoteFolderType.movieStreaming)
                    {
                        icon = new BitmapImage(new Uri("/Resources/Streaming_Home.ico", UriKind.RelativeOrAbsolute));
                        return;
                    }
                    else if (folderType == RemoteFolderType.guestRoot)
                    {
                        icon = new BitmapImage(new Uri("/Resources/게스트폴더.ico", UriKind.RelativeOrAbsolute));
                        selectedIcon = null;
                        shInfo.szTypeName = _typeNameCache["Directory_guest_normal"];
                        return;
                    }
                    else if (folderType == RemoteFolderType.trashRoot)
                    {
                        icon = new BitmapImage(new Uri("/Resources/trash.png", UriKind.RelativeOrAbsolute));
                        selectedIcon = null;
                        shInfo.szTypeName = _typeNameCache["Directory_trash_normal"];
                        return;
                    }
                    else if (folderType == RemoteFolderType.share || folderType == RemoteFolderType.together)
                    {
                        // The icon depends on ownership: the current session's user id is compared
                        // with the folder's encrypted owner id.
                        if (SharedObject.instance.CurrentSession.userId == this.folderItem.encOwnerId)
                            icon = new BitmapImage(new Uri("/Resources/공유한 폴더-생성한 협업.ico", UriKind.RelativeOrAbsolute));
                        else
                            icon = new BitmapImage(new Uri("/Resources/공유받은 폴더-초대받은 협업 폴더.ico", UriKind.RelativeOrAbsolute));
                        selectedIcon = null;
                        shInfo.szTypeName = _typeNameCache["Directory_shareRoot_normal"];
                        return;
                    }
                    else if (folderType == RemoteFolderType.guest)
                    {
                        //게스트폴더 - 업/ 다운 버전
                        if (getFolderPermission() == FolderPermissionType.UploadAndDownload)
                            icon = new BitmapImage(new Uri("/Resources/guest_updown.png", UriKind.RelativeOrAbsolute));
                        else if (getFolderPermission() == FolderPermissionType.DOWNLOAD)
                            icon = new BitmapImage(new Uri("/Resources/guest_down.png", UriKind.RelativeOrAbsolute));
                        else if (getFolderPermission() == FolderPermissionType.UPLOAD)
                            icon = new BitmapImage(new Uri("/Resources/guest_up.png", UriKind.RelativeOrAbsolute));
                        else
                            icon = new BitmapImage(new Uri("/Resources/일반폴더.ico", UriKind.RelativeOrAbsolute));
                        selectedIcon = null;
                        return;
                    }
                    else
                    {
                        // Ordinary folders cache a closed and an open icon separately. The closed
                        // icon comes from a bundled resource, while the shell is queried only to
                        // obtain the folder type name.
                        String normalKey = key + "_normal";
                        String selectKey = key + "_selected";
                        if (iconCache.TryGetValue(normalKey, out image))
                        {
                            shInfo.szTypeName = _typeNameCache[normalKey];
                            icon = image;
                        }
                        else
                        {
                            icon = new BitmapImage(new Uri("/Resources/일반폴더.ico", UriKind.RelativeOrAbsolute));

                            path = System.IO.Path.Combine(path, String.Format("TD", key));
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            loadSHFileInfo(path);
                            if (!_typeNameCache.ContainsKey(normalKey))
                            {
                                _typeNameCache.Add(normalKey, shInfo.szTypeName);
                            }
                            iconCache[normalKey] = icon;
                        }
                        if (iconCache.TryGetValue(selectKey, out image))
                        {
                            selectedIcon = image;
                        }
                        else
                        {
                            selectedIcon = new BitmapImage(new Uri("/Resources/열린폴더.ico", UriKind.RelativeOrAbsolute));
                            iconCache[selectKey] = selectedIcon;
                        }
                        return;
                    }
                }
                else
                {
                    // The shell needs a real file with the extension. For key ".pdf" this is
                    // <temp>\dormenotmp\TF.pdf.
                    path = System.IO.Path.Combine(path, String.Format("TF{0}", key));
                    // File.Create returns an open stream, which is disposed at once so the
                    // placeholder file is not left locked.
                    if (File.Exists(path) == false)
                    {
                        File.Create(path).Dispose();
                    }
                }

                lock (lockObject)
                {
                    loadSHFileInfo(path);
                    if (!_typeNameCache.ContainsKey(key))
                    {
                        _typeNameCache.Add(key, shInfo.szTypeName);
                    }

                    // LargeIcon views take the extra-large image list; every other view takes the
                    // small list.
                    ShellAPI.SHIL imageListType = ShellAPI.SHIL.SHIL_EXTRALARGE;
                    if (displayType != DisplayType.LargeIcon)
                    {
                        imageListType = ShellAPI.SHIL.SHIL_SMALL;
                    }

                    ShellAPI.IImageList shellImageList = null;
                    ShellAPI.SHGetImageList(imageListType, ref ShellAPI.IID_IImageList, ref shellImageList);

                    IntPtr hIcon = IntPtr.Zero;
                    // Pulls the icon at the index SHGetFileInfo stored in shInfo.iIcon. The
                    // returned handle is an unmanaged resource released below.
                    shellImageList.GetIcon(shInfo.iIcon, 1, ref hIcon);

                    // Icon.FromHandle wraps the handle without taking ownership, so DestroyIcon
                    // must still be called explicitly after the managed copy has been made.
                    using (System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(hIcon))
                    {
                        if (icon != null)
                        {
                            using (System.Drawing.Bitmap bitmap = icon.ToBitmap())
                                this.icon = loadBitmap(bitmap);
                            iconCache[key] = this.icon;
                        }
                        DestroyIcon(hIcon);
                        hIcon = IntPtr.Zero;
                    }
                }
            }
        }

        /// <summary>
        /// Converts a GDI+ bitmap to a WPF BitmapSource. GetHbitmap allocates a GDI bitmap, and the
        /// finally block always frees it with DeleteObject, even if the conversion throws.
        /// </summary>
        public static BitmapSource loadBitmap(System.Drawing.Bitmap source)
        {
            IntPtr hBitmap = source.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                RemoteItem.DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// A null folderItem counts as a directory, which is the case for DummyChild.
        /// </summary>
        public override bool isDirectory()
        {
            return folderItem == null || folderItem.type == "D";
        }

        public override ImageSource getIcon()
        {
            return icon;
        }

        public override ImageSource getSelectedIcon()
        {
            return selectedIcon;
        }

        public override string getDisplayName()
        {
            if (folderItem != null) {
                return this.folderItem.name;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The role flags are compared with the string "1"; any other value, null included, counts
        /// as not granted. Both flags set gives UploadAndDownload.
        /// </summary>
        public FolderPermissionType getFolderPermission()
        {
            if (this.folderItem.roleDownload == "1" && this.folderItem.roleUpload == "1")
                return FolderPermissionType.UploadAndDownload;
            else if (this.folderItem.roleDownload == "1")
                return FolderPermissionType.DOWNLOAD;
            else if (this.folderItem.roleUpload == "1")
                return FolderPermissionType.UPLOAD;
            else
                return FolderPermissionType.None;
        }

        /// <summary>
        /// Sends an asynchronous rename to the server, which uses the id as the folder or file
        /// management number. The view is reloaded only on success. For folders, response code
        /// 33101 triggers a retry with a numbered suffix: "Docs" becomes "Docs (1)", then "Docs
        /// (2)", with no upper limit. File renames never retry.
        /// </summary>
        public void requestDisplayName(string newName, int sameCount = 0)
        {
            
            if (isDirectory())
            {
                string folderName = newName + (sameCount > 0 ? String.Format(" ({0})", sameCount) : "");
                FolderRenameRequest request = new FolderRenameRequest();
                request.folderManagementNumber = this.folderItem.id;
                request.folderName = folderName;
                request.request((BELBELIOResponse response) =>
                {
                    if (response.isSuccess())
                    {
                        SharedMemData.instance.focusedExplorerView.ReloadForce(this, true);
                    }
                    else if(response.code == "33101")
                    {
                        requestDisplayName(newName, ++sameCount);
                    }
                    else {
                        ExplorerError.showErrorMessage(response.message);
                    }
                }, (string msg) =>
                {
                        ExplorerError.showErrorMessage(msg);
                });
            }
            else
            {
                FileRenameRequest request = new FileRenameRequest();
                request.fileManagementNumber = this.folderItem.id;
                request.fileName = newName;
                request.request((BELBELIOResponse response) =>
                {
                    if (response.isSuccess())
                    {
                        SharedMemData.instance.focusedExplorerView.ReloadForce(this, true);
                    }
                    else {
                        ExplorerError.showErrorMessage(response.message);
                    }

                }, (string msg) =>
                {
                    ExplorerError.showErrorMessage(msg);
                });
            }
        }

        public override void setDisplayName(string newName)
        {
            // Renaming to the same name sends no request. A forced reload happens only when
            // fileVer is -1.
            if (getDisplayName() == newName)
            {
                if (folderItem.fileVer == -1)
                    SharedMemData.instance.focusedExplorerView.ReloadForce(this, true);

                return;
            }

            this.requestDisplayName(newName);
        }

        public override string getPath()
        {
            if (folderItem != null) {
                return folderItem.path;
            }
            else
            {
                return "";
            }
        }

        protected override float getOpacity()
        {
            if (this.isHidden) {
                return 0.5f;
            }
            else
            {
                return 1.0f;
            }
            
        }

        protected override string getTypeName()
        {
            return shInfo.szTypeName;
        }

        /// <summary>
        /// Directories show an empty size; files are formatted from folderItem.size by
        /// Utils.ToFileSizeStr.
        /// </summary>
        protected override string getFileSize()
        {
            if (isDirectory())
            {
                return "";
            }
            return Utils.ToFileSizeStr(folderItem.size);
        }

        protected override Int64 getFileLength()
        {
            return folderItem.size;
        }

        /// <summary>
        /// Formats a byte count through the Shlwapi function, using an 11-character buffer whose
        /// capacity is passed as its size.
        /// </summary>
        public static string StrFormatByteSize(Int64 filesize)
        {
            StringBuilder sb = new StringBuilder(11);
            StrFormatByteSize(filesize, sb, sb.Capacity);
            return sb.ToString();
        }

        protected override bool isLock()
        {
            return folderItem != null && folderItem.passwordYn == "Y";
        }

        /// <summary>
        /// Every node shares the root's dictionary. This returns null when _root is unset, and
        /// addDirectoryDict/removeDirectoryDict dereference the result without checking.
        /// </summary>
        public override Dictionary<string, List<BELBELIOItem>> getDirectoryDict()
        {
            if (_root != null) {
                return ((RemoteItem)_root)._directoryDict;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Only a 21-character value matching "yyyy-MM-dd HH:mm:ss.0" is parsed, then reformatted
        /// in the current culture's default date/time form. Any other length is returned unchanged.
        /// A value of the right length that does not fit the pattern makes ParseExact throw
        /// FormatException.
        /// </summary>
        protected override string getModifyDate()
        {
            string currentFormatString = "yyyy-MM-dd HH:mm:ss.0";

            if (folderItem.updateDate.Length == currentFormatString.Length)
            {
                DateTime currentDateTime = DateTime.ParseExact(folderItem.updateDate, currentFormatString, null);
                return string.Format("{0}", currentDateTime);
            }
            else
            {
                return folderItem.updateDate;
            }
        }

        protected override string getCreatedDate()
        {
            string currentFormatString = "yyyy-MM-dd HH:mm:ss.0";

            if (folderItem.registrationDate.Length == currentFormatString.Length)
            {
                DateTime currentDateTime = DateTime.ParseExact(folderItem.registrationDate, currentFormatString, null);
                return string.Format("{0}", currentDateTime);
            }
            else
            {
                return folderItem.registrationDate;
            }
        }

        /// <summary>
        /// True for myFolder, guest, share, together and file; false for every root kind and for
        /// movieStreaming.
        /// </summary>
        public override bool canModify()
        {
            return folderType > RemoteFolderType.movieStreaming;
        }

        // Remote children come from the server's listing (ReloadForce); local shell changes
        // never name a remote path.
        public override void createSubItem(string path) { }

        /// <summary>
        /// Intentionally empty, like createSubItem.
        /// </summary>
        public override void deleteSubItem(string path) { }

        public override void changeSubItem(string path) { }

        public override void renameSubItem(string oldPath, string newPath) { }

        protected override bool getHasMemo()
        {
            if (this.folderItem.memoYn == "Y")
                return true;
            else
                return false;
        }

        public Int64 managedNumber()
        {
            return this.folderItem.id;
        }

        public void setManagedNumber(Int64 number)
        {
            if (this.folderItem != null)
                this.folderItem.id = number;
        }
        public string EncryptedOwnerId()
        {
            return this.folderItem.encOwnerId;
        }

        public void setEncryptedOwnerId(string ownerId)
        {
            if (this.folderItem != null)
                this.folderItem.encOwnerId = ownerId;
        }

        /// <summary>
        /// Clears the children. With lazy loading, it adds DummyChild so the tree shows an expander
        /// before the real listing is loaded.
        /// </summary>
        public virtual void ResetChildren(bool lazyLoadChildren)
        {
            Items.Clear();
            if (lazyLoadChildren) {
                Items.Add(DummyChild);
            }
        }

        /// <summary>
        /// True only when the sole child is the shared DummyChild instance, meaning the children
        /// have not been loaded yet.
        /// </summary>
        public virtual bool HasDummyChild
        {
            get
            {
                if (Items != null && Items.Count == 1 && Items[0] == DummyChild) {
                    return true;
                }
                return false;
            }
        }

        public virtual void Clean()
        {
            Items.Clear();
        }

        public void Add(BELBELIOItem item)
        {
            Items.Add(item);
        }

        /// <summary>
        /// Maps the server's folder type codes "0" to "4" to folder kinds. Any other value,
        /// including a missing one, gives RemoteFolderType.file.
        /// </summary>
        private RemoteFolderType convertFolderType()
        {
            if (folderItem.folderType == "0")
            {
                return RemoteFolderType.movieStreaming;
            }
            else if (folderItem.folderType == "1")
            {
                return RemoteFolderType.myFolder;
            }
            else if (folderItem.folderType == "2")
            {
                return RemoteFolderType.share;
            }
            else if (folderItem.folderType == "3")
            {
                return RemoteFolderType.together;
            }
            else if (folderItem.folderType == "4")
            {
                return RemoteFolderType.guest;
            }
            
            return RemoteFolderType.file;
        }

        public RemoteFolderType getFolderType()
        {
            return folderType;
        }

        /// <summary>
        /// Assumes _root is set and is a RemoteItem; the cast throws otherwise.
        /// </summary>
        public RemoteFolderType GetRootFolderType()
        {
            return ((RemoteItem)_root).getFolderType();
        }

        public string GetRootName()
        {
            return _root.Name;
        }

        /// <summary>
        /// Changing the kind changes the cache key, so the icon and type name are resolved again
        /// immediately.
        /// </summary>
        public void setFolderType(RemoteFolderType folderType)
        {
            this.folderType = folderType;
            loadFileInfo(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dormenotmp"));
        }

        /// <summary>
        /// Indexes an item by its Path, or by its Name when Path is null or empty, and skips items
        /// where both are empty. A repeated path appends to that path's list instead of replacing
        /// it.
        /// </summary>
        public void addDirectoryDict(RemoteItem item)
        {
            String path = item.Path;
            if (path == null || path.Length == 0) path = item.Name;
            if (path.Length == 0) return;
            Dictionary<string, List<BELBELIOItem>> dict = getDirectoryDict();
            if (dict.ContainsKey(path))
            {
                dict[path].Add(item);
            }
            else
            {
                List<BELBELIOItem> itemList = new List<BELBELIOItem>();
                itemList.Add(item);
                dict.Add(path, itemList);
            }
        }

        /// <summary>
        /// Removes the item's descendants first by recursing through Items, then the item itself. A
        /// path's entry is dropped once its list is empty. Nothing happens when the item's path is
        /// not indexed.
        /// </summary>
        public void removeDirectoryDict(RemoteItem item)
        {
            String path = item.Path;
            Dictionary<string, List<BELBELIOItem>> dict = getDirectoryDict();
            if (dict.ContainsKey(path))
            {
                foreach (BELBELIOItem subItem in item.Items)
                {
                    removeDirectoryDict(subItem as RemoteItem);
                }

                dict[path].Remove(item);
                if (dict[path].Count == 0)
                    dict.Remove(path);
            }
        }

        /// <summary>
        /// Ownership means the session user id equals the folder's encrypted owner id; isMine and
        /// the share-icon choice in loadFileInfo use the same comparison.
        /// </summary>
        public bool isMine()
        {
            return SharedObject.instance.CurrentSession.userId == this.folderItem.encOwnerId;
        }

        public bool isShareable()
        {
            return folderType == RemoteFolderType.share || folderType == RemoteFolderType.together;
        }

        /// <summary>
        /// Unlock state is tracked centrally in SharedMemData by management number, so it is shared
        /// by every item with the same id.
        /// </summary>
        public bool isUnlock()
        {
            return SharedMemData.instance.isUnlockFolder (managedNumber());
        }

        public bool isGuest()
        {
            return folderType == RemoteFolderType.guest || folderType == RemoteFolderType.guestRoot;
        }

        public void unlock()
        {
            SharedMemData.instance.unlockFolder(managedNumber());
        }

        public string temporaryFileName
        {
            get
            {
                // Appends ".dormeno" to the display name, so "a.txt" becomes "a.txt.dormeno".
                return String.Format("{0}{1}", this.Name, ".dormeno");
            }
        }
    }

    /// <summary>
    /// A standalone node for a file/folder tree, separate from RemoteItem. Parent links and
    /// per-node path segments are used to build full paths and folder sizes.
    /// </summary>
    public class BELBELIOFile
    {
        public bool isFolder {get; set;}
        public bool isRemote { get; set;}
        public Int64 managementNumber { get; set; }
        public Int64 ownerId { get; set; }
        public string updateId { get; set; }
        public string encryptOwnerId { get; set; }
        public bool isFavorite{ get; set; }
        public string path { get; set; }
        public bool isEncrypted { get; set; }
        public string description { get; set; }
        public string mimeType
        {
            // Looks up the MIME type from Name's extension through MimeTypeMap, ignoring the
            // extention property.
            get { return BELBELIO.Common.MimeTypeMap.GetMimeType(Path.GetExtension(Name)); }
        }
        public string Name { get; set; }
        public BELBELIOFolder Parent { get; set; }
        public string CreatedDate { get; set; }
        public string UpdatedDate { get; set; }
        public string extention { get; set; }
        public string version { get; set; }
        public string thumbnailPath { get; set; }
        public string serverUrl { get; set; }

        private long _size;
        /// <summary>
        /// Folders always report 0; their content size comes from BELBELIOFolder.TotalSize.
        /// </summary>
        public long size {
            get {
                if (this.isFolder)
                    return 0;
                else
                {
                    return this._size;
                }
            }
            set { this._size = value; }
        }


        /// <summary>
        /// A file node. The size goes through the property setter, so it is stored even though
        /// folders later report 0.
        /// </summary>
        public BELBELIOFile(BELBELIOFolder parent, string Name, long size)
        {
            this.isFolder = false;
            this.Name = Name;
            this.Parent = parent;
            this.size = size;
        }

        /// <summary>
        /// Joins the parent's directory path with this node's own path segment. Parent must be
        /// non-null, or this throws.
        /// </summary>
        public string getFullPath(string basePath)
        {
            return this.Parent.getDirectoryPath(basePath) + this.path;
        }
    }

    public class BELBELIOFolder : BELBELIOFile
    {
        public List<BELBELIOFolder> Children { get; set; }

        /// <summary>
        /// Calls the base constructor and then switches isFolder to true, so the size getter
        /// reports 0 for this node from then on.
        /// </summary>
        public BELBELIOFolder(BELBELIOFolder parent, string Name, long size)
            : base(parent, Name, size)
        {
            this.isFolder = true;
            this.Children = new List<BELBELIOFolder>();
        }

        /// <summary>
        /// Sets child.Parent as well, so getDirectoryPath can walk back up from the child. A child
        /// added twice appears twice in Children.
        /// </summary>
        public void AddChild(BELBELIOFolder child)
        {
            this.Children.Add(child);
            child.Parent = this;
        }

        /// <summary>
        /// Concatenates path segments from the top down. The walk stops at a node with no parent or
        /// whose own path equals basePath. No separator is added between segments: with segments
        /// "/base" and "/x/", the result is "/base/x/".
        /// </summary>
        public string getDirectoryPath(string basePath)
        {
            if (Parent == null || path == basePath)
            {
                return path;
            }
            else
            {
                return Parent.getDirectoryPath(basePath) + path;
            }
        }

        /// <summary>
        /// Recursive depth-first sum: folder children contribute their own TotalSize, other
        /// children their size. An empty folder totals 0.
        /// </summary>
        public Int64 TotalSize()
        {
            Int64 totalSize = 0;
            foreach (var child in this.Children)
            {
                if (child.isFolder)
                {
                    totalSize += child.TotalSize();
                }
                else
                {
                    totalSize += child.size;
                }
            }
            return totalSize;
        }
    }
}
