/*
 * Drives the updates history page through TestShell and checks what it builds from a history file
 * of Session and Update elements. Each test creates a shell over its own history text. It then
 * acts on the page with requests, link clicks or menu items, and reads back tree nodes, enabled
 * states, logged text or recorded requests. TestShell.WriteHistory and WriteSettings rewrite the
 * files mid-test: Refresh reloads the tree from disk, and each check request reads the files again
 * when it runs. The last two tests cover the error and patch checks, which compare the history
 * against a stored timestamp.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using CRMIMODULELib;
using Xunit;
using Resources = OperationsUpdates.Properties.Resources;

namespace OperationsUpdates.Tests
{
    public class UpdatesHistoryTests
    {
        /// <summary>
        /// Reads the page's private treeViewUpdates control by name, so renaming that field breaks
        /// every test here.
        /// </summary>
        static TreeView Tree(TestShell shell)
        {
            return TestShell.Field<TreeView>(shell.Page, "treeViewUpdates");
        }

        /// <summary>
        /// The six sessions pin the first Session argument to the type text (0 manual, 1 scheduled,
        /// 2 automatic, an unknown 7 gives an empty string). They pin the second argument to the
        /// status text (0 done, 1 done with errors, 2 cancelled, 3 postponed, 4 and an unknown 9
        /// failed).
        /// </summary>
        [Fact]
        public void ShowsEachSessionWithTheTextAndIconOfItsStatusAndType()
        {
            string sessions = TestShell.Session("0", "0", "01/12/2026 10:00:00") + TestShell.Session("1", "1", "02/12/2026 10:00:00")
                + TestShell.Session("2", "2", "03/12/2026 10:00:00") + TestShell.Session("1", "3", "04/12/2026 10:00:00")
                + TestShell.Session("2", "4", "05/12/2026 10:00:00") + TestShell.Session("7", "9", "06/12/2026 10:00:00");
            using (TestShell shell = new TestShell(sessions))
            {
                TreeNode[] nodes = Tree(shell).Nodes.Cast<TreeNode>().ToArray();
                Assert.Equal(new[]
                {
                    string.Format(Resources.IDS_SessionDone, Resources.IDS_SessionType_Manual, "01/12/2026 10:00:00"),
                    string.Format(Resources.IDS_SessionDoneErrors, Resources.IDS_SessionType_Scheduled, "02/12/2026 10:00:00"),
                    string.Format(Resources.IDS_SessionCancel, Resources.IDS_SessionType_Auto, "03/12/2026 10:00:00"),
                    string.Format(Resources.IDS_SessionPostponed, Resources.IDS_SessionType_Scheduled, "04/12/2026 10:00:00"),
                    string.Format(Resources.IDS_SessionFailed, Resources.IDS_SessionType_Auto, "05/12/2026 10:00:00"),
                    string.Format(Resources.IDS_SessionFailed, "", "06/12/2026 10:00:00"),
                }, nodes.Select(n => n.Text));
                // Image indexes follow the status rather than the type: statuses 1 and 3 share
                // index 1, and 4 and 9 share index 2.
                Assert.Equal(new[] { 0, 1, 10, 1, 2, 2 }, nodes.Select(n => n.ImageIndex));
                // Selecting a node must not change its icon.
                Assert.Equal(nodes.Select(n => n.ImageIndex), nodes.Select(n => n.SelectedImageIndex));
            }
        }

        [Fact]
        public void ShowsSessionDetailsAndEachUpdateWithItsDetails()
        {
            // The session's StatusDetails becomes its first child, ahead of one child per Update
            // in document order.
            string session = "<Session type=\"1\" status=\"0\" performed=\"01/12/2026 10:00:00\"><StatusDetails>all fine</StatusDetails>"
                + "<Update name=\"Definitions\" status=\"0\"><StatusDetails>verified</StatusDetails><UpdateFileName>defs.cab</UpdateFileName>"
                + "<UpdateVersion>1.2</UpdateVersion><UpdateDate>01/12/2026 10:01:00</UpdateDate><UpdateDescription>new checks</UpdateDescription></Update>"
                + "<Update name=\"Scripts\" status=\"2\"><UpdateVersion>0</UpdateVersion><UpdateDate></UpdateDate></Update>"
                + "<Update name=\"Patches\" status=\"3\"><UpdateDate></UpdateDate></Update>"
                + "<Update name=\"Tools\" status=\"4\"><UpdateDate></UpdateDate></Update></Session>";
            using (TestShell shell = new TestShell(session))
            {
                TreeNode[] children = Tree(shell).Nodes[0].Nodes.Cast<TreeNode>().ToArray();
                Assert.Equal(new[]
                {
                    string.Format(Resources.IDS_SessionDetails, "all fine"),
                    string.Format(Resources.IDS_UpdateSucceeded, "Definitions"),
                    string.Format(Resources.IDS_UpdateCanceled, "Scripts"),
                    string.Format(Resources.IDS_UpdatePostponed, "Patches"),
                    string.Format(Resources.IDS_UpdateFailed, "Tools"),
                }, children.Select(n => n.Text));
                // Postponed takes index 11 while canceled and failed both take 4; the session
                // details node takes 9.
                Assert.Equal(new[] { 9, 3, 4, 11, 4 }, children.Select(n => n.ImageIndex));
                Assert.Equal(new[]
                {
                    string.Format(Resources.IDS_StatusDetails, "verified"),
                    string.Format(Resources.IDS_Filename, "defs.cab"),
                    string.Format(Resources.IDS_Version, "1.2"),
                    string.Format(Resources.IDS_Timestamp, "01/12/2026 10:01:00"),
                    string.Format(Resources.IDS_Description, "new checks"),
                }, children[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // A complete update gets one detail line per field, in the fixed order details,
                // file name, version, timestamp, description, with icons 5 through 9.
                Assert.Equal(new[] { 5, 6, 7, 8, 9 }, children[1].Nodes.Cast<TreeNode>().Select(n => n.ImageIndex));
                // A version of "0" and empty values give no node.
                Assert.Single(children[2].Nodes);
            }
        }

        [Fact]
        public void AMissingFileGivesAnEmptyTreeAndRefreshReloadsTheFile()
        {
            using (TestShell shell = new TestShell(TestShell.Session("1", "0", "01/12/2026 10:00:00")))
            {
                // The file goes after the shell has loaded it, so it is the Refresh that meets the
                // missing file.
                File.Delete(TestShell.HistoryPath);
                // LogOf captures what the page logs during the action; the missing file is
                // reported there and the test goes on without an exception.
                string log = TestShell.LogOf(() => shell.Request("Refresh"));
                Assert.Empty(Tree(shell).Nodes);
                Assert.Contains("There is no update history to load", log);
                Assert.False(TestShell.Field<LinkLabel>(shell.Page, "actionExpandAll").Enabled);

                // The same shell picks up the rewritten file on the next Refresh.
                TestShell.WriteHistory(TestShell.Session("1", "4", "02/12/2026 10:00:00"));
                shell.Request("Refresh");
                Assert.Equal(string.Format(Resources.IDS_SessionFailed, Resources.IDS_SessionType_Scheduled, "02/12/2026 10:00:00"), Tree(shell).Nodes[0].Text);
            }
        }

        [Fact]
        public void ExpandAndCollapseFollowTheSelectionFromLinksAndTheContextMenu()
        {
            // One session with one update gives three levels: session, update and detail lines,
            // which the leaf case below relies on.
            using (TestShell shell = new TestShell(TestShell.Session("1", "0", "01/12/2026 10:00:00", TestShell.Update("Definitions", "0", "01/12/2026 10:01:00"))))
            {
                TreeView tree = Tree(shell);
                Func<string, bool> enabled = name => TestShell.Field<LinkLabel>(shell.Page, name).Enabled;
                ContextMenuStrip menu = TestShell.Field<ContextMenuStrip>(shell.Page, "contextMenuTvUpdates");
                TreeNode session = tree.Nodes[0];

                // A collapsed node with children enables Expand only.
                tree.SelectedNode = session;
                Assert.True(enabled("actionExpand"));
                Assert.False(enabled("actionCollapse"));
                // Expand also opens the descendants, since the child update is expanded
                // afterwards.
                shell.ClickLink("actionExpand");
                Assert.True(session.Nodes[0].IsExpanded);
                Assert.False(enabled("actionExpand"));
                Assert.True(enabled("actionCollapse"));

                // The menu items run the same actions as the links: Collapse closes the session,
                // Expand All reopens the update under it.
                TestShell.Field<ToolStripMenuItem>(shell.Page, "mniCollapse").PerformClick();
                Assert.False(session.IsExpanded);
                TestShell.Field<ToolStripMenuItem>(shell.Page, "mniExpandAll").PerformClick();
                Assert.True(session.Nodes[0].IsExpanded);
                shell.ClickLink("actionCollapseAll");
                Assert.False(session.IsExpanded);

                // A leaf: nothing to toggle; the context menu mirrors the links when it opens.
                tree.SelectedNode = session.Nodes[0].Nodes[0];
                Assert.False(enabled("actionExpand"));
                Assert.False(enabled("actionCollapse"));
                Assert.True(enabled("actionExpandAll"));
                // OnOpening is protected, so reflection raises it directly, running the page's
                // opening handler without showing the menu.
                typeof(ToolStripDropDown).GetMethod("OnOpening", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(menu, new object[] { new System.ComponentModel.CancelEventArgs() });
                Assert.Equal(new[] { false, false, true, true }, menu.Items.Cast<ToolStripItem>().Select(i => i.Enabled));
            }
        }

        [Fact]
        public void ScheduledUpdatesOptionsAndCheckForUpdatesAskTheProgramUpdatesModule()
        {
            using (TestShell shell = new TestShell(""))
            {
                shell.ClickLink("commonEditScheduledUpdates");
                TestShell.Field<ToolStripMenuItem>(shell.Page, "mniCheckForUpdates").PerformClick();
                // Each recorded entry is the target module, an empty second part, then the
                // Utils.MOD_COMM_XML text naming idOperationsDeploy, idProgramUpdates and the
                // method: ShowProgramUpdates for the link, CheckForUpdates for the menu item.
                Assert.Equal(new[]
                {
                    "idProgramUpdates  " + string.Format(Utils.MOD_COMM_XML, "idOperationsDeploy", "idProgramUpdates", "ShowProgramUpdates"),
                    "idProgramUpdates  " + string.Format(Utils.MOD_COMM_XML, "idOperationsDeploy", "idProgramUpdates", "CheckForUpdates"),
                }, shell.Requests);
            }
        }

        [Fact]
        public void EditProxySettingsStartsTheProxyToolWithTen()
        {
            using (TestShell shell = new TestShell(""))
            {
                // The "select" request with EditProxySettings launches the proxy tool with the
                // single argument 10, which the tool logs.
                Assert.Equal("proxychecks started with: 10", TestShell.ProxyToolLog(() => shell.Request("select", "EditProxySettings")));
            }
        }

        [Fact]
        public void HelpLinksShowTheirTopics()
        {
            using (TestShell shell = new TestShell(""))
            {
                // Each link opens its own form titled Help whose "topic" control shows the topic
                // id, in click order.
                shell.ClickLink("helpProgramUpdates");
                shell.ClickLink("helpMonitorScheduledOperations");
                Form[] help = Application.OpenForms.Cast<Form>().Where(f => f.Text == "Help").ToArray();
                Assert.Equal(new[] { "Help topic: " + Resources.IDS_HelpTopicID, "Help topic: " + Resources.IDS_HelpTopicID_0 }, help.Select(f => f.Controls["topic"].Text));
                // The help forms are closed so later tests that search Application.OpenForms do
                // not find them.
                foreach (Form form in help)
                    form.Close();
            }
        }

        [Fact]
        public void OnSelectClearsTheStatusLine()
        {
            using (TestShell shell = new TestShell(""))
            {
                shell.Page.OnSelect();
                Assert.Equal("", shell.Status);
            }
        }

        [Fact]
        public void ThreeUnseenFailedNonManualSessionsRaiseTheErrorsUntilStamped()
        {
            // Built from TestShell.Today, so these sessions fall on the current day whenever the
            // test runs.
            string today = TestShell.Today + " 00:30:00";
            string sessions = TestShell.Session("1", "4", today) + TestShell.Session("2", "4", today) + TestShell.Session("0", "4", today)
                + TestShell.Session("1", "0", today) + TestShell.Session("1", "4", DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy") + " 23:59:00");
            using (TestShell shell = new TestShell(sessions))
            {
                // Two scheduled or automatic failures today: the manual one and yesterday's do not count.
                Assert.Equal(false, shell.Request("CheckForUpdatesErros"));

                // The added session's date has an impossible day and month; it is logged by its
                // text and skipped, leaving the count at two.
                TestShell.WriteHistory(sessions + TestShell.Session("2", "4", "31/31/2026 10:00:00"));
                string log = TestShell.LogOf(() => Assert.Equal(false, shell.Request("CheckForUpdatesErros")));
                Assert.Contains("31/31/2026 10:00:00", log);

                TestShell.WriteHistory(sessions + TestShell.Session("2", "4", today));
                // A third scheduled or automatic failure today makes the check true.
                Assert.Equal(true, shell.Request("CheckForUpdatesErros"));
                // Stamping writes last_checked into the history file, after which the failures
                // already seen give false.
                shell.Request("UpdateCheckForUpdatesErros");
                Assert.NotEmpty(UpdatesHistoryLog.Load(TestShell.HistoryPath).last_checked);
                Assert.Equal(false, shell.Request("CheckForUpdatesErros"));
            }
        }

        [Fact]
        public void NewPatchesAreDoneMicrosoftPatchUpdatesNewerThanTheLastCheck()
        {
            // The name is the MsPatches resource plus a language suffix, so the name match is not
            // an exact comparison.
            string patch = Resources.IDS_MsPatches + " (English)";
            string sessions = TestShell.Session("1", "0", "01/12/2026 10:00:00", TestShell.Update(patch, "0", "01/12/2026 10:01:00")
                + TestShell.Update("Definitions", "0", "20/12/2026 10:01:00") + TestShell.Update(patch, "4", "21/12/2026 10:01:00")
                + TestShell.Update(patch, "0", "not a date"));
            // The second argument is the settings text; NewPatchesCheck holds the time of the last
            // check, here later than the done patch.
            using (TestShell shell = new TestShell(sessions, "<Updates NewPatchesCheck=\"05/12/2026 00:00:00\" />"))
            {
                // Only the done patch of 01/12 counts: other names, other statuses and a bad date do not.
                Assert.Equal(false, shell.Request("CheckForNewPatches"));

                // With the settings emptied no last check exists, so the done patch counts and the
                // result is true.
                TestShell.WriteSettings("");
                Assert.Equal(true, shell.Request("CheckForNewPatches"));
                // Stamping stores NewPatchesCheck in the settings, read back through
                // UpdatesConfig, after which the same history gives false.
                shell.Request("UpdateCheckForNewPatchesTimestamp");
                Assert.NotEmpty(new UpdatesConfig().GetProperty("NewPatchesCheck"));
                Assert.Equal(false, shell.Request("CheckForNewPatches"));
            }
        }
    }
}
