/*
 * Builds a POST to /backup/changeType that carries a target folder ID and a list of file or folder
 * items, and reports the result through the supplied callbacks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
namespace BELBELIO.Net
{
    public class BackupChangeType : BELBELIORequest
    {
        public long folderId;
        public List<BackupItem> items;

        public override string subPath()
        {
            return "/backup/changeType";
        }

        public void request(Action<BELBELIOResponse> successHandler, Action <String> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }
    }
}
