/*
 * Defines one log record for XML serialization: an "entry" element whose properties become
 * attributes and whose message becomes the element's text content.
 */
using System;
using System.Xml.Serialization;

namespace RT_QBOnlineLink.Logging
{
    [XmlRoot("entry")]
    public class LogEntry
    {
        public LogEntry()
        {
            // Stamps local time to milliseconds at creation; deserialization replaces it when the
            // stored entry has a timestamp attribute.
            this.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
        [XmlAttribute("id")]
        public long id { get; set; }

        [XmlAttribute("level")]
        public string level { get; set; }

        [XmlAttribute("timestamp")]
        public string timestamp { get; set; }

        [XmlAttribute("username")]
        public string username { get; set; }

        [XmlAttribute("method")]
        public string method { get; set; }

        [XmlAttribute("file")]
        public string file { get; set; }

        [XmlText()]
        public string message { get; set; }
    }

}
