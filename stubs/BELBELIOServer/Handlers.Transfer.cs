// Stand-in for the webhard API server, its upload/download file servers and the update feed:
// the upload and download servers' address calls and the file servers' multipart upload and
// ranged download.
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BELBELIOServer
{
    static partial class Handlers
    {
        static void RegisterTransfers(StandIn s)
        {
            Store st = s.store;
            s.On("GET", "/upload/server", c => UploadServer(st, c));
            s.On("POST", "/fileserver/upload", c => Upload(st, c));
            s.On("GET", "/download/server", c => DownloadServer(st, c));
            s.On("POST", "/fileserver/download", c => Download(st, c));
        }

        static object FileInfo(Node n)
        {
            return new
            {
                fileEncOwnerId = n.owner.encId, fileSize = n.size, fileManagementNumber = n.id, folderManagementNumber = n.parent.id, fileName = n.name,
                versionManagementAlternative = "N", fileHashcodeValue = Hash(n.data), fileVersion = n.version, registDate = Store.Date(n.created)
            };
        }

        /// <summary>
        /// An unfinished upload of the same name and size into the same folder is handed out again
        /// with the bytes it already holds, so the client resumes there.
        /// </summary>
        static object UploadServer(Store st, Call c)
        {
            long folderId, size;
            string name = c.query["fileName"];
            if (!long.TryParse(c.query["folderManagementNumber"], out folderId) || !long.TryParse(c.query["fileSize"], out size) || size < 0 || String.IsNullOrEmpty(name))
                throw new ApiError(90400, "folderManagementNumber, fileName and fileSize are required");
            Node known;
            Node folder = st.Find(c.user, st.nodes.TryGetValue(folderId, out known) ? known.area : "", folderId, true);
            st.Need(c.user, folder, "upload");
            st.CheckQuota(folder.owner, folder.area, size);
            Upload upload = st.uploads.Values.FirstOrDefault(u => u.user == c.user && u.folder == folder && u.name == name && u.size == size);
            if (upload == null)
            {
                upload = new Upload { no = st.NextId(), user = c.user, folder = folder, name = name, size = size };
                st.uploads[upload.no] = upload;
            }
            Node existing = folder.live.FirstOrDefault(n => !n.folder && n.name == name);
            return new
            {
                file = existing == null ? null : FileInfo(existing),
                fileUploadOpert = new
                {
                    fileSize = size, uploadUrl = c.baseUrl + "/fileserver/upload", uploadSize = upload.received.Count,
                    uploadManagementNumber = upload.no, folderManagementNumber = folder.id, fileName = name
                }
            };
        }

        static int IndexOf(byte[] data, byte[] part, int from)
        {
            for (int i = from; i <= data.Length - part.Length; i++)
            {
                int k = 0;
                while (k < part.Length && data[i + k] == part[k])
                    k++;
                if (k == part.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The multipart POST of the uploader: the fields name the upload, the Range start must be
        /// the bytes already held (0 starts over), and the file part's bytes are appended. The file
        /// appears in its folder once all bytes are in, replacing one of the same name.
        /// </summary>
        static object Upload(Store st, Call c)
        {
            Match boundary = Regex.Match(c.request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success)
                throw new ApiError(90400, "multipart/form-data expected");
            byte[] body = Encoding.ASCII.GetBytes("\r\n").Concat(c.rawBody).ToArray();
            byte[] delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary.Groups[1].Value);
            var fields = new System.Collections.Generic.Dictionary<string, string>();
            byte[] fileData = null;
            for (int at = IndexOf(body, delimiter, 0); at >= 0;)
            {
                int start = at + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, start);
                int headerEnd = next < 0 ? -1 : IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headerEnd < 0 || headerEnd > next)
                    break;
                string header = Encoding.UTF8.GetString(body, start, headerEnd - start);
                string name = Regex.Match(header, "name=\"([^\"]*)\"").Groups[1].Value;
                byte[] value = body.Skip(headerEnd + 4).Take(next - headerEnd - 4).ToArray();
                if (header.Contains("filename="))
                    fileData = value;
                else
                    fields[name] = Encoding.UTF8.GetString(value);
                at = next;
            }

            long number;
            Upload upload;
            if (fileData == null || !fields.ContainsKey("uploadManagementNumber") || !long.TryParse(fields["uploadManagementNumber"], out number))
                throw new ApiError(90400, "uploadManagementNumber and fileData are required");
            if (!st.uploads.TryGetValue(number, out upload) || upload.user != c.user)
                throw new ApiError(35001, "No such upload: " + number);
            Match range = Regex.Match(c.request.Headers["Range"] ?? "", @"bytes=(\d+)-");
            long offset = range.Success ? long.Parse(range.Groups[1].Value) : 0;
            if (offset == 0)
                upload.received.Clear();
            if (offset != upload.received.Count)
                throw new ApiError(35003, String.Format("The upload holds {0} bytes, not {1}", upload.received.Count, offset));
            if (offset + fileData.Length > upload.size)
                throw new ApiError(35004, "More bytes than the announced file size");
            upload.received.AddRange(fileData);
            if (upload.received.Count < upload.size)
                return new { uploadSize = upload.received.Count };

            st.uploads.Remove(upload.no);
            Node file = upload.folder.live.FirstOrDefault(n => !n.folder && n.name == upload.name);
            if (file != null)
            {
                file.version++;
                file.updated = DateTime.Now;
            }
            else
            {
                file = st.Add(new Node { area = upload.folder.area, name = upload.name, parent = upload.folder, owner = upload.folder.owner });
            }
            file.data = upload.received.ToArray();
            return new { uploadSize = file.data.Length, file = FileInfo(file) };
        }

        static object DownloadServer(Store st, Call c)
        {
            long id;
            long.TryParse(c.query["fileManagementNumber"], out id);
            Node file = st.Find(c.user, "", id, false);
            st.Need(c.user, file, "download");
            if (c.query["fileOwnerId"] != file.owner.encId)
                throw new ApiError(33102, "The file has another owner");
            string nonce = Guid.NewGuid().ToString("N");
            st.nonces[nonce] = new System.Collections.Generic.KeyValuePair<Login, Node>(c.login, file);
            return new { fileServer = new { fileServerUrl = c.baseUrl + "/fileserver/download", fileServerStatus = "A" }, nonce = new { nonceId = nonce }, file = FileInfo(file) };
        }

        /// <summary>
        /// The downloader's POST: a nonce of this session for the file named in the body, used once.
        /// "Range: bytes=start-end" answers from start; end is clamped to the last byte.
        /// </summary>
        static object Download(Store st, Call c)
        {
            string nonce = c.request.Headers["Nonce"] ?? "";
            System.Collections.Generic.KeyValuePair<Login, Node> entry;
            if (!st.nonces.TryGetValue(nonce, out entry) || entry.Key != c.login || entry.Value.id.ToString() != c.Str("fileManagementNumber"))
                throw new ApiError(35002, "No valid nonce for the file", 403);
            st.nonces.Remove(nonce);
            byte[] data = entry.Value.data;
            Match range = Regex.Match(c.request.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
            if (!range.Success)
                return new RawAnswer { data = data };
            long start = long.Parse(range.Groups[1].Value);
            long end = range.Groups[2].Value == "" ? data.Length - 1 : Math.Min(long.Parse(range.Groups[2].Value), data.Length - 1);
            if (start > end)
                throw new ApiError(35005, "The range is outside the file", 416);
            return new RawAnswer
            {
                data = data.Skip((int)start).Take((int)(end - start + 1)).ToArray(),
                status = 206,
                contentRange = String.Format("bytes {0}-{1}/{2}", start, end, data.Length)
            };
        }
    }
}
