/*
 * Gives tests a shell double and helpers to set up files and drive the page. Each TestShell writes
 * the update history file and the settings file, then makes an UpdatesHistory page and joins it,
 * and records the note bar, status line and requests the page sends. Helpers read the module log
 * and the proxy tool's log, read private fields and click links by reflection. Dispose stops
 * YellowBar's static ringer timer, frees the page and deletes the Data folder. Test
 * parallelization is off because all tests share these files and that static timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using GfiAppFramework;
using OperationsUpdates;
using Xunit;
using YellowBarUtils;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OperationsUpdates.Tests
{
    /// <summary>
    /// The shell's side of IFramework, as a test double: it records the bottom note bar, the status line and the
    /// requests, and routes "idOperationsUpdates" to the page as the shell does.
    /// </summary>
    public class TestShell : IFramework, IDisposable
    {
        public static readonly string HistoryFolder = Path.Combine(Application.StartupPath, "Data", "Update");
        public static readonly string HistoryPath = Path.Combine(HistoryFolder, "updatehistory.xml");
        /// <summary>
        /// In dd/MM/yyyy, the date format of the history file, so tests can date entries today.
        /// </summary>
        public static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");

        public readonly UpdatesHistory Page;
        public bool NoteShown;
        public string NoteText = "";
        public BottomNoteType NoteType;
        public EventHandler NoteClick;
        /// <summary>
        /// Starts as "relic" so a test can tell whether the page ever set the status line.
        /// </summary>
        public string Status = "relic";
        public readonly List<string> Requests = new List<string>();

        /// <summary>Writes the history file and the settings, then makes and joins the page as the shell does.</summary>
        public TestShell(string sessions, string settings = "")
        {
            // The folder must exist before WriteAllText, which makes no folders. Both files are
            // written before the page is made, so they are there for anything it reads.
            Directory.CreateDirectory(HistoryFolder);
            WriteHistory(sessions);
            WriteSettings(settings);
            Page = new UpdatesHistory();
            Page.Framework = this;
        }

        public static void WriteHistory(string sessions)
        {
            // The sessions fragment is wrapped in the root element; an empty string gives a log
            // with no sessions.
            File.WriteAllText(HistoryPath, "<UpdatesHistoryLog>" + sessions + "</UpdatesHistoryLog>");
        }

        public static void WriteSettings(string settings)
        {
            // Written to the file the CRMIMODULELib config objects load when they are made. For
            // example, <Updates CheckForNewBuildsAtStartup="1"/> makes
            // UpdatesConfig.CheckForNewBuildsAtStartup read 1.
            File.WriteAllText(CRMIMODULELib.ConfigSection.SettingsPath, "<settings>" + settings + "</settings>");
        }

        /// <summary>
        /// Type and status are the enum integers as text: Session("0", "1", Today) is a manual
        /// session that ended DoneWithErrors today.
        /// </summary>
        public static string Session(string type, string status, string performed, string updates = "")
        {
            return string.Format("<Session type=\"{0}\" status=\"{1}\" performed=\"{2}\">{3}</Session>", type, status, performed, updates);
        }

        public static string Update(string name, string status, string date)
        {
            return string.Format("<Update name=\"{0}\" status=\"{1}\"><UpdateDate>{2}</UpdateDate></Update>", name, status, date);
        }

        /// <summary>
        /// Calls the page directly as "test", not through SendRequest, so the call is not put in
        /// Requests.
        /// </summary>
        public object Request(string method, params object[] list)
        {
            return Page.OnRequest("test", method, list);
        }

        /// <summary>The lines the module logged while the action ran.</summary>
        public static string LogOf(Action action)
        {
            // The log the logging library writes once initialized with the module name:
            // OperationsUpdates.log in the base folder.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Utils.MODULE_NAME + ".log");
            // Reading starts at the old length, so only lines added by the action come back; a
            // missing file counts from 0.
            long start = File.Exists(log) ? new FileInfo(log).Length : 0;
            action();
            using (FileStream stream = File.OpenRead(log))
            {
                stream.Position = start;
                return new StreamReader(stream).ReadToEnd();
            }
        }

        /// <summary>What the proxy tool stand-in recorded of its start by the action: it also serves as a link target.</summary>
        public static string ProxyToolLog(Action action)
        {
            // The old log is deleted first, so the wait below sees only a file written after this
            // action.
            File.Delete("proxychecks.log");
            action();
            // Waits at most 50 × 100 ms, five seconds, for the tool to write its file.
            for (int i = 0; i < 50 && !File.Exists("proxychecks.log"); i++)
                System.Threading.Thread.Sleep(100);
            return File.ReadAllText("proxychecks.log").Trim();
        }

        public static T Field<T>(object owner, string name)
        {
            // GetField with NonPublic and Instance finds only fields declared on the owner's own
            // runtime type, not the private fields of its base classes.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>Clicks a link of the page as a user would.</summary>
        public void ClickLink(string name)
        {
            LinkLabel link = Field<LinkLabel>(Page, name);
            // Calls the protected OnLinkClicked with the first link, which raises LinkClicked as a
            // real click does, with no window shown.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler click)
        {
            NoteShown = true;
            NoteText = text;
            NoteType = type;
            NoteClick = click;
        }

        public void HideBottomNoteBar()
        {
            // Clears the text but keeps NoteType and NoteClick.
            NoteShown = false;
            NoteText = "";
        }

        public void GetBottomNoteBarInfo(out bool shown, out string text, out BottomNoteType type)
        {
            shown = NoteShown;
            text = NoteText;
            type = NoteType;
        }

        public void SetStatusBar(string text, int imageIndex, bool showProgress)
        {
            Status = text;
        }

        public object SendRequest(string sender, string target, string method, bool select, params object[] list)
        {
            return SendRequest(sender, target, method, select, false, list);
        }

        public object SendRequest(string sender, string target, string method, bool select, bool option, params object[] list)
        {
            // A request is recorded as target, method and first argument, for example "LNSSLicense
            // GetData <module .../>". Unlike the console shell, only the page id is routed; every
            // other target gets null.
            Requests.Add(target + " " + method + (list != null && list.Length > 0 ? " " + list[0] : ""));
            return target == "idOperationsUpdates" ? Page.OnRequest(sender, method, list) : null;
        }

        /// <summary>
        /// The ringer timer is static, so it outlives the page and is stopped here; ?. skips it
        /// when it was never made.
        /// </summary>
        public void Dispose()
        {
            ((System.Timers.Timer)typeof(YellowBar).GetField("ringer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))?.Dispose();
            Page.Dispose();
            // Deletes the whole Data folder, history included, so the next test starts without old
            // files.
            Directory.Delete(Path.Combine(Application.StartupPath, "Data"), true);
        }
    }
}
