using System;
using System.Reflection;
using System.Windows;
using BELBELIO.Common;
using BELBELIO.Net;

namespace QuareLin
{
    /// <summary>
    /// ExplorerInfoView의 데이터를 위한 뷰 모델 클래스입니다.
    /// </summary>
    class ExplorerInfoViewViewModel : ViewModelBase
    {
        /// <summary>
        /// 창을 닫기 위한 커맨드. DoClose가 실행한다.
        /// </summary>
        public RelayCommand CloseCommand { get; set; }

        /// <summary>        
        /// 설정된 텍스트를 문자열로 돌려줍니다.
        /// </summary>
        public String txtExplorerInfo{
            get
            {
                // The version comes from the executing assembly's version attribute. The year is
                // the current clock year, not a build year, so the text changes with the date.
                String version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                String year = System.DateTime.Now.Year.ToString();
                return String.Format("QuareLin 버전 {0}\nCopyright (C) Example Telecom {1}", version, year);
            }
        }

        public ExplorerInfoViewViewModel()
        {
            CloseCommand = new RelayCommand(DoClose);
        }

        private void DoClose(object obj)
        {
            (obj as Window).Close();
        }
        
    }
}
