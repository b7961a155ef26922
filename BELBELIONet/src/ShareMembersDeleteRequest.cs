/*
 * Deletes a shared member. folderManageNo goes into the path /share/{n}/members and, being
 * JsonIgnore, stays out of toJson, so the serialized object carries only id.
 */
using System;
using BELBELIO.Common;
using Newtonsoft.Json;


namespace BELBELIO.Net
{
    /**
     * 공유 사용자 삭제
     */ 
    public class ShareMembersDeleteRequest : BELBELIORequest
    {
        [JsonIgnore]
        public long folderManageNo;
        public string id;
        
        public override string subPath()
        {
            return string.Format("/share/{0}/members", folderManageNo);
        }

        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }
}
