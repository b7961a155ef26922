/*
 * Event data carrying an error's message, an extra data string and a numeric code.
 */
using System;

namespace QuareLin
{
    public class ErrorEventArgs : EventArgs
    {
        public string Message { get; set; }
        public string Data { get; set; }
        public int Code { get; set; }
    }
}
