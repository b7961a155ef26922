/*
 * Holds one entry of a folder listing, a folder or a file, as plain public fields. Most fields
 * start with defaults, so an entry built without them still has values.
 */
using BELBELIO.Common;

namespace BELBELIO.Net
{
    /// <summary>
    /// 폴더/파일 리스트 정보
    /// </summary>
    public class FolderItem
    {
        public long id = 0;
        /// <summary>
        /// Starts as "D"; name, path, memoYn, roleUpload and roleDownload have no initializer and
        /// stay null until set.
        /// </summary>
        public string type = "D";                  
        public string passwordYn = "N";            
        public bool favorited = false;
        public bool encrypted = false;
        public string folderType = "1";             
        public string name;                    
        public string description = "";             
        public string path;                    
        public string extension = "";               
        public long size = 0;                      
        /// <summary>
        /// Starts at -1, while the other numeric fields start at 0.
        /// </summary>
        public int fileVer = -1;                  
        public string encOwnerId = "";              
        public string thumbnailPath = "";          
        public string memoYn;                 
        public string registrationDate = "";        
        public string updateDate = "";              
        public string updtId = "";                  
        public string parentId = "";                
        public string roleUpload;              
        public string roleDownload;            
        public string cprtnManageNo = "";           
        public string folderCnrsManageNo = "";      
    }
}
