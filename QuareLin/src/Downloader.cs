/*
 * Models one node in a download tree for a data-bound list. A file node streams its remote file
 * from a file server into a partial file, while a folder node only groups children and mirrors
 * their state. Callers set savePath, fileWriteSate, fileServer, nonceInfo and downloadFileInfo,
 * then call startDownload, which picks the target path and resume offset and hands the request to
 * PostDownloadData. That method posts JSON, copies the response in 4096-byte chunks, raises
 * progress events and renames the partial file at the end. pause and unpause share pauseLock with
 * the read loop, and stop ends the loop between chunks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Model;

namespace QuareLin
{

  public class Downloader : INotifyPropertyChanged
  {
    private string _fileName;
    private TransferState _state;
    public string savePath;
    private bool _isExpanded;
    /// <summary>
    /// True while pause holds pauseLock's single slot, so pause and unpause never take or return it
    /// twice.
    /// </summary>
    public bool paused;
    /// <summary>
    /// Chooses how startDownload treats the target: OVERWRITE replaces it, APPEND resumes from the
    /// partial file, and any other value saves under a numbered name.
    /// </summary>
    public FileWriteSate fileWriteSate;

    private RemoteItem downloadItem { get; set; }

    public string fileName
    {
      get
      {
        // Until a name is assigned, the remote item's own name is used; the numbered-name branch
        // of startDownload assigns one.
        if (_fileName == null) return downloadItem.Name;
        return _fileName;
      }
      set
      {
        _fileName = value;
      }
    }

    public ImageSource Icon
    {
      get { return downloadItem.getIcon(); }
    }

    public TransferState state
    {
      get { return _state; }
      set
      {
        _state = value;
        // A folder is done only once all its children are.
        if (parent != null && parent.downloadItem.isDirectory() && parent.state != TransferState.Error && parent.state != value
          && (value != TransferState.Done || parent.Children.TrueForAll(child => child.state == TransferState.Done)))
        {
          // Assigning through the parent's setter repeats this check one level up, so a change
          // climbs the tree until a parent already has the value, is in Error, or is the root.
          // Example: a folder with files A and B stays as it was when A turns Done while B is
          // Pending, and becomes Done once B is Done too. Any value other than Done is copied up
          // at once, so one file going to Progress marks its folder Progress.
          parent.state = value;
        }
        // The three status properties are computed from state, so their bindings are refreshed
        // here rather than from their own getters.
        NotifyPropertyChanged("displayStatus");
        NotifyPropertyChanged("statusColor");
        NotifyPropertyChanged("statusTextColor");
      }
    }

    public long folderManagementNumber
    {
      get { return remoteFolder.managedNumber(); }
    }

    public string fileOwnerID
    {
      get { return downloadItem.EncryptedOwnerId(); }
    }

    public long fileManagementNumber
    {
      get { return downloadItem.managedNumber(); }
    }

    public long size
    {
      get { return downloadItem.FileLength; }
    }

    public string displaySize {
      get
      {
        return TransferUtils.getDisplaySize(size);
      }
    }

    public string displayStatus
    {
      get
      {
        // Paused, Error and any other state all fall through to the last label.
        if (state == TransferState.Pending) return "대기";
        else if (state == TransferState.Progress) return "전송중";
        else if (state == TransferState.Done) return "완료";
        else return "실패";
      }
    }

    public string statusColor
    {
      get
      {
        // Paused and Error share the Pending background and, in statusTextColor, both take the
        // last text colour.
        if (state == TransferState.Pending) return "#f2f2f2";
        else if (state == TransferState.Progress) return "#8ca9e7";
        else if (state == TransferState.Done) return "#d5eafa";
        else return "#f2f2f2";
      }
    }

    public string statusTextColor
    {
      get
      {
        if (state == TransferState.Pending) return "#666666";
        else if (state == TransferState.Progress) return "#fefefe";
        else if (state == TransferState.Done) return "#666666";
        else return "#e53939";
      }
    }

    public string downloadUrl {
      get
      {
        return "http://speedtest.atlanta.linode.com/100MB-atlanta.bin";
      }
    }

    public bool isFolder
    {
      get { return downloadItem.isDirectory(); }
    }

    public bool IsExpanded
    {
      get { return this._isExpanded; }
      set
      {
        if (value != this._isExpanded)
        {
          this._isExpanded = value;
          this.NotifyPropertyChanged("IsExpanded");
        }
      }
    }

    public RemoteItem remoteFolder { get; set; }
    public LocalDirectoryItem targetFolder { get; set; }

    public List<Downloader> Children { get; set; }
    /// <summary>
    /// Set only by add; null for the root, which is where the state setter's climb stops.
    /// </summary>
    private Downloader parent { get; set; }


    public event EventHandler<BELBELIODownloadStatusChangedEventArgs> ResumablityChanged;
    public event EventHandler<BELBELIODownloadProgressChangedEventArgs> ProgressChanged;
    public event EventHandler Completed;

    public DownloadServerInfoResponse.FileServer fileServer { get; set; }
    public DownloadServerInfoResponse.Nonce nonceInfo { get; set; }
    public DownloadServerInfoResponse.DownloadFileInfo downloadFileInfo { get; set; }

    /// <summary>
    /// Starts true; startDownload clears it just before the request, and once it is true again the
    /// read loop, the final rename and OnCompleted are skipped.
    /// </summary>
    public bool stop = true;
    /// <summary>
    /// One slot: free while running and held by pause; the read loop takes and returns it after
    /// each chunk, so it blocks only while paused.
    /// </summary>
    private SemaphoreSlim pauseLock = new SemaphoreSlim(1);

    public Downloader(RemoteItem file)
    {
      this.downloadItem = file;
      // No parent is linked yet, so this assignment does not propagate.
      state = TransferState.Pending;

      if (file.isDirectory())
      {
        // Only folder nodes get a Children list, which add and getLeafNodes rely on.
        Children = new List<Downloader>();
      } 
    }

    public Downloader()
    {

    }

    ~Downloader()
    {
      Logging.logMessage("Destructed : " + this.fileName);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Must be called on a folder node; also links the child's parent so the child's state changes
    /// reach this node.
    /// </summary>
    public void add(Downloader downloader)
    {
      Children.Add(downloader);
      downloader.parent = this;
    }

    public void add(RemoteItem file)
    {
      Downloader child = new Downloader(file);
      add(child);
    }

    /// <summary>
    /// Appends every file under this node, depth first in Children order; folders themselves are
    /// never added, an empty folder adds nothing, and a file node adds only itself.
    /// </summary>
    public void getLeafNodes(List<Downloader> nodes)
    {
      if (isFolder)
      {
        foreach (Downloader child in Children)
        {
          if (child.isFolder)
          {
            child.getLeafNodes(nodes);
          }
          else
          {
            nodes.Add(child);
          }
        }
      }
      else
      {
        nodes.Add(this);
      }
    }

    public void startDownload()
    {
      long start = 0;
      string path = null;

      // A name that resolves outside savePath ends the download before any file or request is
      // made; Completed is raised directly rather than through OnCompleted, so state stays Error.
      if (!isWithinSavePath(fileName))
      {
        state = TransferState.Error;
        this.Completed(this, new ErrorEventArgs() { Message = "Invalid file name : " + fileName, Code = -100 });
        return;
      }

      if(fileWriteSate == FileWriteSate.OVERWRITE)
      {
        path = string.Format("{0}/{1}", savePath, fileName);
      }
      else if(fileWriteSate == FileWriteSate.APPEND)
      {
        path = string.Format("{0}/{1}", savePath, fileName);
        // The partial file's length becomes the start offset; with 1,048,576 bytes on disk, the
        // request asks from byte 1,048,576 onward.
        FileInfo file = new FileInfo(string.Format("{0}{1}", path, ".dormeno"));
        start = file.Length;
      }
      else
      {
        FileInfo file = new FileInfo(string.Format("{0}/{1}", savePath, fileName));
        string ext = file.Extension;
        string name = file.FullName;
        if (ext == null) ext = "";
        if (ext.Length > 0) name = name.Substring(0, name.Length - ext.Length);

        FileInfo renamedFile;
        int i = 1;
        // Numbering starts at 1 even if the plain name is free. Example: with report.pdf and
        // report(1).pdf present, report(1).pdf is tried first and report(2).pdf is chosen; a name
        // without extension such as notes becomes notes(1).
        while (true)
        {
          renamedFile = new FileInfo(name + "(" + i.ToString() + ")" + (ext.Length > 0 ? ext : ""));
          if (!renamedFile.Exists) break;
          i++;
        }

        // Stored so the partial file, the final rename and the displayed name all use the numbered
        // name.
        fileName = renamedFile.Name;
        path = string.Format("{0}/{1}", savePath, fileName);
      }


      FileInfo info = new FileInfo(path);
      // For a new target, its folder is created if missing, unless a file already sits at that
      // folder's path; an existing target is deleted only in OVERWRITE mode.
      if (!(info.Exists || File.Exists(info.Directory.FullName)))
      {
        if (!Directory.Exists(info.Directory.FullName))
        {
          Logging.logMessage("Created directory " + info.Directory.FullName);
          Directory.CreateDirectory(info.Directory.FullName);
        }
      }
      else if (info.Exists && fileWriteSate == FileWriteSate.OVERWRITE)
      {
        info.Delete();
      }

      stop = false;

      Dictionary<string, object> headers = new Dictionary<string, object>();
      headers.Add("Authorization", string.Format("BeforeBearer {0}", SharedObject.instance.CurrentSession.sessionId));
      headers.Add("Nonce", nonceInfo.nonceId);
      // Range is kept as a start/end pair rather than a header string; PostDownloadData reads it
      // back and adds a Range header only when start is above zero.
      headers.Add("Range", new Dictionary<string, long>() { { "start", start }, { "end", size } });

      // These entries form the JSON body of the POST.
      Dictionary<string, object> param = new Dictionary<string, object>();
      param.Add("certificationId", Constants.certificationId);
      param.Add("certificationKey", Constants.certificationKey);
      param.Add("userId", SharedObject.instance.CurrentSession.userId);
      param.Add("fileManagementNumber", string.Format("{0}", downloadFileInfo.fileManagementNumber));
      param.Add("fileOwnerId", fileOwnerID);
      param.Add("callType", "C");
      param.Add("devInfo", "PC");
      OperatingSystem os = Environment.OSVersion;
      param.Add("osInfo", string.Format("Windows_{0}.{1}", os.Version.Major.ToString(), os.Version.Minor.ToString()));
      param.Add("svcCallerType", "C");

      PostDownloadData(fileServer.fileServerUrl, headers, param);
    }

    private bool isWithinSavePath(string name)
    {
      // Both paths go through Path.GetFullPath, so .. segments are resolved before the
      // case-insensitive prefix test. Example: savePath C:/dl with name ../x resolves to C:\x,
      // which lacks the C:\dl\ prefix, giving false; an empty name resolves to the folder itself,
      // whose length equals the base, also giving false.
      string baseDir = Path.GetFullPath(string.Format("{0}/", savePath));
      string target = Path.GetFullPath(string.Format("{0}/{1}", savePath, name));
      return target.Length > baseDir.Length && target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Takes pauseLock's slot, so the read loop blocks at its Wait after the current chunk; the
    /// paused flag keeps a second call from waiting on an empty semaphore and blocking the caller.
    /// </summary>
    public void pause()
    {
      state = TransferState.Paused;
      if (!paused)
      {
        paused = true;
        pauseLock.Wait();
      }
    }
    /// <summary>
    /// Returns the slot so the read loop continues; state is set to Progress even when nothing was
    /// paused.
    /// </summary>
    public void unpause()
    {
      state = TransferState.Progress;
      if (paused)
      {
        paused = false;
        pauseLock.Release();
      }
    }

    /// <summary>
    /// unpause wakes a loop blocked at pauseLock so it sees stop and exits; Error is set last
    /// because unpause sets Progress.
    /// </summary>
    public void StopDownload()
    {
      stop = true;
      unpause();
      state = TransferState.Error;
    }

    /// <summary>
    /// Returns true only when the user chooses OK in the dialog.
    /// </summary>
    public bool ResumeUnsupportedWarning()
    {
      if (MessageBox.Show("When trying to resume the download , Mackerel got a response from the server that it doesn't support resuming the download. It's possible that it's a temporary error of the server, and you will be able to resume the file at a later time, but at this time Mackerel can download this file from the beginning.\n\nDo you want to download this file from the beginning?", this.fileName, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
      {
        return true;
      }
      return false;
    }

    protected virtual void OnResumabilityChanged(BELBELIODownloadStatusChangedEventArgs e)
    {
      // Copying the delegate to a local keeps the null check and the call on the same handler list
      // even if a listener unsubscribes in between.
      EventHandler<BELBELIODownloadStatusChangedEventArgs> handler = ResumablityChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    protected virtual void OnProgressChanged(BELBELIODownloadProgressChangedEventArgs e)
    {
      EventHandler<BELBELIODownloadProgressChangedEventArgs> handler = ProgressChanged;
      if (handler != null)
      {
        handler(this, e);
      }
    }

    protected virtual void OnCompleted(EventArgs e)
    {
      // Done is set before listeners run, so a parent folder may already read Done when they see
      // the event.
      state = TransferState.Done;
      EventHandler handler = Completed;

      if (handler != null)
      {
        handler(this, e);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    private void PostDownloadData(string url, Dictionary<string, object> headers, Dictionary<string, object> parameters)
    {
      Logging.logMessage(url);
      // ServicePointManager settings are process-wide and apply to every later request in the
      // program.
      ServicePointManager.MaxServicePointIdleTime = 1000;
      ServicePointManager.Expect100Continue = true;
      ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls12;
      HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
      httpWebRequest.ContentType = "application/json; charset=UTF-8";
      httpWebRequest.Method = "POST";
      httpWebRequest.KeepAlive = true;
      httpWebRequest.Credentials = CredentialCache.DefaultCredentials;
      // Timeout bounds getting the request stream and the response; ReadWriteTimeout bounds each
      // read and write on those streams.
      httpWebRequest.Timeout = 20000;
      httpWebRequest.ReadWriteTimeout = 20000;

      Logging.logMessage("post url : " + url);
      long start = 0;

      if (headers != null && headers.Count > 0)
      {
        Logging.logMessage("post header keys : " + string.Join(", ", headers.Keys));
        foreach (KeyValuePair<string, object> entry in headers)
        {
          if (entry.Key == "Range")
          {
            Dictionary<string, long> range = entry.Value as Dictionary<string, long>;
            start = range["start"];
            // A fresh download (start 0) sends no Range header; only resumes ask for bytes from
            // start to size.
            if (start > 0)
            {
              httpWebRequest.AddRange(range["start"], range["end"]);
            }
          }
          else
          {
            // Every other entry becomes a plain header, with its value taken as a string.
            httpWebRequest.Headers.Add(entry.Key, entry.Value as string);
          }
        }

        Logging.logMessage("headers = " + string.Join(", ", httpWebRequest.Headers.AllKeys));
      }

      try
      {
        if (parameters != null && parameters.Count > 0)
        {
          string json = JsonConvert.SerializeObject(parameters);


          Logging.logMessage("post json keys : " + string.Join(", ", parameters.Keys));
          using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
          {
            streamWriter.Write(json);
          }
        }
      }
      catch (WebException error)
      {
        // A failure while sending the body ends the transfer before any response is read.
        state = TransferState.Error;
        this.Completed(this, new ErrorEventArgs() { Message = error.Message, Code = -100 });
        return;
      }
      catch (IOException error)
      {
        state = TransferState.Error;
        this.Completed(this, new ErrorEventArgs() { Message = error.Message, Code = -100 });
        return;
      }

      try
      {
        using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
        {
          var total = httpWebResponse.ContentLength;

          bool canResume = true;
          // A status above 400 ends the transfer with the HTTP status code as its error code,
          // before any file is opened.
          if ((int)httpWebResponse.StatusCode > 400)
          {
            state = TransferState.Error;
            this.Completed(this, new ErrorEventArgs() { Message = httpWebResponse.StatusDescription, Code = (int)httpWebResponse.StatusCode });
            return;
          }

          // Listeners are told resume is supported before any byte is written.
          OnResumabilityChanged(new BELBELIODownloadStatusChangedEventArgs(canResume));

          state = TransferState.Progress;

          // Bytes go to the name plus .dormeno; the final name appears only after a full copy.
          FileInfo info = new FileInfo(string.Format("{0}/{1}{2}", savePath, fileName, ".dormeno"));
          using (FileStream fs = info.Open(start > 0 ? FileMode.Append : FileMode.OpenOrCreate, FileAccess.Write))
          {
            using (Stream stream = httpWebResponse.GetResponseStream())
            {
              byte[] buffer = new byte[4096];
              var bytesRead = 0;
              // Counting starts at the resume offset, so progress includes bytes already on disk.
              var totalBytesRead = bytesRead + start;
              // calculate current speed
              Stopwatch sw = Stopwatch.StartNew();

              try
              {
                // stop is checked before each read, so a stop between chunks reads nothing more.
                while (!stop && (bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                  fs.Write(buffer, 0, bytesRead);

                  totalBytesRead += bytesRead;
                  // Speed counts only this session's bytes. Example: with start 1,000 and 3,000
                  // bytes read after 2 seconds, totalBytesRead is 4,000 and speed is 1,500 bytes
                  // per second.
                  float speed = ((float)(totalBytesRead - start) / (float)sw.Elapsed.TotalSeconds);

                  OnProgressChanged(new BELBELIODownloadProgressChangedEventArgs(totalBytesRead, size, (long)speed, sw.Elapsed.TotalSeconds));
                  // Passes at once while the slot is free; while pause holds it, the loop blocks
                  // here until unpause, then returns the slot so the count goes back to one.
                  this.pauseLock.Wait();
                  this.pauseLock.Release();

                  // Checked again after a possible wait, so StopDownload's wake-up leaves the loop
                  // without another read.
                  if (stop) break;
                }
              }
              catch (Exception ex)
              {
                // A failed read or write ends the download as failed, unless it was stopped; the
                // partial file keeps its .dormeno name.
                Logging.logMessage(ex.Message);
                if (!stop)
                {
                  state = TransferState.Error;
                  this.Completed(this, new ErrorEventArgs() { Message = ex.Message, Code = -100 });
                }
                return;
              }
              sw.Stop();
            }
          }

          if (!stop)
          {
            // A stopped transfer keeps its .dormeno file, which APPEND mode reads for its resume
            // offset.
            info.MoveTo(string.Format("{0}/{1}", savePath, fileName));
          }
        }

        if (!stop)
        {
          // A stopped download raises no Completed here; its state comes from StopDownload.
          OnCompleted(EventArgs.Empty);
        }
      }
      catch (WebException error)
      {
        // Web and IO errors outside the read loop, including those from opening files and the
        // final rename, end the transfer as failed with code -100.
        state = TransferState.Error;
        this.Completed(this, new ErrorEventArgs() { Message = error.Message, Code = -100 });
      }
      catch (IOException error)
      {
        state = TransferState.Error;
        this.Completed(this, new ErrorEventArgs() { Message = error.Message, Code = -100 });
      }
    }
  }

  public class BELBELIODownloadStatusChangedEventArgs : EventArgs
  {
    public BELBELIODownloadStatusChangedEventArgs(bool canResume)
    {
      ResumeSupported = canResume;
    }
    public bool ResumeSupported { get; private set; }
  }

  /// <summary>
  /// Progress snapshot raised after each chunk; BytesReceived includes the resume offset.
  /// </summary>
  public class BELBELIODownloadProgressChangedEventArgs : EventArgs
  {
    public BELBELIODownloadProgressChangedEventArgs(long totalReceived, long fileSize, long currentSpeed, double elapsedSeconds)
    {
      BytesReceived = totalReceived;
      TotalBytesToReceive = fileSize;
      CurrentSpeed = currentSpeed;
      ElapsedSeconds = elapsedSeconds;
    }

    public long BytesReceived { get; private set; }
    public long TotalBytesToReceive { get; private set; }
    /// <summary>
    /// Example: 250 of 1,000 bytes gives 25.
    /// </summary>
    public float ProgressPercentage
    {
      get
      {
        float current = (float)BytesReceived;
        float max = (float)TotalBytesToReceive;
        return current / max * 100f;
      }
    }
    public float CurrentSpeed { get; private set; }
    public double ElapsedSeconds { get; set; }
    /// <summary>
    /// Remaining bytes divided by current speed: 600 bytes left at 200 bytes per second gives 3
    /// seconds.
    /// </summary>
    public TimeSpan TimeLeft { get { return TimeSpan.FromSeconds((TotalBytesToReceive - BytesReceived) / CurrentSpeed); } }
  }
}
