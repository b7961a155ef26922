/*
 * Asks for upload server settings for one file with a get whose parameters all sit in the query
 * string built by subPath, since every input field is JsonIgnore. The reply pairs the file's
 * stored record (UploadFileInfo) with an upload operation record (FileUploadOpert) that includes
 * an uploadUrl and sizes.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using BELBELIO.Common;
using Newtonsoft.Json;

/*
 파일 서버 설정 정보 조회
 */
namespace BELBELIO.Net
{
    public class UploadServerInfoRequest:BELBELIORequest
    {
        [JsonIgnore]
        public string userId;
        [JsonIgnore]
        public long folderManagementNumber;
        [JsonIgnore]
        public string fileName;
        [JsonIgnore]
        public long fileSize;
        [JsonIgnore]
        public string callType;
        [JsonIgnore]
        public string encryptAlternative;
        [JsonIgnore]
        public string fileOwnerId;

        /// <summary>
        /// Fixed parameters come first, with certificationId and certificationKey read from
        /// Constants. fileName is URL-encoded as UTF-8, so a space becomes +, and the other values
        /// are inserted as they are. Optional parameters follow in this order: encryptAlternative
        /// when non-empty, fileManagementNumber when not negative, then fileOwnerId when non-empty.
        /// </summary>
        public override string subPath()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(string.Format("/upload/server?certificationId={0}&certificationKey={1}&userId={2}&folderManagementNumber={3}&fileName={4}&fileSize={5}&callType={6}",
                Constants.certificationId,
                Constants.certificationKey,
                userId,
                folderManagementNumber,
                HttpUtility.UrlEncode(fileName, Encoding.UTF8),
                fileSize,
                callType));
            if (encryptAlternative != null && encryptAlternative.Length > 0)
            {
                stringBuilder.Append(string.Format("&encryptAlternative={0}", encryptAlternative));
            }
            // Example: userId u, folder 5, file "a b.txt", size 10, callType c and
            // fileManagementNumber 7 give
            // /upload/server?certificationId=…&certificationKey=…&userId=u&folderManagementNumber=5&fileName=a+b.txt&fileSize=10&callType=c&fileManagementNumber=7.
            if (fileManagementNumber >= 0)
            {
                stringBuilder.Append(string.Format("&fileManagementNumber={0}", fileManagementNumber));
            }
            if (fileOwnerId != null && fileOwnerId.Length > 0)
            {
                stringBuilder.Append(string.Format("&fileOwnerId={0}", fileOwnerId));
            }

            return stringBuilder.ToString();
        }
        public void request(Action<UploadServerInfoResponse> successHandler, Action<string> failedHandler)
        {
            this.request<UploadServerInfoResponse>(Method.get, successHandler, failedHandler);
        }

        /// <summary>
        /// The default of -1 means not set, so subPath omits the parameter until a caller assigns a
        /// value of 0 or more.
        /// </summary>
        [JsonIgnore]
        public long fileManagementNumber = -1;
    }
    public class UploadServerInfoResponse : BELBELIOResponse
    {
        public UploadFileInfo file;
        public FileUploadOpert fileUploadOpert;

        
        /// <summary>
        /// Upload operation record filled from the reply by field name; uploadSize and fileSize are
        /// separate values.
        /// </summary>
        public class FileUploadOpert
        {
            public long fileSize;
            public long fileServerSetId;
            public string uploadUrl;
            public long uploadSize;
            public long register;
            public long uploadManagementNumber;
            public long userId;
            public long folderManagementNumber;
            public string fileName;
            public string uploadStatus;
            public string registDate;
        }

        public class UploadFileInfo
        {
            public long fileOwnerId;
            public string fileEncOwnerId;
            public long fileSize;
            public long register;
            public long fileManagementNumber;
            public long folderManagementNumber;
            public string fileName;
            public string fileType;
            public long downloadCount;
            public string fileStatusCode;
            public string versionManagementAlternative;
            public string registDate;
            public string fileStoreCourse;
            public string fileHashcodeValue;
        }
    }
}
