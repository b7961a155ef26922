/*
 * Sends a multipart/form-data POST and blocks until the response body comes back as a string.
 * Headers are applied first, with a Range entry handled specially. Then, when parameters exist,
 * each one is written after a boundary line, either as a file part streamed from an open stream or
 * a file path, or as a text part, and a closing boundary ends the body.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BELBELIO.Common;
namespace BELBELIO.Net
{
    public class FileUploader
    {
        /// <summary>
        /// A failing status or a network error comes out as an exception from GetResponse, not as a
        /// return value.
        /// </summary>
        public static string PostMultipart(string url, Dictionary<string, object> headers, Dictionary<string, object> parameters)
        {
            Logging.logMessage(url, LogLevel.WARN);
            // The hex tick count makes the boundary differ on each call; no part's content may
            // contain it.
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");
            // ServicePointManager settings are process-wide, so they also carry over to later
            // HttpWebRequests.
            ServicePointManager.MaxServicePointIdleTime = 1000;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            wr.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
            if (headers != null && headers.Count > 0)
            {
                foreach (KeyValuePair<string, object> pairs in headers)
                {
                    // A Range value must be a Dictionary<string, long> with start and end keys,
                    // which AddRange turns into the Range header. Any other type leaves range
                    // null, and the indexing then throws.
                    if (pairs.Key == "Range")
                    {
                        Dictionary<string, long> range = pairs.Value as Dictionary<string, long>;
                        wr.AddRange(range["start"], range["end"]);
                    }
                    else
                    {
                        wr.Headers.Add(pairs.Key, pairs.Value as string);
                    }
                }
            }

            // With no parameters, no request stream is opened and no boundary or trailer is
            // written.
            if (parameters != null && parameters.Count > 0)
            {
                using (Stream rs = wr.GetRequestStream())
                {
                    foreach (KeyValuePair<string, object> pairs in parameters)
                    {
                        rs.Write(boundarybytes, 0, boundarybytes.Length);
                        if (pairs.Value is FormFile)
                        {
                            FormFile file = pairs.Value as FormFile;
                            string form = "Content-Disposition: form-data; name=\"" + pairs.Key + "\"; filename=\"" + file.Name + "\"\r\nContent-Type: " + file.ContentType + "\r\n\r\n";
                            byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(form);
                            Logging.logMessage(form, LogLevel.WARN);
                            rs.Write(formitembytes, 0, formitembytes.Length);

                            // Each read takes at most 32 KB, so a 100 KB file usually goes out as
                            // 32, 32, 32 and 4 KB.
                            byte[] buffer = new byte[32 * 1024];

                            // A supplied stream is read from its current position to its end and
                            // is not closed here; offset applies only on the file-path branch.
                            if (file.Stream != null)
                            {
                                int fileReadLen;
                                while ((fileReadLen = file.Stream.Read(buffer, 0, buffer.Length)) != 0) {
                                    rs.Write(buffer, 0, fileReadLen);
                                }
                            } else
                            {
                                using (var fileStream = File.OpenRead(file.FilePath))
                                {
                                    // For example, offset 1048576 skips the first MiB; an offset
                                    // of zero or less sends the whole file.
                                    if (file.offset > 0)
                                    {
                                        fileStream.Seek(file.offset, SeekOrigin.Begin);
                                    }
                                    int fileReadLen;
                                    while ((fileReadLen = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                                    {
                                        rs.Write(buffer, 0, fileReadLen);
                                    }
                                    fileStream.Close();
                                }
                            }
                        }
                        else
                        {
                            string form = "Content-Disposition: form-data; name=\"" + pairs.Key + "\"\r\n\r\n" + pairs.Value;
                            byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(form);
                            rs.Write(formitembytes, 0, formitembytes.Length);
                            Logging.logMessage(form, LogLevel.WARN);
                        }
                    };

                    byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                    rs.Write(trailer, 0, trailer.Length);
                }
            }
            using (WebResponse wresp = wr.GetResponse())
            {
                using (StreamReader sr = new StreamReader(wresp.GetResponseStream()))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
