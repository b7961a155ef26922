/*
 * Hosts the upload window, each bound to a new UploadViewModel. OpenUploadView keeps one shared
 * window in the static view field: the first call creates and shows it and hooks the close
 * request, and later calls reuse it, replacing the reload callback and adding more files.
 * OpenSendUploadView instead creates a separate window on every call with its completion options
 * locked. When that view model requests close, sendFile runs after a delay, finds the uploaded
 * items in the send box folder by file name, and posts their details to a web page before closing
 * the window.
 */
namespace QuareLin
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using QuareLin.Model;
	using BELBELIO.Common;
	using System.IO;
	using Path = System.IO.Path;
	using QuareLin;

    /// <summary>
    /// UploadView.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class UploadView : BaseWindow
    {
        /// <summary>
        /// The single reused window for OpenUploadView, or null when none is open; windows from
        /// OpenSendUploadView are never stored here.
        /// </summary>
        public static UploadView view = null;

        public UploadView()
        {
			InitializeComponent();

			var viewModel = new UploadViewModel();
			this.DataContext = viewModel;

			Closing += UploadViewModel.OnClosingWindow;
			Closed += OnWindowClosed;
        }

        public void OnWindowClosed(object sender, EventArgs e)
        {
            // Only the shared window clears the static field, so closing a send-mode window leaves
            // the shared window tracked.
            if (view != this)
                return;

            view.Owner.Activate();
            view.DataContext = null;
            view = null;
        }

        public static void OpenUploadView(Window parent, RemoteItem targetDirectory, LocalItem item, Action<bool> action = null)
        {
            // Wraps the one local item in a list so both overloads follow the same path.
            List<BELBELIOItem> items = new List<BELBELIOItem>();
            items.Add(item);

            OpenUploadView(parent, targetDirectory, items, action);
        }

        public static void OpenUploadView(Window parent, RemoteItem targetDirectory, List<BELBELIOItem> items, Action<bool> action = null)
        {
            bool isFirst = false;

            if (view == null)
            {
                view = new UploadView();
                view.Show();

                view.Owner = parent;


                isFirst = true;
            }



            var context = view.DataContext as UploadViewModel;
			// Each call overwrites the previous reload callback, so only the latest caller is
			// notified.
			context.reloadHandler = action;
			context.view = view;


			// Subscribing only when the window is created keeps repeated calls from adding
			// duplicate close handlers to the same view model.
			if (isFirst) 
            { 
                context.OnRequestClose += (object view, EventArgs e) =>
                {
                    // 화면닫기
                    (Application.Current.Dispatcher).InvokeIfRequired(() =>
                    {
                        (view as BaseWindow).Close();
                        view = null;
                    });


                    UploadView.view = null;
                };
            }

            context.addUploadFiles(targetDirectory, items);
        }

		public static void OpenSendUploadView(RemoteItem targetDirectory, List<BELBELIOItem> items)
		{
			var uploadView = new UploadView();
			uploadView.Show();

			uploadView.checkCloseWindowWhenComplete.IsChecked = true;
			uploadView.checkCloseWindowWhenComplete.IsEnabled = false;
			uploadView.checkShutdownWhenComplete.IsEnabled = false;


			var context = uploadView.DataContext as UploadViewModel;
			context.isSendFile = true;
			context.view = uploadView;


			context.OnRequestClose += (object view, EventArgs e) =>
			{
				// Waits 1500 ms off the UI thread; sendFile then marshals back through the
				// dispatcher.
				System.Threading.Tasks.Task.Delay(1500).ContinueWith(t =>
				{
					sendFile(view as UploadView, targetDirectory, items);
				});
			};

			context.addUploadFiles(targetDirectory, items);



		}

		public static void sendFile(UploadView uploadView, RemoteItem targetDirectory, List<BELBELIOItem> items)
		{
			// 파일 리스트 가져오기
			(Application.Current.Dispatcher).InvokeIfRequired(() =>

			{
				var fileNameList = new List<string>();
				foreach (var item in items)
				{
					fileNameList.Add(Path.GetFileName(item.Path));
				}

				var itemRequest = new BELBELIO.Net.ItemsRequest() { folderId = targetDirectory.managedNumber(), folderType = BELBELIO.Net.FolderType.SENDBOX };

				var itemResponse = itemRequest.requestSync();

				if (itemResponse != null && itemResponse.isSuccess())
				{
					var typeList = new List<string>();
					var idList = new List<string>();
					var nameList = new List<string>();
					var sizeList = new List<string>();

					foreach (var folderItem in itemResponse.folderItems)
					{
						// Matching is by file name only, so any folder entry sharing a name with
						// an uploaded file is included, in the order the server lists them.
						if (fileNameList.Contains(folderItem.name))
						{
							// Any type other than "F" is sent as "D".
							typeList.Add(folderItem.type == "F" ? "F" : "D");
							idList.Add(string.Format("{0}", folderItem.id));
							nameList.Add(folderItem.name);
							sizeList.Add(string.Format("{0}", folderItem.size));
						}
					}

					string url = string.Format("{0}/{1}", "https://portal.example", "folders");


					var param = new Dictionary<string, object>();
					// The four lists are pipe-joined and stay parallel: the nth entry of each
					// describes the same item.
					param.Add("sendFileTypeList", string.Join("|", typeList));
					param.Add("sendFileIdList", string.Join("|", idList));
					param.Add("sendFileNameList", string.Join("|", nameList));
					param.Add("sendFileSizeList", string.Join("|", sizeList));
					param.Add("ssoSessionId", BELBELIO.Net.HttpClient.sessionId());

					BELBELIO.Common.Utils.OpenWebBrowser(url, null, param, BELBELIO.Common.HTTP_Method.POST);

					uploadView.Close();
				}
				else
				{
					// On failure the window stays open and only a log entry is written;
					// itemResponse may be null here.
					Logging.logMessage("error : " + itemResponse?.message, LogLevel.ERROR);
				}

			});
		}

	}
}
