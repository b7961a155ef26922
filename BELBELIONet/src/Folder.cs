namespace BELBELIO.Net
{
    public class Folder
    {
        /// <summary>
        /// Only the values 1, 2 and 5 listed here are known.
        /// </summary>
        public long folderLevel;                 // 폴더구분(1 = 일반폴더, 2=사설그룹폴더, 5=그룹폴더)
        public string folderName;                // 폴더명
        public long folderManagementNumber;      // 폴더관리번호
        public long upperFolderManagementNumber; // 상위폴더관리번호
    }
}
