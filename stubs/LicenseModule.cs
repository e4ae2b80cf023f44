// Stand-in for the licence module "LNSSLicense" of the host program. It always refuses: to a GetData call it answers
// UpdateYellowBar with code 1005 (no licence). Other codes come only from a test's own message.
using System.Linq;
using System.Xml.Linq;

namespace LNSSLicense
{
    public static class LicenseModule
    {
        public const int NoLicense = 1005;

        /// <summary>The answer to a module message, or null when it is not a GetData call.</summary>
        public static string Answer(string request)
        {
            XElement call = XDocument.Parse(request).Descendants("call").FirstOrDefault();
            if (call == null || (string)call.Attribute("method") != "GetData")
                return null;
            return string.Format(@"<module name=""LNSSLicense"" ID=""1""><call caller=""LNSSLicense"" module=""{0}"" run_in_background=""0"" method=""UpdateYellowBar"" broadcast=""0""><params><param value=""{1}""/></params></call></module>",
                (string)call.Attribute("caller"), NoLicense);
        }
    }
}
