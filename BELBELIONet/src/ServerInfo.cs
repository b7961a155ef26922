using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System;
using BELBELIO.Net;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class DownloadServerInfoRequest : BELBELIORequest
    {

        [JsonIgnore]
        // 사용자 ID
        public string userId;

        [JsonIgnore]
        // 파일관리번호
        public long fileManagementNumber;

        [JsonIgnore]
        // 파일소유자ID
        public string fileOwnerId;

        [JsonIgnore]
        // 호출유형 sender:보내기, reciver:받기
        public string callType;

        [JsonIgnore]
        // 파일서버세트 파일상태 값, 파일 등록 : reg  , 수정 : update, 삭제 : del 값 반환
        public string fileStatusCode;
        public override String subPath()
        {
            
            var pathBuilder = new System.Text.StringBuilder();
            // The certification values come from Constants and are placed in the query string.
            // None of the values are escaped.
            pathBuilder.Append(String.Format("/download/server?certificationId={0}&certificationKey={1}&fileManagementNumber={2}&fileOwnerId={3}&callType={4}", Constants.certificationId, Constants.certificationKey, fileManagementNumber, fileOwnerId, callType));
            // fileStatusCode is appended only when it is non-empty. null and "" both leave it out.
            if (fileStatusCode != null && fileStatusCode.Length > 0)
            {
                pathBuilder.Append(String.Format("&fileStatusCode={0}", fileStatusCode));
            }
            return pathBuilder.ToString();
        }

        public void request(Action<DownloadServerInfoResponse> successHandler, Action<string> failedHandler) {
            base.request<DownloadServerInfoResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class DownloadServerInfoResponse: BELBELIOResponse {
        public FileServer fileServer;
        public Nonce nonce;
        public DownloadFileInfo file;
        
        /// <summary>
        /// The port is kept as a string, and the status is one of the codes listed below.
        /// </summary>
        public class FileServer
        {
            // 파일서버ID
            public long fileServerId;
            // 파일서버세트ID
            public long fileServerSetId;
            // 파일서버IP
            public string fileServerIp;
            // 파일서버포트
            public string fileServerPort;
            // 파일서버엔드포인트
            public string fileServerUrl;
            // 파일서버이름
            public string fileServerName;
            // 파일서버도메인
            public string fileServerDomain;
            // 파일서버호스트네임
            public string fileServerHostName;
            // 파일서버저장경로
            public string fileServerStoreCourse;
            // 파일서버상태 A:active 운영중 , D:delete 삭제 , PA : pre active(생성중), W:warning 경고
            public string fileServerStatus;
            public string registDate;
        }

        // nonce 정보
        public class Nonce
        {
            // 논스
            public string nonceId;
        }

        // 파일 정보
        public class DownloadFileInfo
        {
            // 파일소유자
            public long fileOwnerId;
            //파일사이즈
            public long fileSize;
            //최초 등록 회원번호
            public long register;
            // 파일서버세트ID
            public long fileServerSetId;
            // 파일관리번호
            public long fileManagementNumber;
            // 폴더관리번호
            public long folderManagementNumber;
            //파일명
            public string fileName;
            // 파일타입, "f" : 파일, "d" : 폴더
            public string fileType;
            // 다운로드 카운트
            public long downloadCount;
            // 파일상태, "ST10":업로드진행중, "ST20":업로드중, "ST30":업로드완료, "ST40":색인정보삭제중, "ST50":온라인문서번역요청중, "ST60":온라인문서번역완료 "ST70":복제완료,"ST80":일시적보관경과, "ST90":파일삭제요청, "ST11":파일선택완료, "ST21":업로드실패, "ST31":업로드성공
            public string fileStatusCode;
            // 최초등록일
            public string registDate;
            //최종수정일
            public string updateDate;
            //파일암호화 대체명
            public string encryptAlternative;
            //파일저장경로
            public string fileStoreCourse;
            //파일해시코드값
            public string fileHashcodeValue;
            // 파일버젼
            public int fileVersion;
            // 타겟 명
            public string targetFileName;
        }
    }
}
