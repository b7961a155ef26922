/*
 * Gets user/ids with no parameters and delivers a UserIdsResponse, whose user field carries the
 * account data.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    //*
    // *  암호화되지 않은 ID 조회 요청
    // */
    public class UserIdsRequest : BELBELIORequest
    {
        public override string subPath()
        {
            return "user/ids";
        }
        public void request(Action<UserIdsResponse> successHandler, Action<string> failedHandler)
        {
            this.request<UserIdsResponse>(Method.get, successHandler, failedHandler);
        }
    }
}
