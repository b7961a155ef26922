using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using QuareLin.Model;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    /// <summary>
    /// Upload twin of DownloadViewModel. Queues local files and folders under a remote folder and
    /// sends them one at a time. A folder comes before its contents: its remote folder is found or
    /// made first, and its children then go into it. Each step ends by raising ProcessNextItem.
    /// </summary>
    public class UploadViewModel : ViewModelBase
    {
        /// <summary>
        /// Every queued folder and file in processing order. The next item is the first one still
        /// pending, so items appended during a run are picked up by it.
        /// </summary>
        private List<Uploader> uploadList = new List<Uploader>();
        private List<Uploader> appendingUploadList = new List<Uploader>();
        private List<Uploader> appendingTreeViewItems = new List<Uploader>();

        public System.Action<bool> reloadHandler;
        public BaseWindow view;

        private double _unitUploadSize = 0.0;
        private double _totalUploadSize = 0.0;
        private double _unitProgress = 0.0;
        private double _totalProgress = 0.0;
        private string _uploadBasePath;
        private string _uploadTotalProgress;
        private string _uploadProgress;
        private string _remainingTime;
        private double _completedUploadSize = 0.0;
        private Uploader _currentUploadFile;
        private double _currentSpeed = 0.0;
        private double _totalUploadElapsedSeconds = 0.0;
        private double _currentUploadElapsedSeconds = 0.0;
        private int currentFileIndex;
        private TRANSFER_STATUS taskStatus = TRANSFER_STATUS.READY;
        private TRANSFER_STATUS uploadStatus = TRANSFER_STATUS.READY;
        private int fileCount;
        private int folderCount;
        private int appendFileCount;
        private int appendFolderCount;

        // Set when the queue is cancelled on closing, so a late Completed starts nothing.
        private bool isStopped = false;

        // Once set from a dialog's apply-all box, later files reuse the remembered choice.
        protected bool applyAllResumeUploadType = false;
        protected bool applyAllCompleteUploadType = false;
        protected FileWriteSate fileResumeUploadType = FileWriteSate.APPEND;
        protected FileWriteSate fileCompleteUploadType = FileWriteSate.OVERWRITE;

        private object _lockObject = new object();

        public RelayCommand StartCommand { get; set; }
        public RelayCommand PauseCommand { get; set; }
        public RelayCommand ClearCommand { get; set; }
        public RelayCommand CloseButtonCommand { get; set; }

        public double unitUploadSize { get { return _unitUploadSize; } set { _unitUploadSize = value; NotifyPropertyChanged("unitUploadSize"); } }

        public double totalUploadSize { get { return _totalUploadSize; } set { _totalUploadSize = value; NotifyPropertyChanged("totalUploadSize"); } }

        // Also refreshes the speed and time getters, which have no setters of their own.
        public double unitProgress
        {
            get { return _unitProgress; }
            set
            {
                _unitProgress = value;
                NotifyPropertyChanged("unitProgress");
                NotifyPropertyChanged("uploadSpeed");
                NotifyPropertyChanged("elapsedTime");
                NotifyPropertyChanged("remainingTime");
            }
        }

        public double totalProgress { get { return _totalProgress; } set { _totalProgress = value; NotifyPropertyChanged("totalProgress"); } }

        // The remote folder the current file goes into. Also refreshes the file name and index.
        public string uploadBasePath
        {
            get { return _uploadBasePath; }
            set
            {
                _uploadBasePath = value;
                NotifyPropertyChanged("uploadBasePath");
                NotifyPropertyChanged("uploadFileName");
                NotifyPropertyChanged("fileIndex");
            }
        }

        public string uploadTotalProgress { get { return _uploadTotalProgress; } set { _uploadTotalProgress = value; NotifyPropertyChanged("uploadTotalProgress"); } }

        public string uploadProgress { get { return _uploadProgress; } set { _uploadProgress = value; NotifyPropertyChanged("uploadProgress"); } }

        public string remainingTime { get { return _remainingTime; } set { _remainingTime = value; NotifyPropertyChanged("remainingTime"); } }

        public string fileIndex => string.Format("{0}/{1}", currentFileIndex, fileCount);

        public string currentUploadItemSummary => string.Format("파일 : {0}    폴더 : {1}    크기 : {2}", fileCount.ToString("N0"), folderCount.ToString("N0"), TransferUtils.getDisplaySize(totalUploadSize));

        public string uploadFileName => _currentUploadFile != null ? _currentUploadFile.realFileName : "";

        public string uploadSpeed => TransferUtils.getDisplaySize(_currentSpeed) + "/s";

        public string elapsedTime => TransferUtils.getDisplayTime(_totalUploadElapsedSeconds + _currentUploadElapsedSeconds);

        public ObservableCollection<Uploader> uploadTreeViewItems { get; set; } = new ObservableCollection<Uploader>();

        public bool isCloseWindowWhenComplete { get; set; }

        public bool isShutdownWhenComplete { get; set; }

        public bool isSendFile { get; set; }

        protected event EventHandler ProcessNextItem;

        public event EventHandler OnRequestClose;

        public UploadViewModel()
        {
            ProcessNextItem += StartNext;

            StartCommand = new RelayCommand(DoStartJobs, obj => taskStatus == TRANSFER_STATUS.PAUSED);
            PauseCommand = new RelayCommand(DoPauseJobs, obj => uploadStatus == TRANSFER_STATUS.PROGRESSING && taskStatus != TRANSFER_STATUS.PAUSED);
            ClearCommand = new RelayCommand(DoClearJobs);
            CloseButtonCommand = new RelayCommand(closeUploadWindow);
        }

        public void removeAllItems()
        {
            appendingUploadList.Clear();
            appendingTreeViewItems.Clear();
            uploadList.Clear();
            uploadTreeViewItems.Clear();
            _currentUploadFile = null;
        }

        /// <summary>
        /// Entries that are not LocalItems are ignored. A false result from any item abandons the
        /// staged batch, and the queue stays as it was.
        /// </summary>
        public void addUploadFiles(RemoteItem targetFolder, List<BELBELIOItem> items)
        {
            appendFileCount = 0;
            appendFolderCount = 0;
            appendingUploadList.Clear();
            appendingTreeViewItems.Clear();
            foreach (LocalItem item in items.OfType<LocalItem>())
            {
                if (!addUploadFile(targetFolder, item, null, item.Parent as LocalDirectoryItem))
                {
                    return;
                }
            }
            if (appendingUploadList.Count == 0)
            {
                BELBELIOMessageBox.Show("업로드할 항목이 없습니다.");
                requestClose(false);
                return;
            }
            uploadList.AddRange(appendingUploadList);
            appendingTreeViewItems.ForEach(item => uploadTreeViewItems.Add(item));
            NotifyPropertyChanged("currentUploadItemSummary");
            NotifyPropertyChanged("fileIndex");
            // A new run is only started when idle; a running one finds the appended items itself.
            if (uploadStatus == TRANSFER_STATUS.READY || uploadStatus == TRANSFER_STATUS.COMPLETED)
            {
                uploadStatus = TRANSFER_STATUS.PROGRESSING;
                ProcessNextItem(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns false to abort the whole batch. A folder is staged before its contents, which
        /// come from LocalDirectoryItem.loadFolderSubItems (the whole subtree, loaded at the top
        /// level). Nested items get their remote folder once their folder is made.
        /// </summary>
        private bool addUploadFile(RemoteItem targetFolder, LocalItem item, Uploader parent, LocalDirectoryItem localFolder)
        {
            if (appendFileCount + appendFolderCount > 3000)
            {
                BELBELIOMessageBox.Show(string.Format("너무 많은 파일/폴더가 선택되었습니다.\n한번에 업로드할 수 있는 파일/폴더 갯수는 {0}개 입니다.", 3000));
                requestClose(false);
                return false;
            }
            Uploader uploader = new Uploader(item);
            uploader.uploadBaseFolder = targetFolder;
            uploader.localParentFolder = localFolder;
            if (parent == null)
            {
                setRemoteFolder(uploader, targetFolder);
                appendingTreeViewItems.Add(uploader);
            }
            else
            {
                parent.add(uploader);
            }
            appendingUploadList.Add(uploader);
            if (uploader.isFolder)
            {
                uploader.IsExpanded = true;
                appendFolderCount++;
                folderCount++;
                LocalDirectoryItem folder = (LocalDirectoryItem)item;
                if (parent == null)
                {
                    folder.children.Clear();
                    folder.loadFolderSubItems(false);
                }
                foreach (LocalItem child in folder.children)
                {
                    if (!addUploadFile(targetFolder, child, uploader, folder))
                    {
                        return false;
                    }
                }
            }
            else
            {
                appendFileCount++;
                fileCount++;
                totalUploadSize += uploader.size;
            }
            return true;
        }

        private void setRemoteFolder(Uploader uploader, RemoteItem remoteFolder)
        {
            uploader.remoteParentFolder = remoteFolder;
            if (!uploader.isFolder)
            {
                uploader.currentFolder = remoteFolder;
            }
        }

        public Uploader findNextUploader()
        {
            _totalUploadElapsedSeconds += _currentUploadElapsedSeconds;
            _currentUploadElapsedSeconds = 0.0;
            return uploadList.FirstOrDefault(item => item.state == TransferState.Pending);
        }

        /// <summary>
        /// Runs on the UI thread. A folder gets its remote folder; a file gets its server info,
        /// then the existing-file prompt, then the upload thread. A server error fails the file
        /// and moves on. A file whose folder could not be made has no remote folder and fails.
        /// </summary>
        public void StartNext(object sender, EventArgs e)
        {
            Uploader uploader = null;
            lock (_lockObject)
            {
                uploader = findNextUploader();
            }
            if (uploader == null)
            {
                uploadComplete();
                return;
            }
            _currentUploadFile = uploader;
            if (uploader.remoteParentFolder == null)
            {
                setFailed(uploader);
                ProcessNextItem(this, EventArgs.Empty);
            }
            else if (uploader.isFolder)
            {
                requestCreateFolder(uploader);
            }
            else
            {
                requestUploadServer(uploader, delegate
                {
                    if (checkUploadFileStatus(uploader))
                    {
                        StartUpload(uploader);
                    }
                    else
                    {
                        ProcessNextItem(this, EventArgs.Empty);
                    }
                }, delegate (string errorCode, string message)
                {
                    uploader.state = TransferState.Error;
                    showAlert(message);
                    ProcessNextItem(this, EventArgs.Empty);
                });
            }
        }

        /// <summary>
        /// The upload protocol makes no folders, so a local folder goes into the remote folder of
        /// the same name: the one already there (as the download twin reuses a local folder), or a
        /// new one from FolderNewRequest (POST /folders).
        /// </summary>
        private void requestCreateFolder(Uploader uploader)
        {
            RemoteItem parentFolder = uploader.remoteParentFolder;
            string name = uploader.realFileName;
            ObservableCollection<BELBELIOItem> existingItems = new RemoteItemProvider(false).GetItemsSync(parentFolder, DisplayType.List, 1);
            RemoteItem existing = existingItems?.OfType<RemoteItem>().FirstOrDefault(item => item.isDirectory() && item.Name == name);
            if (existing != null)
            {
                folderCreated(uploader, existing);
                return;
            }
            FolderNewRequest request = new FolderNewRequest();
            request.folderName = name;
            request.upperFolderManagementNumber = parentFolder.managedNumber();
            request.folderDescription = "";
            request.checkFolderDup = "Y";
            request.request(delegate (FolderNewResponse response)
            {
                if (response.isSuccess() && response.folder != null)
                {
                    FolderItem folderItem = new FolderItem();
                    folderItem.id = response.folder.folderManagementNumber;
                    folderItem.name = response.folder.folderName ?? name;
                    folderItem.path = string.Format("{0}{1}/", parentFolder.Path, parentFolder.Name);
                    folderCreated(uploader, new RemoteItem(parentFolder, folderItem, false));
                }
                else
                {
                    folderFailed(uploader, response.message);
                }
            }, delegate (string failedMsg)
            {
                folderFailed(uploader, failedMsg);
            });
        }

        private void folderCreated(Uploader uploader, RemoteItem remoteFolder)
        {
            uploader.currentFolder = remoteFolder;
            uploader.state = TransferState.Done;
            uploader.Children.ForEach(child => setRemoteFolder(child, remoteFolder));
            ProcessNextItem(this, EventArgs.Empty);
        }

        private void folderFailed(Uploader uploader, string message)
        {
            setFailed(uploader);
            showAlert(message);
            ProcessNextItem(this, EventArgs.Empty);
        }

        private void setFailed(Uploader uploader)
        {
            uploader.state = TransferState.Error;
            uploader.Children?.ForEach(setFailed);
        }

        /// <summary>
        /// GET /upload/server. The answer is kept on the Uploader: uploadServerInfo (the upload
        /// slot) and uploadFileInfo (non-null when the file is already there). A transport failure
        /// reaches failedHandler with a null code.
        /// </summary>
        protected void requestUploadServer(Uploader uploader, Action successHandler, Action<string, string> failedHandler)
        {
            currentFileIndex++;
            uploadBasePath = uploader.remoteParentFolder.Name;
            UploadServerInfoRequest request = new UploadServerInfoRequest();
            request.userId = SharedObject.instance.CurrentSession.userId;
            request.folderManagementNumber = uploader.parentFolderManagementNumber;
            request.fileName = uploader.realFileName;
            request.fileSize = uploader.size;
            request.callType = "C";
            request.request(delegate (UploadServerInfoResponse response)
            {
                if (response.isSuccess() && response.fileUploadOpert != null)
                {
                    uploader.uploadServerInfo = response.fileUploadOpert;
                    uploader.uploadFileInfo = response.file;
                    successHandler();
                }
                else
                {
                    failedHandler(response.code, response.message);
                }
            }, failedMsg => failedHandler(null, failedMsg));
        }

        /// <summary>
        /// Returns true to upload the file and false to skip it (marked done). A partly received
        /// file is asked first ("O" resumes, "N" starts over by overwriting), then a file already
        /// there ("O" overwrites, "N" makes a new version). Any other answer skips.
        /// </summary>
        protected bool checkUploadFileStatus(Uploader uploader)
        {
            string message = "파일명 : " + uploader.realFileName;
            if (uploader.uploadServerInfo.uploadSize > 0)
            {
                if (!applyAllResumeUploadType)
                {
                    Dictionary<string, object> answer = FileExistMessageBox.Show(message, "전송 중 실패한 파일입니다.\n이어올리시겠습니까?", FileMessageBoxActionType.UPLOAD_CONTINUE);
                    applyAllResumeUploadType = (bool)answer["APPLY_ALL"];
                    string choice = (string)answer["RESULT"];
                    fileResumeUploadType = choice == "O" ? FileWriteSate.APPEND : (choice == "N" ? FileWriteSate.OVERWRITE : FileWriteSate.SKIP);
                }
                uploader.fileWriteSate = fileResumeUploadType;
            }
            else if (uploader.uploadFileInfo != null)
            {
                if (!applyAllCompleteUploadType)
                {
                    Dictionary<string, object> answer = FileExistMessageBox.Show(message, "동일한 이름의 파일이 있습니다\n덮어쓰시겠습니까?", FileMessageBoxActionType.UPLOAD);
                    applyAllCompleteUploadType = (bool)answer["APPLY_ALL"];
                    string choice = (string)answer["RESULT"];
                    fileCompleteUploadType = choice == "O" ? FileWriteSate.OVERWRITE : (choice == "N" ? FileWriteSate.CREATENEW : FileWriteSate.SKIP);
                }
                uploader.fileWriteSate = fileCompleteUploadType;
            }
            else
            {
                uploader.fileWriteSate = FileWriteSate.OVERWRITE;
            }
            if (uploader.fileWriteSate == FileWriteSate.SKIP)
            {
                uploader.state = TransferState.Done;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the upload on a background thread, handlers attached first. While the queue is
        /// paused the new file is paused too, so it stops after its first buffer.
        /// </summary>
        public void StartUpload(Uploader uploader)
        {
            uploader.Completed += Completed;
            uploader.ProgressChanged += ProgressChanged;
            unitUploadSize = uploader.size;
            if (taskStatus == TRANSFER_STATUS.PAUSED)
            {
                uploader.pause();
            }
            Thread thread = new Thread(delegate ()
            {
                try
                {
                    uploader.startUpload();
                }
                catch (Exception ex)
                {
                    // startUpload reports its own failures through Completed; this catches the
                    // rest (a missing upload URL, for example) so the queue still goes on.
                    Logging.logMessage(ex.Message, LogLevel.WARN);
                    uploader.state = TransferState.Error;
                    Completed(uploader, new ErrorEventArgs() { Message = ex.Message, Code = -100 });
                }
            });
            thread.Name = uploader.realFileName;
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Done items leave the queue; failed ones stay. Send mode always asks to close (UploadView
        /// then sends the files); otherwise shutdown takes precedence over closing the window.
        /// </summary>
        private void uploadComplete()
        {
            taskStatus = TRANSFER_STATUS.COMPLETED;
            uploadStatus = TRANSFER_STATUS.COMPLETED;
            lock (_lockObject)
            {
                uploadList.RemoveAll(item => item.state == TransferState.Done);
            }
            _currentUploadFile = null;
            reloadHandler?.Invoke(true);
            if (isSendFile)
            {
                requestClose(true);
            }
            else if (isShutdownWhenComplete)
            {
                Utils.Shutdown();
            }
            else if (isCloseWindowWhenComplete)
            {
                requestClose(true);
            }
        }

        /// <summary>
        /// In send mode OnRequestClose sends the files, so a batch refused before any upload
        /// closes the window directly.
        /// </summary>
        private void requestClose(bool done)
        {
            if (isSendFile && !done)
            {
                view?.Close();
                return;
            }
            OnRequestClose?.Invoke(view, new EventArgs());
        }

        /// <summary>
        /// Runs on the upload thread. BytesSended counts from the start of the file, resumed bytes
        /// included. A zero speed blanks the remaining time.
        /// </summary>
        private void ProgressChanged(object sender, BELBELIOUploadProgressChangedEventArgs e)
        {
            double sent = _completedUploadSize + e.BytesSended;
            double percent = totalUploadSize > 0.0 ? sent / totalUploadSize * 100.0 : 0.0;
            totalProgress = percent;
            remainingTime = e.CurrentSpeed == 0f ? "" : TransferUtils.getDisplayTime(Math.Max(0.0, totalUploadSize - sent) / e.CurrentSpeed);
            // Assigned before unitProgress, whose setter raises the notifications that read them.
            _currentUploadElapsedSeconds = e.ElapsedSeconds;
            _currentSpeed = e.CurrentSpeed;
            unitProgress = (int)e.ProgressPercentage;
            uploadTotalProgress = string.Format("{0}/{1}({2}%)", TransferUtils.getDisplaySize(sent), TransferUtils.getDisplaySize(totalUploadSize), percent.ToString("0"));
            uploadProgress = string.Format("{0}/{1}({2}%)", TransferUtils.getDisplaySize(e.BytesSended), TransferUtils.getDisplaySize(unitUploadSize), e.ProgressPercentage.ToString("0"));
        }

        /// <summary>
        /// EventArgs.Empty means success. Anything else is an ErrorEventArgs, and code -99 shows no
        /// message. The next step is marshalled to the UI thread.
        /// </summary>
        private void Completed(object sender, EventArgs e)
        {
            if (e.Equals(EventArgs.Empty))
            {
                Logging.logMessage("Upload completed!", LogLevel.WARN);
                _completedUploadSize += ((Uploader)sender).size;
            }
            else
            {
                Logging.logMessage("Upload has been canceled.", LogLevel.WARN);
                ErrorEventArgs errorEventArgs = e as ErrorEventArgs;
                if (errorEventArgs != null && errorEventArgs.Code != -99 && !isStopped)
                {
                    Application.Current.Dispatcher.InvokeIfRequired(delegate
                    {
                        BELBELIOMessageBox.Show("일시적으로 서버와 통신이 불안정합니다.\n잠시 후 이용하세요.");
                    });
                }
            }
            if (!isStopped)
            {
                Application.Current.Dispatcher.InvokeIfRequired(delegate
                {
                    ProcessNextItem(this, EventArgs.Empty);
                });
            }
        }

        public static void OnClosingWindow(object sender, CancelEventArgs closeEvent)
        {
            ((sender as Window)?.DataContext as UploadViewModel)?.OnWindowClosing(sender, closeEvent);
        }

        /// <summary>
        /// While a run is progressing, the queue is paused during the prompt. OK stops the current
        /// file and clears the queue. Cancel resumes (unless the user had paused) and keeps the
        /// window open.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs closeEvent)
        {
            if (uploadStatus == TRANSFER_STATUS.PROGRESSING)
            {
                bool wasPaused = taskStatus == TRANSFER_STATUS.PAUSED;
                DoPauseJobs(null);
                MessageBoxResult messageBoxResult = BELBELIOMessageBox.Show("Alert", "전송을 취소하시겠습니까?", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    Logging.logMessage("Close Child Window", LogLevel.WARN);
                    isStopped = true;
                    uploadStatus = TRANSFER_STATUS.COMPLETED;
                    _currentUploadFile?.StopUpload();
                    removeAllItems();
                    reloadHandler?.Invoke(true);
                }
                else
                {
                    if (!wasPaused)
                    {
                        DoStartJobs(null);
                    }
                    closeEvent.Cancel = true;
                }
            }
            else
            {
                reloadHandler?.Invoke(true);
                removeAllItems();
            }
        }

        protected List<Uploader> traceTreeItem(List<Uploader> items)
        {
            foreach (Uploader uploader in items.Reverse<Uploader>())
            {
                if (uploader.isFolder ? traceTreeItem(uploader.Children).Count == 0 : uploader.state == TransferState.Done)
                {
                    items.Remove(uploader);
                }
            }
            return items;
        }

        public void DoStartJobs(object obj)
        {
            taskStatus = TRANSFER_STATUS.PROGRESSING;
            _currentUploadFile?.unpause();
        }

        public void DoPauseJobs(object obj)
        {
            taskStatus = TRANSFER_STATUS.PAUSED;
            _currentUploadFile?.pause();
        }

        public void closeUploadWindow(object obj)
        {
            ((obj as Window) ?? view)?.Close();
        }

        public void DoClearJobs(object obj)
        {
            lock (_lockObject)
            {
                List<Uploader> list = traceTreeItem(new List<Uploader>(uploadTreeViewItems));
                uploadTreeViewItems.Clear();
                list.ForEach(item => uploadTreeViewItems.Add(item));
            }
        }
    }
}
