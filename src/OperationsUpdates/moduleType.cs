/*
 * Turns a module message string into objects with XmlSerializer: moduleType holds the call,
 * callType its method attribute and the values under params, and paramType each value. Load throws
 * when the text is not a well-formed module element.
 */
using System.IO;
using System.Xml.Serialization;

namespace OperationsUpdates
{
    /// <summary>
    /// A module message: &lt;module&gt;&lt;call method=".."&gt;&lt;params&gt;&lt;param value=".."/&gt;&lt;/params&gt;&lt;/call&gt;&lt;/module&gt;
    /// </summary>
    [XmlRoot("module")]
    public class moduleType
    {
        public callType call;

        public static moduleType Load(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (moduleType)new XmlSerializer(typeof(moduleType)).Deserialize(reader);
            }
        }
    }

    public class callType
    {
        [XmlAttribute]
        public string method;

        [XmlArrayItem("param")]
        public paramType[] @params;
    }

    public class paramType
    {
        [XmlAttribute]
        public string value;
    }
}
