/*
 * Holds two plain data shapes: StreamingInfo pairs a resolution string with a streaming URL, and
 * FormFile describes one file part by name, content type, path, offset and stream.
 */
using System;
using System.IO;

namespace BELBELIO.Net
{
    /// <summary>
    /// STREAMING URI 정보
    /// </summary>
    public class StreamingInfo
    {                    
        public string resolution;                  // 해상도 높이
        public string streamingUrl;                // 전송(STREAMING) URI
    }
}

namespace BELBELIO.Net
{
    public class FormFile
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public string FilePath { get; set; }
        public Int64 offset { get; set; }
        public Stream Stream { get; set; }
    }
}
