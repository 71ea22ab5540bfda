/*
 * Wraps a list of PublisherLog entries so XmlSerializer can read and write them as a
 * PublisherLogHelper root holding Logs/Log elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Zentato.Publisher.Model.Commom.Entities;

namespace Zentato.Publisher.Application.Helpers
{
    [XmlRoot("PublisherLogHelper")]
    public class PublisherLogHelper
    {
        [XmlArray("Logs")]
        [XmlArrayItem("Log")]
        public List<PublisherLog> Logs { get; set; }
    }
}
