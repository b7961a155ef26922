/*
 * Builds a queue of local downloads from remote files and folders and drives it one item at a time
 * for a WPF download window. addDownloadFiles walks the selection recursively, fetching folder
 * contents from the server, stages Downloader entries, and then merges them into the flat
 * downloadList and into the tree shown to the user. The ProcessNextItem event, wired to StartNext,
 * advances the queue. A folder gets a local directory. A file goes through existing-file prompts,
 * a disk space check and a server lookup, and then a background thread downloads it. Each
 * download's Completed handler raises ProcessNextItem again through the dispatcher, and an empty
 * queue ends in downloadComplete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using QuareLin.Model;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    /// <summary>
    /// Binding target of the download window; the string and progress properties are refreshed
    /// through NotifyPropertyChanged, and progress events from download threads feed them.
    /// </summary>
    public class DownloadViewModel : ViewModelBase
    {
        /// <summary>
        /// Flat processing order across every batch. A folder is added only after all of its
        /// descendants, so for folder A holding x.txt the order is x.txt, then A. downloadComplete
        /// removes entries marked Done.
        /// </summary>
        private List<Downloader> downloadList = new List<Downloader>();

        /// <summary>
        /// Staging list for the batch addDownloadFiles is building; it is merged into downloadList
        /// only when the whole batch succeeds.
        /// </summary>
        private List<Downloader> appendingDownloadList = new List<Downloader>();

        /// <summary>
        /// Staged top-level entries only; nested entries are attached to their folder's node
        /// through its add call.
        /// </summary>
        private List<Downloader> appendingTreeViewItems = new List<Downloader>();

        /// <summary>
        /// Called with true when the queue finishes or when the window closes.
        /// </summary>
        public System.Action<bool> reloadHandler;

        /// <summary>
        /// Size of the file now downloading; the per-file percent in ProgressChanged divides by it.
        /// </summary>
        private double _unitDownloadSize = 0.0;

        /// <summary>
        /// Sum of queued file sizes across batches; folders add nothing to it.
        /// </summary>
        private double _totalDownloadSize = 0.0;

        private double _unitProgress = 0.0;

        private double _totalProgress = 0.0;

        private Thread _downloadThread = null;

        private string _downloadBasePath;

        private string _downloadTotalProgress;

        private string _downloadProgress;

        private string _remainingTime;

        /// <summary>
        /// Sum of sizes of files whose download reported success; ProgressChanged adds the live
        /// byte count to it to get overall progress.
        /// </summary>
        private double _completedDownloadSize = 0.0;

        private Downloader _currentDownloadFile;

        private double _currentSpeed = 0.0;

        /// <summary>
        /// Elapsed seconds of earlier items, added to in findNextDownloader.
        /// </summary>
        private double _totalDownloadElapsedSeconds = 0.0;

        private double _currentDownloadElapsedSeconds = 0.0;

        /// <summary>
        /// Counts files sent for a server lookup and is shown as the first number of fileIndex;
        /// folders and skipped files do not raise it.
        /// </summary>
        private int currentFileIndex;

        /// <summary>
        /// Set to PAUSED while the close prompt is open, so StartDownload suspends any thread it
        /// starts then; set to COMPLETED by downloadComplete.
        /// </summary>
        private TRANSFER_STATUS taskStatus = TRANSFER_STATUS.READY;

        /// <summary>
        /// READY or COMPLETED means no run is active: addDownloadFiles starts one, and
        /// findNextDownloader takes the first entry. PROGRESSING makes findNextDownloader step on
        /// from the current entry.
        /// </summary>
        private TRANSFER_STATUS downloadStatus = TRANSFER_STATUS.READY;

        /// <summary>
        /// Running totals across batches, used for fileIndex and the summary line.
        /// </summary>
        private int fileCount;

        private int folderCount;

        /// <summary>
        /// Per-batch counts, reset at each addDownloadFiles call, so an abandoned batch can be
        /// subtracted from the totals and the 3000 limit applies per batch.
        /// </summary>
        private int appendFileCount;

        private int appendFolderCount;

        /// <summary>
        /// Raised when a download thread starts and lowered in Completed.
        /// </summary>
        private int _activeDownloadCount = 0;

        /// <summary>
        /// Set from the dialog's apply-to-all answer; when true, checkDownloadFileStatus reuses the
        /// stored choice for partial files instead of asking.
        /// </summary>
        protected bool applyAllResumeDownloadType = false;

        /// <summary>
        /// Same as above for target files that already exist.
        /// </summary>
        protected bool applyAllCompleteDownloadType = false;

        /// <summary>
        /// Guards the queue lookup in StartNext, the counters touched from download threads and the
        /// tree rebuild in DoClearJobs.
        /// </summary>
        private object _lockObject = new object();

        public RelayCommand ClearCommand { get; set; }

        public RelayCommand CloseButtonCommand { get; set; }

        public double unitDownloadSize
        {
            get
            {
                return this._unitDownloadSize;
            }
            set
            {
                this._unitDownloadSize = value;
                base.NotifyPropertyChanged("unitDownloadSize");
            }
        }

        public double totalDownloadSize
        {
            get
            {
                return this._totalDownloadSize;
            }
            set
            {
                this._totalDownloadSize = value;
                base.NotifyPropertyChanged("totalDownloadSize");
            }
        }

        public double unitProgress
        {
            get
            {
                return this._unitProgress;
            }
            set
            {
                this._unitProgress = value;
                // Also refreshes speed, elapsed time and remaining time, so ProgressChanged sets
                // the backing fields for those before it sets this property.
                base.NotifyPropertyChanged("unitProgress");
                base.NotifyPropertyChanged("downloadSpeed");
                base.NotifyPropertyChanged("elapsedTime");
                base.NotifyPropertyChanged("remainingTime");
            }
        }

        public double totalProgress
        {
            get
            {
                return this._totalProgress;
            }
            set
            {
                this._totalProgress = value;
                base.NotifyPropertyChanged("totalProgress");
            }
        }

        private Thread downloadThread
        {
            get
            {
                return this._downloadThread;
            }
            set
            {
                this._downloadThread = value;
            }
        }

        public string downloadBasePath
        {
            get
            {
                return this._downloadBasePath;
            }
            set
            {
                this._downloadBasePath = value;
                // Setting the path also refreshes downloadFileName and fileIndex;
                // requestDownloadServer relies on this to update both for each new file.
                base.NotifyPropertyChanged("downloadBasePath");
                base.NotifyPropertyChanged("downloadFileName");
                base.NotifyPropertyChanged("fileIndex");
            }
        }

        public string downloadTotalProgress
        {
            get
            {
                return this._downloadTotalProgress;
            }
            set
            {
                this._downloadTotalProgress = value;
                base.NotifyPropertyChanged("downloadTotalProgress");
            }
        }

        public string downloadProgress
        {
            get
            {
                return this._downloadProgress;
            }
            set
            {
                this._downloadProgress = value;
                base.NotifyPropertyChanged("downloadProgress");
            }
        }

        public string remainingTime
        {
            get
            {
                return this._remainingTime;
            }
            set
            {
                this._remainingTime = value;
                base.NotifyPropertyChanged("remainingTime");
            }
        }

        public string fileIndex
        {
            get
            {
                // For the third file of ten this reads 3/10; currentFileIndex is raised in
                // requestDownloadServer before the server answers.
                return string.Format("{0}/{1}", this.currentFileIndex, this.fileCount);
            }
        }

        public string currentDownloadItemSummary
        {
            get
            {
                // N0 groups digits, so 1234 files show as 1,234; the size is the running
                // totalDownloadSize.
                return string.Format("파일 : {0}    폴더 : {1}    크기 : {2}", this.fileCount.ToString("N0"), this.folderCount.ToString("N0"), TransferUtils.getDisplaySize(this.totalDownloadSize));
            }
        }

        public string downloadFileName
        {
            get
            {
                // The field is read once into a local, so a clear between the null check and the
                // use cannot reach it; no current item gives an empty name.
                Downloader downloader = this._currentDownloadFile;
                if (downloader != null)
                {
                    return downloader.fileName;
                }
                else
                {
                    return "";
                }
            }
        }

        public string downloadSpeed
        {
            get
            {
                return TransferUtils.getDisplaySize(this._currentSpeed) + "/s";
            }
        }

        public string elapsedTime
        {
            get
            {
                // Adds the elapsed seconds of earlier items to the last reported time of the
                // current one.
                return TransferUtils.getDisplayTime(this._totalDownloadElapsedSeconds + this._currentDownloadElapsedSeconds);
            }
        }

        /// <summary>
        /// Root nodes of the tree the window shows; nested items hang under their folder nodes.
        /// </summary>
        public ObservableCollection<Downloader> downloadTreeViewItems { get; set; } = new ObservableCollection<Downloader>();

        public bool isCloseWindowWhenComplete { get; set; }

        public bool isShutdownWhenComplete { get; set; }

        protected event EventHandler ProcessNextItem;

        public event EventHandler OnRequestClose;

        public DownloadViewModel()
        {
            // StartNext runs synchronously on each raise, so folders and skipped files chain
            // nested StartNext calls on the same stack.
            this.ProcessNextItem += this.StartNext;

            this.ClearCommand = new RelayCommand(this.DoClearJobs);
            this.CloseButtonCommand = new RelayCommand(this.closeDownloadWindow);
        }

        /// <summary>
        /// Runs on the finalizer thread; any failure while clearing is swallowed.
        /// </summary>
        ~DownloadViewModel()
        {
            Logging.logMessage("Destroy DownloadViewModel", LogLevel.WARN);
            try
            {
                this.appendingDownloadList.Clear();
                this.appendingTreeViewItems.Clear();
                this.downloadList.Clear();
                this.downloadTreeViewItems.Clear();
                this._currentDownloadFile = null;
            }
            catch (Exception)
            {
            }
            GC.SuppressFinalize(this);
        }

        public void removeAllItems()
        {
            // Empties both queues and the tree and forgets the current item; counters, statuses
            // and apply-to-all flags keep their values.
            this.appendingDownloadList.Clear();
            this.appendingTreeViewItems.Clear();
            this.downloadList.Clear();
            this.downloadTreeViewItems.Clear();
            this._currentDownloadFile = null;
        }

        
        /// <summary>
        /// Every entry in items must be a RemoteItem, or the cast throws. A false result from any
        /// item abandons the staged batch, and downloadList and the counts stay as they were.
        /// </summary>
        public void addDownloadFiles(LocalDirectoryItem localFolder, List<BELBELIOItem> items)
        {
            // Per-batch state is reset, while fileCount, folderCount and totalDownloadSize keep
            // growing across batches.
            this.appendFileCount = 0;
            this.appendFolderCount = 0;
            this.appendingDownloadList.Clear();
            this.appendingTreeViewItems.Clear();
            using (List<BELBELIOItem>.Enumerator enumerator = items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Each top-level item starts at level 0 with no parent, so it becomes a root
                    // of the tree.
                    if (!this.addDownloadFile(0, localFolder, (RemoteItem)enumerator.Current, null))
                    {
                        // The abandoned batch leaves the summary as it was before.
                        this.fileCount -= this.appendFileCount;
                        this.folderCount -= this.appendFolderCount;
                        this.totalDownloadSize -= this.appendingDownloadList.Where(d => !d.isFolder).Sum(d => d.size);
                        return;
                    }
                }
            }
            // Reached with an empty selection or when every item was skipped for an invalid name.
            if (this.appendingDownloadList.Count == 0)
            {
                
                BELBELIOMessageBox.Show("다운로드할 항목이 없습니다.");
                // OnRequestClose is raised without a null check, so a handler must be attached
                // before this runs; view is passed as the sender.
                this.OnRequestClose(this.view, new EventArgs());
                return;
            }
            this.appendingDownloadList.ForEach(delegate (Downloader item)
            {
                this.downloadList.Add(item);
            });
            this.appendingTreeViewItems.ForEach(delegate (Downloader item)
            {
                this.downloadTreeViewItems.Add(item);
            });
            base.NotifyPropertyChanged("currentDownloadItemSummary");
            // While a run is PROGRESSING the new entries are only appended, and findNextDownloader
            // reaches them by stepping through downloadList.
            if (this.downloadStatus == TRANSFER_STATUS.READY || this.downloadStatus == TRANSFER_STATUS.COMPLETED)
            {
                this.ProcessNextItem(this, EventArgs.Empty);
            }
        }

        private bool addDownloadFile(int level, LocalDirectoryItem localFolder, RemoteItem file, Downloader parent = null)
        {
            Downloader downloader = new Downloader(file);
            // The as cast gives null when Parent is not a RemoteItem.
            downloader.remoteFolder = (file.Parent as RemoteItem);
            downloader.targetFolder = localFolder;
            // The check runs before the current item is counted, and a folder is counted before
            // its contents, so with 3000 already counted one more item is still taken and the call
            // after it fails.
            if (this.appendFileCount + this.appendFolderCount > 3000)
            {
                
                BELBELIOMessageBox.Show(string.Format("너무 많은 파일/폴더가 선택되었습니다.\n한번에 다운로드할 수 있는 파일/폴더 갯수는 {0}개 입니다.", 3000));
                this.OnRequestClose(this.view, new EventArgs());
                return false;
            }
            // A bad name on either the remote item or the Downloader skips only that item, and for
            // a folder its whole subtree, without failing the batch.
            if (!isValidItemName(file.Name) || !isValidItemName(downloader.fileName))
            {
                Logging.logMessage(string.Format("Skip item with invalid name = {0}", file.Name), LogLevel.WARN);
                return true;
            }
            if (file.isDirectory())
            {
                // Only folders go through the permission check here.
                if (!this.checkPermission(file))
                {
                    
                    BELBELIOMessageBox.Show("권한이 없습니다.");
                    this.OnRequestClose(this.view, new EventArgs());
                    return false;
                }
                if (file.IsLock)
                {
                    Session currentSession = SharedObject.instance.CurrentSession;
                    // A locked folder is accepted only when the current user owns it and is not a
                    // guest; unlike the other failures, this one does not raise OnRequestClose.
                    if (file.EncryptedOwnerId() != currentSession.userId || currentSession.isGuest())
                    {
                        BELBELIOMessageBox.Show("비밀번호가 설정된 폴더는 하위 파일/폴더만 다운로드가 가능합니다.");

                        return false;
                    }
                }
                // A folder's path is its parent's path, or the chosen local folder for a top-level
                // folder, plus its name, e.g. C:\Down/A, then C:\Down/A/B; files further down take
                // the folder's path itself.
                downloader.savePath = string.Format("{0}/{1}", (parent == null) ? localFolder.Path : parent.savePath, file.Name);
                downloader.IsExpanded = true;
                // Counted before its contents are listed, so the limit check includes the folder.
                this.appendFolderCount++;
                this.folderCount++;
                // Fetches the folder's contents from the server on the calling thread; null means
                // the request failed. Each child must be a RemoteItem, as the foreach casts it.
                ObservableCollection<BELBELIOItem> children = new RemoteItemProvider(false).GetItemsSync(file, DisplayType.List, 1);
                if (children == null)
                {
                    
                    BELBELIOMessageBox.Show("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    this.OnRequestClose(this.view, new EventArgs());
                    return false;
                }
                foreach (RemoteItem remoteItem in children)
                {
                    // The first failing descendant fails every level above it, ending the batch.
                    if (!this.addDownloadFile(level + 1, localFolder, remoteItem, downloader))
                    {
                        return false;
                    }
                }
                Logging.logMessage("-================>" + downloader.fileName + " ===== " + downloader.fileName, LogLevel.WARN);
            }
            // A top-level entry also becomes a tree root, and a nested one becomes a child of its
            // folder node; either way it joins the flat list after any contents already added.
            if (parent == null)
            {
                if (!downloader.isFolder)
                {
                    this.appendFileCount++;
                    this.fileCount++;
                    // Only files add to the size total; the abandon path in addDownloadFiles
                    // subtracts the same staged file sizes.
                    this.totalDownloadSize += downloader.size;
                    downloader.savePath = string.Format("{0}", localFolder.Path);
                }
                this.appendingDownloadList.Add(downloader);
                this.appendingTreeViewItems.Add(downloader);
            }
            else
            {
                if (!downloader.isFolder)
                {
                    this.appendFileCount++;
                    this.fileCount++;
                    this.totalDownloadSize += downloader.size;
                    downloader.savePath = string.Format("{0}", parent.savePath);
                }
                this.appendingDownloadList.Add(downloader);
                parent.add(downloader);
            }
            return true;
        }

        /// <summary>
        /// Rejects empty names, the dot entries and any name containing a character from
        /// Path.GetInvalidFileNameChars, so names such as .. or a/b are refused.
        /// </summary>
        private static bool isValidItemName(string name)
        {
            return !string.IsNullOrEmpty(name)
                && name != "."
                && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }

        public Downloader findNextDownloader()
        {
            // Adds the current item's last reported elapsed time before moving on, for
            // elapsedTime.
            this._totalDownloadElapsedSeconds += this._currentDownloadElapsedSeconds;
            // An empty queue clears the current item and returns null, which StartNext treats as
            // the end of the run.
            if (this.downloadList.Count == 0)
            {
                this._currentDownloadFile = null;
                return null;
            }
            Downloader result = null;
            // A new run starts from the first entry, which after downloadComplete is the first
            // entry not marked Done, and switches the status to PROGRESSING.
            if (this.downloadStatus == TRANSFER_STATUS.READY || this.downloadStatus == TRANSFER_STATUS.COMPLETED)
            {
                result = this.downloadList.First<Downloader>();
                if (result != null)
                {
                    this.downloadStatus = TRANSFER_STATUS.PROGRESSING;
                }
            }
            else
            {
                // During a run, the entry after the current one is next: with three entries and
                // the current one at index 1, index 2 is returned. If the current item is not in
                // the list, IndexOf gives -1 and the first entry is taken.
                int index = this.downloadList.IndexOf(this._currentDownloadFile);
                if (this.downloadList.Count > index + 1)
                {
                    index++;
                    result = this.downloadList.ElementAt(index);
                }
                else
                {
                    // At the end of the list, the first entry still in Progress state is returned;
                    // none gives null, which ends the run.
                    foreach (Downloader downloader in this.downloadList)
                    {
                        if (downloader.state == TransferState.Progress)
                        {
                            return downloader;
                        }
                    }
                    return null;
                }
            }
            return result;
        }

        [Obsolete]
        public void StartDownload(Downloader downloader)
        {
            int queuedCount = 0;
            lock (this._lockObject)
            {
                queuedCount = this.downloadList.Count;
                SharedObject.instance.nowDownloading = true;
            }
            // Nothing starts when the queue is empty at this point, for instance after the close
            // prompt's removeAllItems.
            if (queuedCount != 0)
            {
                try
                {
                    // Handlers are attached before the thread starts, so no event of this download
                    // comes before they are in place.
                    downloader.Completed += new EventHandler(this.Completed);
                    downloader.ResumablityChanged += new EventHandler<BELBELIODownloadStatusChangedEventArgs>(this.ResumablityChanged);
                    downloader.ProgressChanged += new EventHandler<BELBELIODownloadProgressChangedEventArgs>(this.ProgressChanged);
                    Thread thread = new Thread(new ThreadStart(downloader.startDownload))
                    {
                        Name = downloader.fileName
                    };
                    // Set before starting, so the first ProgressChanged divides by this file's
                    // size.
                    this.unitDownloadSize = downloader.size;
                    lock (this._lockObject)
                    {
                        this._activeDownloadCount++;
                    }
                    thread.IsBackground = true;
                    thread.Start();
                    // If the close prompt is open, the new thread gets 100 ms to run and is then
                    // suspended; OnWindowClosing later resumes or aborts it.
                    if (this.taskStatus == TRANSFER_STATUS.PAUSED)
                    {
                        Thread.Sleep(100);
                        thread.Suspend();
                    }
                    // Only the latest thread is kept; Completed clears it, and OnWindowClosing
                    // suspends, resumes or aborts it.
                    this.downloadThread = thread;
                }
                catch
                {
                }
            }
        }

        protected bool checkLocalDiskSpace(Downloader downloader)
        {
            string savePath = downloader.savePath;
            Logging.logMessage(string.Format("content path = {0}", savePath), LogLevel.WARN);
            // The drive comes from the save path, and only its free space is compared with the
            // whole file size; a partial file already on disk is not subtracted.
            DriveInfo driveInfo = new DriveInfo(savePath);
            return driveInfo.AvailableFreeSpace >= downloader.size;
        }

        private bool checkPermission(RemoteItem folder)
        {
            folder.GetRootFolderType();
            return TransferUtils.checkParentFolderPermission(folder, FolderPermissionType.DOWNLOAD, false);
        }

        /// <summary>
        /// Returns true to download the file. It returns false to skip it and mark it completed.
        /// For savePath "C:\Down/A" and "x.txt", the target is "C:\Down/A/x.txt" and the partial
        /// file is "C:\Down/A/x.txt.dormeno".
        /// </summary>
        protected bool checkDownloadFileStatus(Downloader downloader)
        {
            string targetPath = string.Format("{0}/{1}", downloader.savePath, downloader.fileName);
            string partialPath = string.Format("{0}{1}", targetPath, ".dormeno");
            FileInfo targetFile = new FileInfo(targetPath);
            // Empty leftovers are deleted first, so an empty target or partial file counts as
            // absent and the file downloads with no prompt.
            if (targetFile.Exists && targetFile.Length == 0L)
            {
                targetFile.Delete();
                targetFile = new FileInfo(targetPath);
            }
            FileInfo partialFile = new FileInfo(partialPath);
            if (partialFile.Exists && partialFile.Length == 0L)
            {
                partialFile.Delete();
                partialFile = new FileInfo(partialPath);
            }
            // An existing target takes precedence; the partial file is examined only when no
            // target exists.
            if (targetFile.Exists)
            {
                // With apply-to-all on, the stored choice from the earlier dialog is used without
                // asking.
                if (this.applyAllCompleteDownloadType)
                {
                    downloader.fileWriteSate = this.fileCompleteDownloadType;
                    if (this.fileCompleteDownloadType != FileWriteSate.SKIP)
                    {
                        return true;
                    }
                    downloader.state = TransferState.Done;
                    return false;
                }
                string message = "파일명 : " + downloader.fileName;
                // The dialog returns RESULT, where O overwrites, N creates a new file and anything
                // else skips, and APPLY_ALL, which stores the choice for later files.
                Dictionary<string, object> answer = FileExistMessageBox.Show(message, "동일한 이름의 파일이 있습니다\n덮어쓰시겠습니까?", FileMessageBoxActionType.DOWNLOAD);
                this.applyAllCompleteDownloadType = (bool)answer["APPLY_ALL"];
                string choice = (string)answer["RESULT"];
                if (choice == "O")
                {
                    downloader.fileWriteSate = FileWriteSate.OVERWRITE;
                    this.fileCompleteDownloadType = FileWriteSate.OVERWRITE;
                }
                else
                {
                    if (choice == "N")
                    {
                        downloader.fileWriteSate = FileWriteSate.CREATENEW;
                        this.fileCompleteDownloadType = FileWriteSate.CREATENEW;
                    }
                    else
                    {
                        downloader.fileWriteSate = FileWriteSate.SKIP;
                        this.fileCompleteDownloadType = FileWriteSate.SKIP;
                        downloader.state = TransferState.Done;
                        return false;
                    }
                }
            }
            else
            {
                // Here O appends to the partial file, N starts over by overwriting, and anything
                // else skips.
                if (partialFile.Exists && partialFile.Length > 0L)
                {
                    if (this.applyAllResumeDownloadType)
                    {
                        downloader.fileWriteSate = this.fileResumeDownloadType;
                        if (this.fileResumeDownloadType != FileWriteSate.SKIP)
                        {
                            return true;
                        }
                        downloader.state = TransferState.Done;
                        return false;
                    }
                    string message = "파일명 : " + downloader.fileName;
                    Dictionary<string, object> answer = FileExistMessageBox.Show(message, "전송 중 실패한 파일입니다.\n이어받으시겠습니까?", FileMessageBoxActionType.DOWNLOAD_CONTINUE);
                    this.applyAllResumeDownloadType = (bool)answer["APPLY_ALL"];
                    string choice = (string)answer["RESULT"];
                    if (choice == "O")
                    {
                        // The resume choice is stored apart from the existing-file choice, so the
                        // two dialogs remember separate answers.
                        this.fileResumeDownloadType = FileWriteSate.APPEND;
                        downloader.fileWriteSate = FileWriteSate.APPEND;
                    }
                    else
                    {
                        if (choice == "N")
                        {
                            this.fileResumeDownloadType = FileWriteSate.OVERWRITE;
                            downloader.fileWriteSate = FileWriteSate.OVERWRITE;
                        }
                        else
                        {
                            this.fileResumeDownloadType = FileWriteSate.SKIP;
                            downloader.fileWriteSate = FileWriteSate.SKIP;
                            downloader.state = TransferState.Done;
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        protected void requestDownloadServer(Downloader downloader, Action<DownloadServerInfoResponse.FileServer, DownloadServerInfoResponse.Nonce, DownloadServerInfoResponse.DownloadFileInfo> successHandler, Action<string, string> failedHandler)
        {
            // Raised before the server answers, so a failed lookup still counts toward fileIndex.
            this.currentFileIndex++;
            // The setter also refreshes downloadFileName and fileIndex for the new item.
            this.downloadBasePath = downloader.savePath;
            DownloadServerInfoRequest downloadServerInfoRequest = new DownloadServerInfoRequest();
            downloadServerInfoRequest.userId = SharedObject.instance.CurrentSession.userId;
            downloadServerInfoRequest.fileManagementNumber = downloader.fileManagementNumber;
            // The owner id is URL-encoded before it goes into the request.
            downloadServerInfoRequest.fileOwnerId = WebUtility.UrlEncode(downloader.fileOwnerID);
            downloadServerInfoRequest.callType = "C";
            // Both callbacks are optional. A reply that is not a success passes its code and
            // message, and a transport failure passes a null code with the failure text.
            downloadServerInfoRequest.request(delegate (DownloadServerInfoResponse response)
            {
                if (response.isSuccess())
                {
                    if (successHandler != null)
                    {
                        successHandler(response.fileServer, response.nonce, response.file);
                    }
                }
                else
                {
                    if (failedHandler != null)
                    {
                        failedHandler(response.code, response.message);
                    }
                }
            }, delegate (string failedMsg)
            {
                if (failedHandler != null)
                {
                    failedHandler(null, failedMsg);
                }
            });
        }

        /// <summary>
        /// The next item is started before the directory is created. Because ProcessNextItem runs
        /// StartNext synchronously, the directory is created only after that call returns. The
        /// empty placeholder of a folder dragged out ("C:\Down/A.dormeno") is removed, as a
        /// file's is in checkDownloadFileStatus.
        /// </summary>
        private void requestCreateFolder(Downloader downloader)
        {
            // Marking the folder Done lets downloadComplete drop it from downloadList.
            downloader.state = TransferState.Done;
            this.ProcessNextItem(this, EventArgs.Empty);
            string savePath = downloader.savePath;
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            FileInfo placeholder = new FileInfo(string.Format("{0}{1}", savePath, ".dormeno"));
            if (placeholder.Exists && placeholder.Length == 0L)
            {
                placeholder.Delete();
            }
        }

        public void StartNext(object sender, EventArgs e)
        {
            Downloader downloader = null;
            // Only the lookup is locked; the prompts and the server request that follow run
            // outside the lock.
            lock (this._lockObject)
            {
                downloader = this.findNextDownloader();
            }
            if (downloader != null)
            {
                // Set before any branch, so findNextDownloader steps on from this item when
                // ProcessNextItem is raised again.
                this._currentDownloadFile = downloader;
                if (downloader.isFolder)
                {
                    this.requestCreateFolder(downloader);
                }
                else
                {
                    // A skipped file is already marked Done by checkDownloadFileStatus; the next
                    // item starts at once on the same stack.
                    if (!this.checkDownloadFileStatus(downloader))
                    {
                        downloader.state = TransferState.Done;
                        this.ProcessNextItem(this, EventArgs.Empty);
                    }
                    else
                    {
                        // Not enough space ends the run with a close request; the item stays
                        // current and the queue does not advance.
                        if (!this.checkLocalDiskSpace(downloader))
                        {
                            BELBELIOMessageBox.Show("저장 공간이 부족합니다.");
                            downloader = null;
                            this.OnRequestClose(this.view, new EventArgs());
                        }
                        else
                        {
                            // On success the server details are copied onto the Downloader before
                            // StartDownload; on failure the item is marked Error and the queue
                            // moves on.
                            this.requestDownloadServer(downloader, delegate (DownloadServerInfoResponse.FileServer fileServer, DownloadServerInfoResponse.Nonce nonce, DownloadServerInfoResponse.DownloadFileInfo downloadFileInfo)
                            {
                                downloader.fileServer = fileServer;
                                downloader.nonceInfo = nonce;
                                downloader.downloadFileInfo = downloadFileInfo;
                                this.StartDownload(downloader);
                            }, delegate (string errorCode, string message)
                            {
                                downloader.state = TransferState.Error;
                                this.showAlert(message);
                                this.ProcessNextItem(this, EventArgs.Empty);
                            });
                        }
                    }
                }
            }
            else
            {
                // A null from findNextDownloader means nothing is left to start.
                this.downloadComplete();
            }
        }

        private void downloadComplete()
        {
            this.taskStatus = TRANSFER_STATUS.COMPLETED;
            this.downloadStatus = TRANSFER_STATUS.COMPLETED;
            // Walks backward, so removals do not shift entries not yet visited; entries in Error
            // or any other state stay for the next run.
            for (int i = this.downloadList.Count - 1; i >= 0; i--)
            {
                Downloader item = this.downloadList.ElementAt(i);
                if (item.state == TransferState.Done)
                {
                    this.downloadList.Remove(item);
                }
            }
            SharedObject.instance.nowDownloading = false;
            this._currentDownloadFile = null;
            if (this.reloadHandler != null)
            {
                this.reloadHandler(true);
            }
            // Shutdown takes precedence; the window is closed only when shutdown is off.
            if (this.isShutdownWhenComplete)
            {
                Utils.Shutdown();
            }
            else
            {
                if (this.isCloseWindowWhenComplete)
                {
                    this.OnRequestClose(this.view, new EventArgs());
                }
            }
        }

        private void ResumablityChanged(object sender, BELBELIODownloadStatusChangedEventArgs e)
        {
            if (e.ResumeSupported)
            {
                Logging.logMessage("Resume supported", LogLevel.WARN);
            }
        }

        private void ProgressChanged(object sender, BELBELIODownloadProgressChangedEventArgs e)
        {
            // Overall bytes are finished files plus the current file's received bytes. With 200 MB
            // queued, 50 MB finished and 30 MB received, this is 80 MB, or 40 percent.
            double received = this._completedDownloadSize + e.BytesReceived;
            // The division is on doubles, so a zero total gives NaN or infinity rather than an
            // exception.
            double percent = received / this.totalDownloadSize * 100.0;
            this.totalProgress = percent;
            // With zero speed no estimate is shown; otherwise the remaining bytes are divided by
            // the speed, so 120 MB at 4 MB/s is 30 seconds.
            if (e.CurrentSpeed == 0f)
            {
                this.remainingTime = "";
            }
            else
            {
                this.remainingTime = TransferUtils.getDisplayTime((this.totalDownloadSize - received) / e.CurrentSpeed);
            }
            // These two fields back downloadSpeed and elapsedTime and are set before unitProgress,
            // whose setter raises change notices for both.
            this._currentDownloadElapsedSeconds = e.ElapsedSeconds;
            this._currentSpeed = e.CurrentSpeed;
            // The cast drops the fraction, so 62.9 percent shows as 62.
            this.unitProgress = (int)e.ProgressPercentage;
            this.downloadTotalProgress = string.Format("{0}/{1}({2}%)", TransferUtils.getDisplaySize(received), TransferUtils.getDisplaySize(this.totalDownloadSize), percent.ToString("0"));
            // The per-file text divides the received bytes by unitDownloadSize, which
            // StartDownload sets.
            this.downloadProgress = string.Format("{0}/{1}({2}%)", TransferUtils.getDisplaySize(e.BytesReceived), TransferUtils.getDisplaySize(this.unitDownloadSize), (e.BytesReceived / this.unitDownloadSize * 100.0).ToString("0"));
        }

        private void Completed(object sender, EventArgs e)
        {
            lock (this._lockObject)
            {
                this._activeDownloadCount--;
            }
            // EventArgs.Empty marks success and adds the current file's size to the finished
            // total; any other argument is read as ErrorEventArgs.
            if (e.Equals(EventArgs.Empty))
            {
                Logging.logMessage("Download completed!", LogLevel.WARN);
                this._completedDownloadSize += this._currentDownloadFile.size;
            }
            else
            {
                Logging.logMessage("Download has been canceled.", LogLevel.WARN);
                ErrorEventArgs errorEventArgs = e as ErrorEventArgs;
                // Codes other than -99 show the connection message on the UI thread; -99 shows
                // nothing.
                if (errorEventArgs.Code != -99)
                {
                    Application.Current.Dispatcher.InvokeIfRequired(delegate
                    {
                        
                        BELBELIOMessageBox.Show("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    });
                }
            }
            this.downloadThread = null;
            // The next step is raised through the application's Dispatcher, so the prompts and
            // collection changes in StartNext run there rather than on the download thread.
            Application.Current.Dispatcher.InvokeIfRequired(delegate
            {
                this.ProcessNextItem(this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Static adapter for a window Closing handler: sender must be a DownloadView whose
        /// DataContext is this view model.
        /// </summary>
        public static void OnClosingWindow(object sender, CancelEventArgs closeEvent)
        {
            (((DownloadView)sender).DataContext as DownloadViewModel).OnWindowClosing(sender, closeEvent);
        }

        [Obsolete]
        public void OnWindowClosing(object sender, CancelEventArgs closeEvent)
        {
            // Only a running queue asks for confirmation; otherwise the window closes after the
            // reload and the cleanup below.
            if (this.downloadStatus == TRANSFER_STATUS.PROGRESSING)
            {
                // PAUSED makes StartDownload suspend any thread started while the prompt is open.
                this.taskStatus = TRANSFER_STATUS.PAUSED;
                if (this.downloadThread != null && (this.downloadThread.ThreadState & ThreadState.Suspended) != ThreadState.Suspended)
                {
                    this.downloadThread.Suspend();
                }
                
                MessageBoxResult messageBoxResult = BELBELIOMessageBox.Show("Alert", "전송을 취소하시겠습니까?", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    // Taken before removeAllItems clears it, and read once since the download
                    // thread may clear it too.
                    Downloader currentDownloadFile = this._currentDownloadFile;
                    this.removeAllItems();
                    Logging.logMessage("Close Child Window", LogLevel.WARN);
                    if (currentDownloadFile != null)
                    {
                        // The item is asked to stop first; then its thread is resumed if
                        // suspended, and aborted.
                        currentDownloadFile.StopDownload();
                    }
                    if (this.downloadThread != null)
                    {
                        try
                        {
                            // Thread.Abort on a suspended thread throws ThreadStateException, so
                            // the thread is resumed first; any exception here is only logged.
                            if ((this.downloadThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                            {
                                this.downloadThread.Resume();
                            }
                            this.downloadThread.Abort();
                        }
                        catch (Exception ex)
                        {
                            Logging.logMessage(ex.Message, LogLevel.WARN);
                        }
                    }
                    if (this.reloadHandler != null)
                    {
                        this.reloadHandler(true);
                    }
                    SharedObject.instance.nowDownloading = false;
                }
                else
                {
                    this.taskStatus = TRANSFER_STATUS.PROGRESSING;
                    if (this.downloadThread != null && (this.downloadThread.ThreadState & ThreadState.Suspended) == ThreadState.Suspended)
                    {
                        this.downloadThread.Resume();
                    }
                    // Cancel keeps the window open, and the resumed download continues.
                    closeEvent.Cancel = true;
                }
            }
            else
            {
                if (this.reloadHandler != null)
                {
                    this.reloadHandler(true);
                }
                SharedObject.instance.nowDownloading = false;
                this.removeAllItems();
            }
        }

        /// <summary>
        /// Prunes the list in place and returns it, looping over a reversed copy so that removing
        /// from items is allowed. A file goes once Done; a folder goes once its pruned children are
        /// empty, whatever its own state. For folder A with x Done and y in Error, A stays with
        /// only y.
        /// </summary>
        protected List<Downloader> traceTreeItem(List<Downloader> items)
        {
            foreach (Downloader downloader in items.Reverse<Downloader>())
            {
                if (downloader.isFolder)
                {
                    if (this.traceTreeItem(downloader.Children).Count == 0)
                    {
                        items.Remove(downloader);
                    }
                }
                else
                {
                    if (downloader.state == TransferState.Done)
                    {
                        items.Remove(downloader);
                    }
                }
            }
            return items;
        }

        public void OnClickDownload(object obj)
        {
        }

        [Obsolete]
        public void closeDownloadWindow(object obj)
        {
            (obj as Window).Close();
        }

        public void DoClearJobs(object obj)
        {
            lock (this._lockObject)
            {
                if (this.downloadTreeViewItems.Count > 0)
                {
                    // Pruning works on a copy of the roots, but each folder's child list is pruned
                    // in place; the bound collection is then rebuilt from what is left.
                    List<Downloader> list = new List<Downloader>(this.downloadTreeViewItems);
                    list = this.traceTreeItem(list);
                    this.downloadTreeViewItems.Clear();
                    foreach (Downloader item in list)
                    {
                        this.downloadTreeViewItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Last answers from the two dialogs. Resume defaults to APPEND and the existing-file
        /// choice to the enum's default value; each is read only once its apply-to-all flag has
        /// been set.
        /// </summary>
        protected BELBELIO.Common.FileWriteSate fileResumeDownloadType = BELBELIO.Common.FileWriteSate.APPEND;

        protected BELBELIO.Common.FileWriteSate fileCompleteDownloadType;

        /// <summary>
        /// Passed as the sender with every OnRequestClose.
        /// </summary>
        public BaseWindow view;
    }
}
