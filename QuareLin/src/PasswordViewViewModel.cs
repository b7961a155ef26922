/*
 * Checks a password typed into PasswordView. The mode is chosen by which handler the opener set. A
 * folder check sends the right-trimmed password and folderId to the server and reports the
 * response. A user check compares the password locally with the signed-in user's stored one.
 * Handlers receive the window and true on success, or null and false on failure. Cancel passes the
 * window and false.
 */
using System;
using System.Windows;
using BELBELIO.Common;
using BELBELIO.Net;
using QuareLin.Properties;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace QuareLin
{
    /// <summary>
    /// PasswordView의 데이터를 위한 뷰 모델 클래스입니다.
    /// </summary>
    public class PasswordViewViewModel : ViewModelBase
    {

        public Action<Window, Boolean> checkForDormeNoPasswordHandler;
        public Action<Window, Boolean> checkForFolderPasswordHandler;
        public Int64 folderId;

        public RelayCommand ConfirmCommand { get; set; }
        public RelayCommand CancelCommand { get; set; }

        // Command 마다 구분할 필요가 없어보여서 확인 pw 체크를 구분하지 않았다. 필요할경우 Command마다 구분한다.
        // 비밀번호 값. 이전에 선택된 값.
        public String folderPassword { get; set; }

        public PasswordViewViewModel()
        {
            ConfirmCommand = new RelayCommand(DoCheckPassword);
            CancelCommand = new RelayCommand(DoCancel);
        }

        public void DoCheckPassword(object obj)
        {
            // Null input, or input that is only trailing white space, returns without calling any
            // handler.
            if (folderPassword == null)
            {
                return;
            }

            string trimmedPassword = folderPassword.TrimEnd(null);
            if (trimmedPassword.Length == 0) 
            {
                return;
            }
                
            // The two handler checks are independent ifs, so if both handlers were set, both
            // checks would run.
            if (checkForFolderPasswordHandler != null)
            {
                FolderPassConfirmRequest request = new FolderPassConfirmRequest();
                request.folderid = folderId;
                request.password = trimmedPassword;   // 비밀번호가 원본 문자열 그대로라서, null load 처리 긴 문자열 처리등 체크 불필요. 입력된 문자열 그대로 제출

                request.request(
                    response =>
                    {
                        if (response.isSuccess())
                        {
                            Window win = (Window)obj;
                            checkForFolderPasswordHandler?.Invoke(win, true);
                        }
                        else
                        {
                            showAlert(Convert.ToInt32(response.code), response.message);
                            checkForFolderPasswordHandler?.Invoke(null, false);
                        }
                    },
                    failure =>
                    {
                        showAlert("", failure);
                        checkForFolderPasswordHandler?.Invoke(null, false);
                    }
                    );
            }
            if (checkForDormeNoPasswordHandler != null)
            {
                // Plain string equality after trimming trailing white space, e.g. typing "abc  "
                // matches a stored "abc".
                if (SharedObject.instance.CurrentUser.Password == trimmedPassword)
                {
                    Window win = (Window)obj;
                    checkForDormeNoPasswordHandler(win, true);
                }
                else
                {
                    showAlert("", "비밀번호가 일치하지 않습니다. 다시 확인해주세요.");
                    checkForDormeNoPasswordHandler(null, false);
                }
            }
        }

        public void DoCancel(object obj)
        {
            Window win = (Window)obj;

            // The folder handler takes priority when both are set.
            if (checkForFolderPasswordHandler != null)
            {
                checkForFolderPasswordHandler?.Invoke(win, false);
            }
            else if (checkForDormeNoPasswordHandler != null)
            {
                checkForDormeNoPasswordHandler(win, false);
            }
        }
    }
}
