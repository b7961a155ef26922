/*
 * Holds login fields for /user/auth, but login and logout run through static helpers that pass the
 * id and password, or nothing, to a new HttpClient.
 */
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class UserAuthRequest : BELBELIORequest
    {
        public string id;
        public string password;
        public string certificationId;
        public string certificationKey;


        public override string subPath()
        {
            return "/user/auth";
        }

        public static void requestLogin(string id, string pass, Action<UserAuthResponse> successHandler, Action<string> failedHandler)
        {
            HttpClient client = new HttpClient();
            client.requestLogin(id, pass, successHandler, failedHandler);
        }

        public static void requestLogout(Action<BELBELIOResponse> successHandler, Action<string> failedHandler)
        {
            HttpClient client = new HttpClient();
            client.requestLogout(successHandler, failedHandler);
        }

        /// <summary>
        /// Without an id this returns an empty string rather than an object of nulls; otherwise all
        /// four public fields, password included, are serialized.
        /// </summary>
        public override string toJson()
        {
            if(id == null)
            {
                return "";
            }
            return base.toJson();
        }
    }
}
