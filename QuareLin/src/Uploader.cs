/*
 * Uploads one local file, or a folder tree of files, to a server as a streamed multipart POST, and
 * exposes its status for data binding. A folder's Uploader holds child Uploaders built with add,
 * and getLeafNodes flattens the tree into the file Uploaders that actually transfer. Before
 * startUpload the caller must set uploadServerInfo and fileWriteSate, and uploadFileInfo for
 * versioned files. startUpload builds the headers and form fields and passes them to
 * PostMultipart, which streams the file, raises ProgressChanged for each chunk and raises
 * Completed at the end or on error. State changes on a file climb through its parents, and pause,
 * unpause and StopUpload steer the send loop through pauseLock and stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Web;
using BELBELIO.Common;
using System.Windows;
using System.Windows.Media;
using QuareLin.Model;

namespace QuareLin
{
    public class Uploader : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true. PostMultipart clears it just before sending. Setting it true ends the chunk
        /// loop and keeps OnCompleted from firing after the response.
        /// </summary>
        public bool stop = true;

        /// <summary>
        /// Assigned only by add. The state setter walks up through it to update the enclosing
        /// folders.
        /// </summary>
        private Uploader parent { get; set; }
        private LocalItem uploadItem { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<BELBELIOUploadStatusChangedEventArgs> ResumablityChanged;
        public event EventHandler<BELBELIOUploadProgressChangedEventArgs> ProgressChanged;
        public event EventHandler Completed;

        /// <summary>
        /// Single-slot semaphore. pause takes the slot, so the send loop's Wait blocks until
        /// unpause gives the slot back.
        /// </summary>
        private SemaphoreSlim pauseLock = new SemaphoreSlim(1);
        /// <summary>
        /// Children is created only for directories, so add may only be called on a folder's
        /// Uploader. Every Uploader starts in Pending.
        /// </summary>
        public Uploader(LocalItem item)
        {
            this.uploadItem = item;
            if (item.isDirectory())
            {
                this.Children = new List<Uploader>();
            }

            this.state = BELBELIO.Common.TransferState.Pending;
        }

        ~Uploader()
        {
            Logging.logMessage("Destroy Uploader for : " + realFileName, LogLevel.WARN);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Links both ways so that state changes on the child reach this folder.
        /// </summary>
        public void add(Uploader uploader)
        {
            this.Children.Add(uploader);
            uploader.parent = this;
        }

        public void add(LocalItem item)
        {
            Uploader uploader = new Uploader(item);
            add(uploader);
        }

        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                if (value != _isExpanded)
                {
                    _isExpanded = value;
                    NotifyPropertyChanged("IsExpanded");
                }
            }
        }

        private string _displayName;
        /// <summary>
        /// Falls back to the local item's Name until a display name is assigned.
        /// </summary>
        public string displayName
        {
            get
            {
                if (this._displayName == null)
                {
                    return uploadItem.Name;
                }
                else
                {
                    return this._displayName;
                }
            }

            set
            {
                this._displayName = value;
            }
        }

        private string _realName;
        /// <summary>
        /// Lazily caches the file-name part of the local path. An assigned value replaces the
        /// fileName form field and the multipart filename.
        /// </summary>
        public string realFileName
        {
            get
            {
                if (this._realName == null)
                {
                    this._realName = Path.GetFileName(uploadItem.Path);
                }
                return this._realName;
            }

            set
            {
                this._realName = value;
            }
        }

        public ImageSource Icon => uploadItem.getIcon();

        /*
         * 컬럼뷰에서 출력용
         */
        public string fullPath => uploadItem.Path;

        /// <summary>
        /// Strips the local parent folder's path prefix. For example, "C:\data\sub\f.txt" under
        /// "C:\data" gives "\sub\f.txt". This requires localParentFolder to be set and to be a
        /// prefix of the path.
        /// </summary>
        public string contentPath => uploadItem.Path.Substring(this.localParentFolder.Path.Length);

        public string displaySize => BELBELIO.Common.TransferUtils.getDisplaySize(this.size);

        public string saveFilePath
        {
            get
            {
                return this.remoteParentFolder.Path;
            }
        }


        /// <summary>
        /// Serves as the end of the Range header and as the total in progress events.
        /// </summary>
        public long size => Convert.ToInt64(this.uploadItem.FileLength);

        private bool _isExpanded;

        private BELBELIO.Common.TransferState _state;

        public BELBELIO.Common.TransferState state
        {
            get { return _state; }
            // Each assignment also pushes the value to the parent folder, whose own setter repeats
            // the step upward.
            set
            {
                _state = value;

                if (this.parent != null)
                {
                    if (this.parent.uploadItem.isDirectory() && this.parent.state != value)
                    {
                        // Net effect: the parent follows the child unless the parent is already in
                        // Error, so a failed folder keeps showing failure. For example, a child
                        // set to Progress moves its Pending folder to Progress, and then that
                        // folder's parent follows.
                        if (this.parent.state != BELBELIO.Common.TransferState.Error || this.parent.state == BELBELIO.Common.TransferState.Pending)
                        {
                            this.parent.state = value;
                        }
                    }
                }

                // Bound views re-read the three derived status properties after every state
                // change.
                NotifyPropertyChanged("displayStatus");
                NotifyPropertyChanged("statusColor");
                NotifyPropertyChanged("statusTextColor");
            }
        }

        public string displayStatus
        {
            get
            {
                // Error and any other state outside Pending, Progress and Done all show the
                // failure label.
                if (this.state == BELBELIO.Common.TransferState.Pending) return "대기";
                else if (this.state == BELBELIO.Common.TransferState.Progress) return "전송중";
                else if (this.state == BELBELIO.Common.TransferState.Done) return "완료";
                else return "실패";
            }
        }

        public string statusColor
        {
            get
            {
                // Pending and every unlisted state share the same background value.
                if (state.Equals(BELBELIO.Common.TransferState.Pending)) return "#f2f2f2";
                else if (state.Equals(BELBELIO.Common.TransferState.Progress)) return "#8ca9e7";
                else if (state.Equals(BELBELIO.Common.TransferState.Done)) return "#d5eafa";
                else return "#f2f2f2";
            }
        }

        public string statusTextColor
        {
            get
            {
                // Only states other than Pending, Progress and Done get the distinct failure text
                // color.
                if (state.Equals(BELBELIO.Common.TransferState.Pending)) return "#666666";
                else if (state.Equals(BELBELIO.Common.TransferState.Progress)) return "#fefefe";
                else if (state.Equals(BELBELIO.Common.TransferState.Done)) return "#666666";
                else return "#e53939";
            }
        }

        public RemoteItem currentFolder { get; set; }
        public RemoteItem remoteParentFolder { get; set; }
        public LocalDirectoryItem localParentFolder { get; set; }
        public RemoteItem uploadBaseFolder { get; set; }

        public List<Uploader> Children { get; set; } = null;

        public BELBELIO.Net.UploadServerInfoResponse.FileUploadOpert uploadServerInfo { get; set; } = null;

        public bool isFolder => this.uploadItem.isDirectory();

        /// <summary>
        /// Reads and writes the managed number on currentFolder, so currentFolder must be set
        /// first. The setter logs the folder path before storing.
        /// </summary>
        public long folderManagementNumber
        {
            get
            {
                return this.currentFolder.managedNumber();
            }
            set
            {
      
                Logging.logMessage("folder path : " + this.currentFolder.Path, LogLevel.WARN);
                this.currentFolder.setManagedNumber(value);
            }
        }

        public long parentFolderManagementNumber => this.remoteParentFolder.managedNumber();

        /// <summary>
        /// Depth-first traversal that appends file Uploaders in Children order. A file adds itself,
        /// and a folder with no children adds nothing.
        /// </summary>
        public void getLeafNodes(List<Uploader> nodes)
        {
            if (this.isFolder)
            {
                foreach (Uploader item in this.Children)
                {
                    if (item.isFolder)
                    {
                        item.getLeafNodes(nodes);
                    }
                    else
                    {
                        nodes.Add(item);
                    }
                }
            }
            else
            {
                nodes.Add(this);
            }
        }

        /// <summary>
        /// Guards pause and unpause so that repeated calls do not take or release the semaphore
        /// slot twice.
        /// </summary>
        public bool paused = false;

        public void startUpload()
        {
            var headers = new Dictionary<string, object>();
            headers.Add("Authorization", $"BeforeBearer {BELBELIO.Common.SharedObject.instance.CurrentSession.sessionId}");
            // Resumes only in APPEND mode. For example, with uploadSize 4096 and size 10000 the
            // Range is 4096 to 10000; in any other mode it is 0 to size.
            headers.Add("Range", new Dictionary<string, long>() { { "start", fileWriteSate == BELBELIO.Common.FileWriteSate.APPEND ? uploadServerInfo.uploadSize : 0 }, { "end", size } });

            var param = new Dictionary<string, object>();
            param.Add("uploadManagementNumber", $"{uploadServerInfo.uploadManagementNumber}");
            param.Add("certificationId", BELBELIO.Common.Constants.certificationId);
            param.Add("certificationKey", BELBELIO.Common.Constants.certificationKey);
            param.Add("userId", BELBELIO.Common.SharedObject.instance.CurrentSession.userId);
            param.Add("folderManagementNumber", $"{uploadServerInfo.folderManagementNumber}");
            param.Add("fileName", this.realFileName);
            param.Add("fileSize", $"{uploadServerInfo.fileSize}");
            param.Add("callType", "C");
            param.Add("encryptAlternative", "N");
            // Only OVERWRITE ("O") and CREATENEW ("R") send a dupMode; in every other mode the
            // field is left out.
            if (this.fileWriteSate == BELBELIO.Common.FileWriteSate.OVERWRITE)
            {
                param.Add("dupMode", "O");
            }
            else if (this.fileWriteSate == BELBELIO.Common.FileWriteSate.CREATENEW)
            {
                param.Add("dupMode", "R");
            }

            // The version fields are added only when the server marked the file as versioned with
            // "Y".
            if (this.uploadFileInfo != null && this.uploadFileInfo.versionManagementAlternative == "Y")
            {
                param.Add("fileManagementNumber", uploadFileInfo.fileManagementNumber);
                param.Add("fileOwnerId", $"{uploadFileInfo.fileEncOwnerId}");
                Logging.logMessage("===fileManagementNumber " + uploadFileInfo.fileManagementNumber, LogLevel.WARN);
            }

            // The offset matches the Range start, so the file read skips the bytes the server
            // already holds.
            FormFile formFile = new FormFile()
            {
                Name = this.realFileName,
                ContentType = BELBELIO.Common.TransferUtils.getContentType(this.realFileName),
                FilePath = this.fullPath,
                offset = fileWriteSate == BELBELIO.Common.FileWriteSate.APPEND ? uploadServerInfo.uploadSize : 0
            };

            param.Add("fileData", formFile);
            // The response body is discarded here; the outcome reaches callers only through state
            // changes and the Completed event.
            PostMultipart(uploadServerInfo.uploadUrl, headers, param);
        }

        public void pause()
        {
            if (!paused)
            {
                paused = true;
                // The slot is normally free, so this Wait returns at once and leaves the send loop
                // to block on its next Wait.
                pauseLock.Wait();
            }
        }

        public void unpause()
        {
            if (paused)
            {
                paused = false;
                pauseLock.Release();
            }
        }

        /// <summary>
        /// Unpauses so that a loop blocked in Wait wakes up, sees stop and leaves.
        /// </summary>
        public void StopUpload()
        {
            stop = true;
            unpause();
        }

        /// <summary>
        /// Shows a modal OK/Cancel box titled with the item name and returns true only on OK.
        /// </summary>
        public bool ResumeUnsupportedWarning()
        {
            if (MessageBox.Show("When trying to resume the download , Mackerel got a response from the server that it doesn't support resuming the download. It's possible that it's a temporary error of the server, and you will be able to resume the file at a later time, but at this time Mackerel can download this file from the beginning.\n\nDo you want to download this file from the beginning?"
                , this.uploadItem.Name, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds the same text fields as startUpload as a NameValueCollection, but takes fileName
        /// from uploadServerInfo and adds no file part or version fields.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection uploadDatas()
        {
            var data = new System.Collections.Specialized.NameValueCollection();
            data.Add("uploadManagementNumber", string.Format("{0}", uploadServerInfo.uploadManagementNumber));
            data.Add("certificationId", BELBELIO.Common.Constants.certificationId);
            data.Add("certificationKey", BELBELIO.Common.Constants.certificationKey);
            data.Add("userId", BELBELIO.Common.SharedObject.instance.CurrentSession.userId);
            data.Add("folderManagementNumber", string.Format("{0}", uploadServerInfo.folderManagementNumber));
            data.Add("fileName", uploadServerInfo.fileName);
            data.Add("fileSize", string.Format("{0}", uploadServerInfo.fileSize));

            data.Add("callType", "C");
            data.Add("encryptAlternative", "N");
            if (fileWriteSate == BELBELIO.Common.FileWriteSate.OVERWRITE)
            {
                data.Add("dupMode", "O");
            }
            else if (fileWriteSate == BELBELIO.Common.FileWriteSate.CREATENEW)
            {
                data.Add("dupMode", "R");
            }

            return data;
        }

        protected virtual void OnResumabilityChanged(BELBELIOUploadStatusChangedEventArgs e)
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // being invoked as null.
            var handler = this.ResumablityChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnProgressChanged(BELBELIOUploadProgressChangedEventArgs e)
        {
            var handler = this.ProgressChanged;
            if (handler != null)
                handler(this, e);
        }

        protected virtual void OnCompleted(EventArgs e)
        {
            // Done is set before the handlers run, so parent folders have already been updated
            // when Completed fires.
            state = BELBELIO.Common.TransferState.Done;
            var handler = this.Completed;
            if (handler != null)
                handler(this, e);
        }


        private void NotifyPropertyChanged(string propertyName = "")
        {   /*
            * propertyName null이면 전체가 변경됨
            */
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public BELBELIO.Net.UploadServerInfoResponse.UploadFileInfo uploadFileInfo;

        public string uploadRootName;

        /// <summary>
        /// Picks both the resume start offset and the dupMode field in startUpload.
        /// </summary>
        public BELBELIO.Common.FileWriteSate fileWriteSate;

        /// <summary>
        /// Sends a multipart/form-data POST built from parameters, with the file part streamed
        /// chunk by chunk. Returns the response body, or null on failure after setting Error and
        /// raising Completed with an error code.
        /// </summary>
        private string PostMultipart(string url, Dictionary<string, object> headers, Dictionary<string, object> parameters)
        {

            Logging.logMessage(url, LogLevel.WARN);

            // These ServicePointManager settings are process-wide and apply to every later request
            // in the process.
            ServicePointManager.MaxServicePointIdleTime = 1000;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // The boundary is built from the current tick count in hex, so each request gets a
            // different separator.
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");

            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            wr.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
            wr.Method = "POST";
            wr.KeepAlive = true;

            //Memory cache 가 없으면 필요 해제 
            wr.AllowWriteStreamBuffering = false;
            wr.Credentials = CredentialCache.DefaultCredentials;

            // Chunked sending without write buffering streams the file without a Content-Length.
            // Connection and per-read/write timeouts are both 20 seconds.
            wr.SendChunked = true;
            wr.Timeout = 20000;

            wr.ReadWriteTimeout = 20000;

            if (headers != null && headers.Count > 0)
            {
                foreach (var header in headers)
                {
                    if (header.Key == "Range")
                    {

                        // The Range value must be a Dictionary<string, long> with "start" and
                        // "end" keys; AddRange turns them into a byte range header.
                        var range = header.Value as Dictionary<string, long>;

                        wr.AddRange(range["start"], range["end"]);
                    }
                    else
                    {
                        // Values that are not strings become null through the as cast.
                        wr.Headers.Add(header.Key, header.Value as string);
                    }
                }
            }

            // Cleared here, so a stop requested before this point is overridden and takes effect
            // only once sending has begun.
            this.stop = false;

            try
            {
                if (parameters != null && parameters.Count > 0)
                {
                    try
                    {
                        using (Stream requestStream = BELBELIO.Common.WebRequestExtensions.GetRequestStreamWithTimeout(wr)) // 시작
                        {
                            // Progress is set only after the request stream opens, which also
                            // propagates to the parents.
                            state = BELBELIO.Common.TransferState.Progress;

                            foreach (var param in parameters)
                            {
                                // Every part is preceded by CRLF, "--", the boundary and CRLF,
                                // including the first part.
                                requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);

                                if (param.Value is FormFile)
                                {
                                    /*
                                     * 파일
                                     */
                                    FormFile formFile = param.Value as FormFile;

                                    // The filename is URL-encoded in UTF-8 so that non-ASCII names
                                    // survive in the header.
                                    string header = $"Content-Disposition: form-data; name=\"{param.Key}\"; filename=\"{HttpUtility.UrlEncode(formFile.Name, Encoding.UTF8)}\"\r\n" + $"Content-Type: {formFile.ContentType}\r\n\r\n";

                                    var headerbytes = Encoding.UTF8.GetBytes(header);
                                    Logging.logMessage(header, LogLevel.WARN);

                                    requestStream.Write(headerbytes, 0, headerbytes.Length);

                                    byte[] buffer = new byte[8192]; // 8KB 단위
                                    int bytesRead;

                                    // 다운로드 전송량 확인용
                                    Stopwatch watch = Stopwatch.StartNew();

                                    // Counts from the resume point, so progress and speed include
                                    // bytes sent in an earlier attempt.
                                    long offset = formFile.offset;
                                    using (var stream = new FileStream(formFile.FilePath, FileMode.Open, FileAccess.Read))
                                    {
                                        if (formFile.offset > 0)
                                        {
                                            stream.Seek(formFile.offset, SeekOrigin.Begin);
                                        }

                                        // Ends at end of file or when stop is set. The check after
                                        // the pause point catches a stop that arrives while
                                        // paused.
                                        while (!stop && (bytesRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                                        {
                                            requestStream.Write(buffer, 0, bytesRead);

                                            offset += bytesRead;
                                            // For example, resuming at 1,000,000 and sending 8192
                                            // bytes in 0.5 s reports 1,008,192 / 0.5 = 2,016,384
                                            // bytes per second.
                                            var speed = offset / (float)watch.Elapsed.TotalSeconds;
                                            this.OnProgressChanged(new BELBELIOUploadProgressChangedEventArgs(offset, this.size, (long)speed, watch.Elapsed.TotalSeconds));

                                            // Passes straight through when not paused; while pause
                                            // holds the slot, this blocks after the current chunk
                                            // until unpause or StopUpload.
                                            pauseLock.Wait();
                                            pauseLock.Release();

                                            if (stop)
                                                break;

                                        }

                                        watch.Stop();
                                        stream.Close();
                                    }
                                }
                                else
                                {
                                    // Non-file values are written through string interpolation, so
                                    // numbers and strings are sent as their text form.
                                    string fieldValue = $"Content-Disposition: form-data; name=\"{param.Key}\"" + "\r\n\r\n" + $"{param.Value}";
                                    var bytes = Encoding.UTF8.GetBytes(fieldValue);
                                    requestStream.Write(bytes, 0, bytes.Length);
                                }
                            }

                            /*
                             * END
                             */
                            byte[] trailer = Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                            // The closing boundary ends with "--", which marks the last part of
                            // the form.
                            requestStream.Write(trailer, 0, trailer.Length);
                            requestStream.Close();
                        }
                    }
                    catch (IOException ioe) // 파일을 찾을 수 없는 경우
                    {
                        // Reading the file or writing the body failed. This marks Error, raises
                        // Completed with code -100 and returns without reading any response.
                        Logging.logMessage(realFileName + "===============" + ioe.Message, LogLevel.WARN);
                        state = BELBELIO.Common.TransferState.Error;
                        Completed(this, new ErrorEventArgs() { Message = ioe.Message, Code = -100 });
                        return null;
                    }


                }


                try
                {

                    // A stopped upload still reads the response, but skips OnCompleted and returns
                    // the body with its state unchanged.
                    using (var response = BELBELIO.Common.WebRequestExtensions.GetResponseWithTimeout(wr))
                    using (var stream = response.GetResponseStream())
                    using (var sr = new StreamReader(stream))
                    {
                        var result = sr.ReadToEnd();

                        if (!stop)
                        {
                            this.OnCompleted(EventArgs.Empty);
                        }
                        return result;
                    }
                }
                catch (Exception e)
                {
                    // Any failure while getting or reading the response marks Error and raises
                    // Completed with code -99.
                    Logging.logMessage(realFileName + "===============" + e.Message, LogLevel.WARN);
                    state = BELBELIO.Common.TransferState.Error;
                    Completed(this, new ErrorEventArgs() { Message = e.Message, Code = -99 });
                }
                return null;
            }
            catch (WebException e) // 사용자로부터 서버 접근 거부
            {
                // A WebException raised outside the inner handlers, for example while opening the
                // request stream, marks Error and raises Completed with code -100.
                Logging.logMessage(realFileName + "===============" + e.Message, LogLevel.WARN);
                state = BELBELIO.Common.TransferState.Error;
                Completed(this, new ErrorEventArgs() { Message = e.Message, Code = -100 });
                return null;
            }
        }
    }

    /// <summary>
    /// Carries whether the server allows resuming an interrupted transfer.
    /// </summary>
    public class BELBELIOUploadStatusChangedEventArgs : EventArgs
    {
        public BELBELIOUploadStatusChangedEventArgs(bool canResume)
        {
            ResumeSupported = canResume;
        }

        public bool ResumeSupported { get; private set; }
    }

    public class BELBELIOUploadProgressChangedEventArgs : EventArgs
    {
        /// <summary>
        /// totalSended includes the resume offset, so it measures the position in the file rather
        /// than the bytes sent in this attempt.
        /// </summary>
        public BELBELIOUploadProgressChangedEventArgs(long totalSended, long fileSize, long currentSpeed, double elapsedSeconds)
        {

            BytesSended = totalSended;
            TotalBytesToSend = fileSize;
            CurrentSpeed = currentSpeed;
            ElapsedSeconds = elapsedSeconds;
        }

        public long BytesSended { get; private set; }


        public long TotalBytesToSend { get; private set; }

        /// <summary>
        /// For example, 4096 of 16384 bytes gives 25.
        /// </summary>
        public float ProgressPercentage => ((float)BytesSended / (float)TotalBytesToSend) * 100;

        public float CurrentSpeed { get; private set; }

        public double ElapsedSeconds { get; set; }

        /// <summary>
        /// Remaining bytes divided by current speed. For example, 12288 bytes left at 4096 bytes
        /// per second gives 3 seconds.
        /// </summary>
        public TimeSpan TimeLeft => TimeSpan.FromSeconds((TotalBytesToSend - BytesSended) / CurrentSpeed);
    }

    // file
    public class FormFile
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// Byte position in FilePath where reading starts. When it is positive, the stream seeks to
        /// it before the first read.
        /// </summary>
        public long offset { get; set; }

        public Stream Stream { get; set; }
    }
}
