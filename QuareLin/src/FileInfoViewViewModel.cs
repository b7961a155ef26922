/*
 * Backs the information window for one remote file or folder, showing its name, size and dates and
 * letting the user edit its comma-separated tags. requestTags must run first: it stores
 * selectedItem, fills the display properties and requests the current tags, setting hasTags when
 * the server returns a list. DoSaveTags, run by SaveCommand, splits the edited text. If tags
 * existed, it removes them before saveTags registers each new tag with its own request. The window
 * closes when the last tag's registration succeeds, and every error goes through showAlert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Properties;
using QuareLin.Model;

namespace QuareLin
{
    /// <summary>
    /// FileInfoView의 데이터를 위한 뷰 모델 클래스입니다.
    /// </summary>
    public class FileInfoViewViewModel : ViewModelBase
    {

        /// <summary>
        /// 저장 커맨드. 태그 저장 이벤트 처리
        /// </summary>
        public RelayCommand SaveCommand { get; set; }

        private String _tags;
        protected String _fileName;
        protected String _fileSize;
        protected String _createDate;
        protected String _updateDate;
        private String _title;

        /// <summary>
        /// Set only by requestTags when the response carries a tag list, even an empty one.
        /// DoSaveTags uses it to decide whether old tags must be removed before new ones are
        /// registered.
        /// </summary>
        private Boolean hasTags;

        /// <summary>
        /// 기존에 선택한 항목 저장
        /// </summary>
        protected RemoteItem selectedItem { get; set; }

        /// <summary>
        /// 파일의 태그
        /// </summary>
        public String fileTags
        {
            get { return _tags; }
            set { _tags = value; NotifyPropertyChanged("fileTags"); }
        }

        /// <summary>
        /// 선택된 파일명
        /// </summary>
        public String fileName
        {
            get { return _fileName; }
            set { _fileName = value; NotifyPropertyChanged("fileName"); }
        }

        /// <summary>
        /// 선택된 파일의 크기
        /// </summary>
        public String fileSize
        {
            get { return _fileSize; }
            set { _fileSize = value; NotifyPropertyChanged("fileSize"); }
        }

        /// <summary>
        /// 선택된 파일의 등록 일자
        /// </summary>
        public String createDate
        {
            get { return _createDate; }
            set { _createDate = value; NotifyPropertyChanged("createDate"); }
        }

        /// <summary>
        /// 선택된 파일의 갱신 일자
        /// </summary>
        public String updateDate
        {
            get { return _updateDate; }
            set { _updateDate = value; NotifyPropertyChanged("updateDate"); }
        }

        public String title
        {
            get { return _title; }
            set { _title = value; NotifyPropertyChanged("title"); }
        }

        public FileInfoViewViewModel()
        {

            SaveCommand = new RelayCommand(DoSaveTags);
        }



        /// <summary>
        /// 파일 정보 창에서 입력한 태그를 저장
        /// </summary>
        /// <param name="obj"></param>
        private void DoSaveTags(object obj)
        {
            Window win = obj as Window;
            List<String> listTags = null;

            // 입력된 태그 가져오기 없으면 tag 지우기 api 호출
            string newTags = fileTags;
            // A null fileTags means the tag text was never set, so saving does nothing and the
            // window stays open.
            if (newTags == null)
            {
                return;
            }
            // TrimEnd(null) strips only trailing white space. Leading spaces and spaces around
            // commas remain.
            String trimmedTags = newTags.TrimEnd(null);
            if (trimmedTags.Length > 0)
            {
                // 입력된 탭을 지우기 일수 있으므로 스트링 체크
                if (trimmedTags.EndsWith(","))
                {
                    // One trailing comma is dropped so it does not produce an empty last tag.
                    // Example: "a, b," becomes "a, b", which splits into "a" and " b".
                    trimmedTags = trimmedTags.Substring(0, trimmedTags.Length - 1);
                }

                // Entries keep their leading spaces here, and saveTags trims each one before
                // sending. Blank text never reaches this line, so in that case listTags stays
                // null.
                listTags = trimmedTags.Split(',').ToList<String>();

                // Example: "a,b,c,d,e,f" splits into six entries and is rejected with an alert,
                // before any request is sent.
                if (listTags.Count > 5)
                {
                    showAlert("", "태그는 5개 까지 입력할 수 있습니다");
                    return;
                }

                // 기존의 태그가 없다면 입력된 태그만 저장하도록 api 호출 종료
                if (!hasTags)
                {
                    // With no existing tags there is nothing to remove, so the new list is
                    // registered directly.
                    saveTags(listTags, win);
                    return;
                }
            }

            // Reached in two cases: the text is blank, so all tags are deleted, or old tags exist
            // and must be removed before the new list is registered.
            TagRemoveRequest request = new TagRemoveRequest();
            request.managementNumber = selectedItem.managedNumber();
            request.isFolder = selectedItem.isDirectory();

            request.request(
                response =>
                {
                    if (response.isSuccess())
                    {
                        // listTags is null when the text was blank, so after a successful removal
                        // the window just closes.
                        if (listTags != null && listTags.Count > 0)
                        {
                            saveTags(listTags, win);
                        }
                        else
                        {
                            win.Close();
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

        // 입력 리스트만 저장 api 호출
        private void saveTags(List<String> listTags, Window win)
        {
            // Each tag gets its own TagRegistRequest, built from the same selectedItem number and
            // folder flag.
            foreach (String tag in listTags)
            {

                var request = new TagRegistRequest();
                request.tag = tag.Trim();
                request.managementNumber = selectedItem.managedNumber();
                request.isFolder = selectedItem.isDirectory();

                request.request(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            // Only the response for the tag equal to the list's last entry closes
                            // the window. Failures for other tags show an alert but don't cancel
                            // this. The comparison is by string value, so with duplicates such as
                            // "a" and "a", either response can close the window.
                            if (tag == listTags.Last())
                            {
                                // 마지막 태그 저장에 성공하면 창 닫기
                                win.Close();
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


        /// <summary>
        /// 선택된 아이템의 태그 정보를 요청
        /// </summary>
        /// <param name="item"></param>
        public void requestTags(RemoteItem item)
        {
            // The window title depends only on whether the item is a folder.
            if (item.isDirectory())
            {
                title = "폴더 정보";
            }
            else 
            {
                title = "파일 정보";
            }

            fileName = item.Name;
            fileSize = item.FileSize;
            updateDate = item.ModifyDate;
            createDate = item.CreatedDate;

            // 선택된 아이템 저장
            selectedItem = item;

            // The current tags are fetched with the same management number and folder flag that
            // the later remove and register requests use.
            TagRequest request = new TagRequest();
            request.isFolder = item.isDirectory();
            request.managementNumber = item.managedNumber();

            request.request(
                response =>
                {
                    if (response.isSuccess())
                    {
                        var viewModelTags = new List<string>();

                        // folder tag 가 있을경우만 처리
                        if (response.tag != null)
                        {
                            // Set for any non-null list, including an empty one, so a later save
                            // removes tags first.
                            hasTags = true;
                            foreach (var tag in response.tag)
                            {
                                viewModelTags.Add(tag.name);
                            }
                        }
                        // Names are joined with ", ", e.g. "x" and "y" show as "x, y", which
                        // DoSaveTags can split back on commas.
                        this.fileTags = String.Join(", ", viewModelTags.ToArray());
                        
                    }
                    else
                    {
                        int errCode = Convert.ToInt32(response.code);
                        // Error code 33123 is silently ignored, leaving fileTags unset. Every
                        // other error code is shown.
                        if (errCode != 33123)
                        {
                            showAlert(errCode, response.message);
                        }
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
