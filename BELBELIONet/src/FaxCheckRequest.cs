/*
 * Post request to /fax/check whose only public field, faxReceiptNumber, is what toJson serializes;
 * the result comes back as a plain BELBELIOResponse.
 */
using System;


namespace BELBELIO.Net
{
    //*
    // * Description : 팩스 수신 정보 확인 API
    // */
    public class FaxCheckRequest : BELBELIORequest
    {
       public string faxReceiptNumber;

        public override string subPath()
        {
            return "/fax/check";
        }
        public void request(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            this.request(BELBELIORequest.Method.post, successHandler, failedHandler);
        }
    }
}
