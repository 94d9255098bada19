/*
 * Holds one message as settable properties; Length is assigned separately and is not computed from
 * RawBytes or Content.
 */
using System;

namespace SerialMonitor
{
    public class SerialMessage
    {
        public DateTime Timestamp { get; set; }
        public string Direction { get; set; }
        public string Content { get; set; }
        public byte[] RawBytes { get; set; }
        public int Length { get; set; }
    }
}
