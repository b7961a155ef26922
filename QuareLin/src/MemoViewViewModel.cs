/*
 * Loads and edits the memo of one remote file or folder. requestMemo stores selectedItem and fills
 * folderMemo from a folder or file metadata request. DoSaveMemo, run by saveCommand, registers the
 * memo when the text has non-space content and deletes it when the text is blank. After either
 * succeeds, updateAction(true) lets the caller refresh the item and the window closes. Server
 * errors and request failures go through showAlert and leave the window open.
 */
using System;
using System.Windows;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Properties;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// MemoView의 데이터를 위한 뷰 모델 클래스입니다.
    /// </summary>
    public class MemoViewViewModel : ViewModelBase
    {

        /// <summary>
        /// 메모 저장을 위한 커맨드. DoSaveMemo가 실행한다.
        /// </summary>
        public RelayCommand saveCommand { get; set; }

        private String _memo;
        protected RemoteItem selectedItem { get; set; }

        /// <summary>
        /// Optional callback from the opener. It is invoked with true only after a successful
        /// register or delete.
        /// </summary>
        public Action<Boolean> updateAction;

        /// <summary>
        /// 메모 필드. 입력한 메모를 읽고 처리할 수 있도록 바인딩한다.
        /// </summary>
        public String folderMemo
        {
            get { return _memo; }
            set { _memo = value; NotifyPropertyChanged("folderMemo"); }
        }


        public MemoViewViewModel()
        {
            saveCommand = new RelayCommand(DoSaveMemo);
        }

        private void DoSaveMemo(object obj)
        {

            // 메모에 어떤 내용이 입력되어서 변경이 일어났을 경우 입력 체크
            if (folderMemo == null)
            {
                // A null memo means no text was ever loaded or entered, so saving does nothing.
                return;
            }

            // The success callbacks close this, so the command parameter must be the MemoView
            // itself.
            MemoView view = obj as MemoView;

            // Text that is empty or only white space is treated as a request to delete the memo.
            if (folderMemo.Trim().Length > 0)
            {
  
                MemoRequest memoReq = new MemoRequest();

                // The memo is sent as entered, untrimmed. Only the blank check above uses the
                // trimmed form.
                memoReq.memo = folderMemo;
                memoReq.managementNumber = selectedItem.managedNumber();
                memoReq.isFolder = selectedItem.isDirectory();

                memoReq.requestRegist(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            // 화면 창 닫기전에 서버로 요청된 add memo에 대한 처리.
                            // 아이템에 메모가 있다고 표시된 것 변경하기 위함.
                            if (updateAction != null)
                            {
                                updateAction(true);
                            }
                            view.Close();
                        }
                        else
                        {
                            showAlert(Int32.Parse(response.code), response.message);
                        }
                    },
                        failure =>
                        {
                            showAlert("", failure);
                        }
                    );
            }
            //메모에 입력된 내용이 없을경우는 메모 삭제!
            else
            {

                // Deleting needs only the item's number and folder flag, not the memo text.
                MemoRequest memoReq = new MemoRequest();

                memoReq.managementNumber = selectedItem.managedNumber();
                memoReq.isFolder = selectedItem.isDirectory();

                memoReq.requestDelete(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            if (updateAction != null)
                            {
                                updateAction(true);
                            }
                            view.Close();
                        }
                        else
                        {
                            showAlert(Int32.Parse(response.code), response.message);
                        }
                    },
                    failure =>
                    {
                        showAlert("", failure);
                    }
                    );
            }
        }


        public void requestMemo(RemoteItem item)
        {
            selectedItem = item;
            // Folders and files use different metadata requests. Both put the returned memo into
            // folderMemo, which notifies the bound text field.
            if (item.isDirectory())
            {
                FolderMetaRequest request = new FolderMetaRequest();
                // The folder request takes the management number as a string, as does the file
                // request below.
                request.folderManagementNumber = item.managedNumber().ToString();

                request.request(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            folderMemo = response.folder.memo;
                        }
                        else
                        {
                            showAlert(Int32.Parse(response.code), response.message);
                        }
                    },
                    failure =>
                    {
                        showAlert("", failure);
                    }
                );
            }
            else
            {
                FileMetaRequest request = new FileMetaRequest();
                request.fileId = item.managedNumber().ToString();

                request.request(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            folderMemo = response.file.memo;
                        }
                        else
                        {
                            showAlert(Int32.Parse(response.code), response.message);
                        }
                    },
                    failure =>
                    {
                        showAlert("", failure);
                    }
                );
            }
        }



        /// <summary>
        /// saveCommand runs DoSaveMemo, not this method. This one sends the right-trimmed memo with
        /// management number 0 and no folder flag, and closes obj as a Window only when one is
        /// passed.
        /// </summary>
        public void saveMemo(object obj)
        {
            String trimmedMemo = folderMemo.TrimEnd(null);

            MemoRequest request = new MemoRequest();
            request.managementNumber = 0;
            request.memo = trimmedMemo;
            request.requestRegist(
                response =>
                {
                    if (response.isSuccess())
                    {
                        if (obj != null)
                        {
                            ((Window)obj).Close();
                        }
                    }
                    else
                    {
                        showAlert(Int32.Parse(response.code), response.message);
                    }
                },
                failure =>
                {
                    showAlert("", failure);
                }
            );
        }
    }
}
