/*
 * Posts a search in which both the path and the body depend on enum settings. searchType picks the
 * path segment and is also sent as the type property, and searchLocaltion is sent as location.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using BELBELIO.Common;
namespace BELBELIO.Net
{
    public class SearchRequest : BELBELIORequest
    {
        public string userKey;
        public string tag;
        public string keywork;

        [JsonIgnore]
        public SearchType searchType;
        [JsonIgnore]
        public SearchLocation searchLocaltion;
        /// <summary>
        /// These are read-only properties without JsonIgnore, so JSON serialization includes them,
        /// with the enums turned into their string values.
        /// </summary>
        public string type
        {
            get
            {
                return this.searchType.toStringValue<SearchType>();
            }
        }
        public string location
        {
            get
            {
                return this.searchLocaltion.toStringValue<SearchLocation>();
            }
        }

        public override String subPath()
        {
            return String.Format("/search/{0}", searchType.toStringValue<SearchType>());
        }

        public void request(Action<ItemsResponse> successHandler, Action<string> failedHandler) {
            base.request<ItemsResponse>(Method.post, successHandler, failedHandler);
        }
    }

    public class SearchResponse : BELBELIOResponse
    {
        public List<FolderItem> folderItems;
    }
}
