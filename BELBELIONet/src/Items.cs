/*
 * Lists a folder's items, either through callbacks or blocking. Every field is JsonIgnored, so the
 * folder, paging and ordering all travel in the path.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using System.Collections.Generic;
using BELBELIO.Net;
using System;
using BELBELIO.Common;

namespace BELBELIO.Net
{
    public class ItemsRequest : BELBELIORequest
    {
        [JsonIgnore]
        public int limit;
        [JsonIgnore]
        public int offset;
        [JsonIgnore]
        public FolderType folderType;
        [JsonIgnore]
        public FolderOrder folderOrder;

        [JsonIgnore]
        public string order
        {
            get
            {
                return folderOrder.toStringValue<FolderOrder>();
            }
        }
        [JsonIgnore]
        public long folderId;

        public override String subPath()
        {
            var type = folderType.toStringValue<FolderType>();
            // The folder type's string value serves as a format pattern, with folderId substituted
            // for {0}; a pattern holding any other placeholder would make Format throw.
            var path = string.Format(type, folderId);
            // For example, limit 20 and offset 40 give path?limit=20&offset=40&order=..., with the
            // order taken from folderOrder's string value.
            return string.Format("{0}?limit={1}&offset={2}&order={3}", path, limit, offset, order);
        }

        public void request(Action<ItemsResponse> successHandler, Action<string> failedHandler) {
            base.request<ItemsResponse>(Method.get, successHandler, failedHandler);
        }

        /// <summary>
        /// Blocks and returns the response directly instead of calling handlers.
        /// </summary>
        public ItemsResponse requestSync()
        {
            return base.requestSynchronous<ItemsResponse>(Method.get);
        }

    }

    public class ItemsResponse : BELBELIOResponse
    {
        public long id;
        public string path;
        public string name;
        public List<FolderItem> folderItems;
    }
}
