using System.IO;
using System.Xml.Serialization;

namespace OperationsUpdates
{
    /// <summary>
    /// The update history file (Data\Update\updatehistory.xml): sessions, each with its updates. Status and type
    /// hold the integers of RemediationDeployment.Status and SessionType as text; dates are dd/MM/yyyy HH:mm:ss.
    /// </summary>
    [XmlRoot("UpdatesHistoryLog")]
    public class UpdatesHistoryLog
    {
        [XmlAttribute]
        public string last_checked;

        [XmlElement("Session")]
        public UpdatesHistoryLogSession[] Session;

        /// <summary>
        /// Reads the file; a missing file gives an empty log (Session is null).
        /// </summary>
        public static UpdatesHistoryLog Load(string path)
        {
            if (!File.Exists(path))
                return new UpdatesHistoryLog();

            using (FileStream stream = File.OpenRead(path))
            {
                return (UpdatesHistoryLog)new XmlSerializer(typeof(UpdatesHistoryLog)).Deserialize(stream);
            }
        }

        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
            {
                new XmlSerializer(typeof(UpdatesHistoryLog)).Serialize(stream, this);
            }
        }
    }

    public class UpdatesHistoryLogSession
    {
        [XmlAttribute]
        public string type;

        [XmlAttribute]
        public string status;

        [XmlAttribute]
        public string performed;

        public string StatusDetails;

        [XmlElement("Update")]
        public UpdatesHistoryLogSessionUpdate[] Update;
    }

    public class UpdatesHistoryLogSessionUpdate
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string status;

        public string StatusDetails;
        public string UpdateFileName;
        public string UpdateVersion;
        public string UpdateDate;
        public string UpdateDescription;
    }
}
