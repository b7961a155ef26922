/*
 * Creates exports by POST, and each one returns a URLResponse holding a url. ExportURLRequest
 * carries the validity window, limit and file IDs. ExportEmailRequest adds recipient addresses,
 * and ExportIDRequest inherits those too; each class overrides only the path.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class ExportEmailRequest : ExportURLRequest
    {
        // 받는사람 메일 주소 리스트
        public List<string> to;
        public override String subPath()
        {
            return "/export/email";
        }
    }

    /// <summary>
    /// It inherits the to list, so an ID export serializes recipients as well.
    /// </summary>
    public class ExportIDRequest : ExportEmailRequest
    {
        public override String subPath()
        {
            return "/export/id";
        }
    }

    public class URLResponse : BELBELIOResponse
    {
        public string url;
    }

    public class ExportURLRequest : BELBELIORequest
    {
        // 유효기간(시작)    
        public string startDate;
        // 유효기간(끝)
        public string expireDate;
        // ID 및 메일 전송 제한 건수
        public int limit;
        // 파일 관리번호 리스트
        public List<long> fileIds;

        public override String subPath()
        {
            return "/export/url";
        }

        public void request(Action<URLResponse> successHandler, Action<string> failedHandler) {
            base.request<URLResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
