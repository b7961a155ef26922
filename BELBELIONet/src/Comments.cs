/*
 * One request object serves reading, writing and deleting a file's comments. The file ID and the
 * optional comment ID build the path, the comment text is the only field that is serialized, and
 * the method called picks the HTTP verb.
 */
using Newtonsoft.Json;
using BELBELIO.Net;
using System.Collections.Generic;
using System;
namespace BELBELIO.Net
{
    public class CommentsRequest : BELBELIORequest
    {
        public string comment;

        [JsonIgnore]
        public long fileId;

        [JsonIgnore]
        public string commentId;

        public override String subPath()
        {
            string path = String.Format("/files/{0}/comments", fileId);
            // A null or empty commentId gives the list path: fileId 5 gives /files/5/comments,
            // while commentId "a1" gives /files/5/comments/a1.
            if (commentId != null && commentId.Length > 0) {
                path = String.Format("{0}/{1}", path, commentId);
            }
            return path;
        }

        public void requestRead(Action<FileCommentsResponse> successHandler, Action<string> failedHandler) {
            base.request<FileCommentsResponse>(Method.get, successHandler, failedHandler);
        }

        public void requestWrite(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.post, successHandler, failedHandler);
        }

        public void requestDelete(Action<BELBELIOResponse> successHandler, Action<string> failedHandler) {
            base.request<BELBELIOResponse>(Method.delete, successHandler, failedHandler);
        }
    }

    public class FileCommentsResponse : BELBELIOResponse
    {
        public List<Comment> comments;
    }
}
