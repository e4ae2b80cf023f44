// Stand-in for CRMIMODULELib, the product's configuration component. Its values live in one XML file,
// crmimodule.xml in the program's folder: one element a section, one attribute a value, and the scheduled scans as
// <Scan name=".." id=".." .../> elements of <ScheduleScan>. A file is read when an object is made; a missing value
// reads as "".
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CRMIMODULELib
{
    public class ConfigSection
    {
        public static string SettingsPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "crmimodule.xml"); }
        }

        readonly XDocument document;
        readonly string sectionName;

        protected ConfigSection(string sectionName)
        {
            this.sectionName = sectionName;
            document = File.Exists(SettingsPath) ? XDocument.Load(SettingsPath) : new XDocument(new XElement("settings"));
        }

        protected XElement Section
        {
            get
            {
                XElement section = document.Root.Element(sectionName);
                if (section == null)
                    document.Root.Add(section = new XElement(sectionName));
                return section;
            }
        }

        protected string Get(string name)
        {
            return (string)Section.Attribute(name) ?? "";
        }

        protected void Set(string name, string value)
        {
            Section.SetAttributeValue(name, value);
        }

        protected void Save()
        {
            document.Save(SettingsPath);
        }
    }

    public class UpdatesConfig : ConfigSection
    {
        public UpdatesConfig() : base("Updates") { }

        public int CheckForNewBuildsAtStartup
        {
            get { int value; return int.TryParse(Get("CheckForNewBuildsAtStartup"), out value) ? value : 0; }
        }

        public string GetProperty(string name) { return Get(name); }
        public void SetProperty(string name, string value) { Set(name, value); }
        public void SaveUpdates() { Save(); }
    }

    public class UpdatesConfigClass : UpdatesConfig { }

    public class InternalConfig : ConfigSection
    {
        public InternalConfig() : base("Internal") { }

        public void GetUpdateOption(string name, out string value) { value = Get(name); }
    }

    public class InternalConfigClass : InternalConfig { }

    /// <summary>General settings; each setter writes the file at once.</summary>
    public class GeneralConfig : ConfigSection
    {
        public GeneralConfig() : base("General") { }

        public string ConnectionErrors { get { return Get("ConnectionErrors"); } set { Set("ConnectionErrors", value); Save(); } }
        public string ShowAntivirusWarningAtStartup { get { return Get("ShowAntivirusWarningAtStartup"); } }
        public string KeyAction { get { return Get("KeyAction"); } set { Set("KeyAction", value); Save(); } }
        public string KeyUri { get { return Get("KeyUri"); } }
    }

    public class GeneralConfigClass : GeneralConfig { }

    public class AutoremediationConfig : ConfigSection
    {
        public AutoremediationConfig() : base("Autoremediation") { }

        public void GetProperty(string name, out string value) { value = Get(name); }
    }

    public class AutoremediationConfigClass : AutoremediationConfig { }

    /// <summary>The scheduled scans, walked with GetFirst and GetNext; the name is "" past the last one.</summary>
    public class ScheduleScanConfig : ConfigSection
    {
        int position = -1;

        public ScheduleScanConfig() : base("ScheduleScan") { }

        public void GetFirst(out string name, out uint id)
        {
            position = -1;
            GetNext(out name, out id);
        }

        public void GetNext(out string name, out uint id)
        {
            XElement scan = Section.Elements("Scan").ElementAtOrDefault(++position);
            name = scan == null ? "" : (string)scan.Attribute("name") ?? "";
            id = scan == null ? 0 : (uint)scan.Attribute("id");
        }

        public void GetComputerValue(uint id, string name, out string value)
        {
            XElement scan = Section.Elements("Scan").FirstOrDefault(s => (uint)s.Attribute("id") == id);
            value = scan == null ? "" : (string)scan.Attribute(name) ?? "";
        }
    }

    public class ScheduleScanConfigClass : ScheduleScanConfig { }
}
