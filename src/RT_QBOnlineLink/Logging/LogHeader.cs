/*
 * Gives XmlSerializer a root log element whose repeated entry children fill the array.
 */
using System.Xml.Serialization;

namespace RT_QBOnlineLink.Logging
{
    [XmlRoot("log")]
    public class LogHeader
    {
        [XmlElement("entry")]
        public LogEntry[] entry { get; set; }
    }
}
