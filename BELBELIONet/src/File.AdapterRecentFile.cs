/*
 * Fetches one file record with GET /files/newfile and exposes it as
 * AdapterRecentFileResponse.file. The nested FileInfo holds the folder and file management
 * numbers, version, name, size, path, memo, hash, tags, owner and audit fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELBELIO.Net;

namespace BELBELIO.Net
{
    public class AdapterRecentFileRequest : BELBELIORequest
    {
        public override String subPath()
        {
            return "/files/newfile";
        }

        public void request(Action<AdapterRecentFileResponse> successHandler, Action<string> failedHandler) {
            base.request<AdapterRecentFileResponse>(Method.get, successHandler, failedHandler);
        }
    }

    public class AdapterRecentFileResponse : BELBELIOResponse
    {
        public FileInfo file;
        public class FileInfo
        {
            public string folderType;
            public long folderManagementNumber;
            public long fileManagementNumber;
            public int fileVersion;
            public string fileName;
            public long fileSize;
            public string path;
            public string memo;
            public string fileHashcodeValue;
            public List<string> tag;
            public string encryptAlternative;
            public long fileOwnerId;
            public string thumnailCourse;
            /// <summary>
            /// Dates are kept as the strings received; this class does no date parsing.
            /// </summary>
            public string registDate;
            public long register;
            public string updateDate;
            public long updateUser;
        }
    }
}
