/*
 * Builds a get path /fax/{faxNumber}/receiver/confirm with optional sender and count query values,
 * and delivers the reply as an IDResponse carrying an id. Three entry points issue the same get.
 * request goes through the base dispatcher, requestInstance calls a new HttpClient directly with
 * subPath, and requestStatic first fills a fresh instance from its arguments.
 */
using System;


namespace BELBELIO.Net
{
    //*
    // *  팩스번호를 통해 암호화되지 않은 ID 조회 수진부서 Request, Response
    // */
    public class FaxReceiverRequest : BELBELIORequest
    {
        public string faxNumber;
        public string sender;
        public string count;


        public override string subPath(){
            // faxNumber is put into the path without URL encoding; sender and count below are
            // encoded as query values.
            string path = string.Format("/fax/{0}/receiver/confirm", (faxNumber));
            // param collects query pairs; each pair is added only when its value is non-null and
            // non-empty, and & joins them only when one pair already exists. Example: faxNumber
            // "123", sender "a b", count empty gives /fax/123/receiver/confirm?sender=a%20b; with
            // both empty no '?' is added.
            string param = "";
            if (sender != null && sender.Length > 0)
            {
                param = string.Format("sender={0}", Uri.EscapeDataString(sender));
            }
            if (count != null && count.Length > 0)
            {
                if (param.Length > 0)
                {
                    param = string.Format("{0}&count={1}", param, Uri.EscapeDataString(count));
                }
                else
                {
                    param = string.Format("count={0}", Uri.EscapeDataString(count));
                }
            }
            if (param.Length > 0)
            {
                path = string.Format("{0}?{1}", path, param);
            }
            return path;
        }
        public void request(Action<IDResponse> successHandler, Action<string> failedHandler){
            this.request(BELBELIORequest.Method.get, successHandler, failedHandler);
        }

        public static void requestStatic(string faxNumber, 
            string sender,
            string count,
            Action<IDResponse> successHandler, 
            Action<string> failedHandler
            )
        {
            var request = new FaxReceiverRequest();
            request.faxNumber = faxNumber;
            request.sender = sender;
            request.count = count;

            var client = new HttpClient();
            client.requestGet(request.subPath(), successHandler, failedHandler);
        }

        public void requestInstance(Action<IDResponse> successHandler, Action<string> failedHandler)
        {
            var client = new HttpClient();
            client.requestGet(subPath(), successHandler, failedHandler);
        }
    }

    /// <summary>
    /// Adds the single id field to the base code and message.
    /// </summary>
    public class IDResponse : BELBELIOResponse
    {
        public string id;
    }
}
