using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace BELBELIO.Common
{
    public static class Utils
    {
        /// <summary>
        /// The id of this machine and user, made from the device id at start (App).
        /// </summary>
        public static string GetSystemId()
        {
            return SharedObject.instance.applicationId;
        }

        /// <summary>
        /// Opens the url in the user's browser. A POST goes through a small HTML form that submits
        /// itself with the params as fields. headers can't be set on a browser and are not used.
        /// </summary>
        public static void OpenWebBrowser(string url, Dictionary<string, object> headers, Dictionary<string, object> parameters, HTTP_Method method)
        {
            if (method == HTTP_Method.GET)
            {
                Process.Start(url);
                return;
            }

            var html = new StringBuilder();
            html.AppendFormat("<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"{0}\">", WebUtility.HtmlEncode(url));
            if (parameters != null)
            {
                foreach (var param in parameters)
                {
                    html.AppendFormat("<input type=\"hidden\" name=\"{0}\" value=\"{1}\"/>", WebUtility.HtmlEncode(param.Key), WebUtility.HtmlEncode(Convert.ToString(param.Value)));
                }
            }
            html.Append("</form></body></html>");

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");
            File.WriteAllText(path, html.ToString(), Encoding.UTF8);
            Process.Start(path);
        }

        /// <summary>
        /// A file size as the shell formats it.
        /// </summary>
        public static string ToFileSizeStr(long size)
        {
            return QuareLin.Model.LocalItem.StrFormatByteSize(size);
        }

        public static void Shutdown()
        {
            Process.Start(new ProcessStartInfo("shutdown", "/s /t 0") { CreateNoWindow = true, UseShellExecute = false });
        }
    }

    public static class MimeTypeMap
    {
        public static string GetMimeType(string extension)
        {
            return MimeTypes.MimeTypeMap.GetMimeType(extension);
        }
    }

    public static class WebRequestExtensions
    {
        /// <summary>
        /// GetRequestStream and GetResponse bounded by the request's own Timeout, which they
        /// don't honour once the connection is pending.
        /// </summary>
        public static Stream GetRequestStreamWithTimeout(HttpWebRequest request)
        {
            var result = request.BeginGetRequestStream(null, null);
            if (!result.AsyncWaitHandle.WaitOne(request.Timeout))
            {
                request.Abort();
                throw new WebException("request stream timed out", WebExceptionStatus.Timeout);
            }
            return request.EndGetRequestStream(result);
        }

        public static WebResponse GetResponseWithTimeout(HttpWebRequest request)
        {
            var result = request.BeginGetResponse(null, null);
            if (!result.AsyncWaitHandle.WaitOne(request.Timeout))
            {
                request.Abort();
                throw new WebException("response timed out", WebExceptionStatus.Timeout);
            }
            return request.EndGetResponse(result);
        }
    }

    public static class FileSystemExtensions
    {
        public static void Rename(this DirectoryInfo directory, string newName)
        {
            directory.MoveTo(Path.Combine(directory.Parent.FullName, newName));
        }

        /// <summary>
        /// A file shown without its extension (the shell hides known ones) keeps it, as the
        /// shell's own rename does.
        /// </summary>
        public static void Rename(this FileInfo file, string newName, string shownName)
        {
            if (shownName == Path.GetFileNameWithoutExtension(file.Name))
                newName += file.Extension;
            file.MoveTo(Path.Combine(file.DirectoryName, newName));
        }
    }
}
