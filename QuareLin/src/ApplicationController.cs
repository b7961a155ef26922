using System.Windows.Controls;

namespace QuareLin
{
    // 컨트롤러에서 화면을 이동 시키고, 화면의 로그인창을 처리하는 클래스로 활용한다.
    class ApplicationController
    {
	    // 싱글톤 패턴을 이용
        static private ApplicationController _instance;
        Border _stage;

        static public ApplicationController GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ApplicationController();
            }

            return _instance;
        }


	    private ApplicationController()
	    {
            // Never called (Only for private cons)
	    }

        /// <summary>
        /// Page switching has no cases, so every page is ignored.
        /// </summary>
        public void GoToPage(ApplicationPage page)
        {
            switch (page)
            {
                default:
                    break;
            }

            return;
        }

        public void SetStage(Border Stage)
        {
            _stage = Stage;
        }

    }

}
