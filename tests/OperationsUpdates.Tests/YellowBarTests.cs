/*
 * Exercises the yellow notice bar that the updates module raises in the shell: licence nags,
 * freeware, blacklisted keys, proxy errors, failed scheduled updates, new builds, new patches,
 * antivirus advice and debug logging. Start writes the Debug registry value and resets the static
 * YellowBar fields that would otherwise carry over from earlier tests. It then sends
 * ShowUpdatesBar and answers the licence query with 0. Tick repeats the later cycle:
 * YellowBar.Update, then the licence reply that drives the remaining checks. Tests change
 * settings, registry or history between ticks, then read note text, type and visibility from the
 * shell, or the requests and tool starts a click causes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using BestPractices;
using CRMIMODULELib;
using GfiAppFramework;
using LsapiDotnet;
using Microsoft.Win32;
using Xunit;
using YellowBarUtils;
using Resources = OperationsUpdates.Properties.Resources;

namespace OperationsUpdates.Tests
{
    public class YellowBarTests
    {
        /// <summary>Settings with no notice due: each test turns on its own.</summary>
        static string Settings(string connectionErrors = "0", string antivirus = "0", string keyAction = "S00A", string more = "")
        {
            // Placeholders 0 to 2 fill the General attributes, 3 appends extra elements after
            // General, and 4 points KeyUri at the tool path; the new-build check at startup is
            // always switched on.
            return string.Format("<Updates CheckForNewBuildsAtStartup=\"1\" /><General ConnectionErrors=\"{0}\" ShowAntivirusWarningAtStartup=\"{1}\" KeyAction=\"{2}\" KeyUri=\"{4}\" />{3}", connectionErrors, antivirus, keyAction, more, Tool);
        }
        /// <summary>
        /// Start writes Debug here before each shell, so the value one test leaves never reaches
        /// the next.
        /// </summary>
        const string DebugKey = @"SOFTWARE\NetworkScanner\Agent\Config";
        // Links that the clicks open point at the proxy tool stand-in, which records that it was started.
        static readonly string Tool = Path.GetFullPath("proxychecks.exe");
        /// <summary>
        /// Three copies of this failure today reach the count at which CheckForUpdatesErros turns
        /// true.
        /// </summary>
        static readonly string Failed = TestShell.Session("1", "4", TestShell.Today + " 00:30:00");
        /// <summary>
        /// Loaded once; they feed the expected text of the blacklisting, freeware and antivirus
        /// notes.
        /// </summary>
        static readonly string Product = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME);
        static readonly string NameShort = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT);

        /// <summary>The shell sends the page "ShowUpdatesBar", as after start, and the licence module answers with no nag;
        /// the build check is done already.</summary>
        static TestShell Start(string settings, string sessions = "", int debug = 0)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(DebugKey))
                key.SetValue("Debug", debug);
            TestShell shell = new TestShell(sessions, settings);
            // Each shell starts with freeware unchecked, no licence request outstanding, and new
            // builds already checked with none found.
            YellowBar.freewareState = YellowBar.FreewareNagState.NotChecked;
            YellowBar.licenseRequestPending = false;
            YellowBar.newBuildCheckState = YellowBar.CheckForNewBuildsState.NoNewerBuilds;
            shell.Request("ShowUpdatesBar");
            Licence(shell, 0);
            return shell;
        }

        /// <summary>The licence module's answer, as the shell delivers it.</summary>
        static void Licence(TestShell shell, int code)
        {
            // The code travels as the only param of an UpdateYellowBar call, in the module XML the
            // shell forwards from the framework.
            shell.Request("from framework", "<module><call method=\"UpdateYellowBar\"><params><param value=\"" + code + "\"/></params></call></module>");
        }

        /// <summary>A ringer tick: the bar asks the licence module, whose answer runs the other checks.</summary>
        static void Tick(TestShell shell, int code = 0)
        {
            YellowBar.Update();
            Licence(shell, code);
        }

        static void Click(TestShell shell)
        {
            shell.NoteClick(null, EventArgs.Empty);
        }

        [Fact]
        public void EachLicenceCodeShowsItsNag()
        {
            using (TestShell shell = Start(Settings()))
            {
                // Start must already have asked LNSSLicense for GetData, with run_in_background
                // off.
                Assert.Contains(shell.Requests, r => r.StartsWith("LNSSLicense NOT_USED <module name=\"idOperationsUpdates\" ID=\"1\"><call caller=\"idOperationsUpdates\" module=\"LNSSLicense\" run_in_background=\"0\" method=\"GetData\""));
                // Codes 1001 and 1003 to 1005 give plain notes. 21002 to 21107 give a licence-days
                // warning of code minus 21002 (21107 gives 105), and 11000 to 11005 an SMA-days
                // warning of code minus 11000 (11005 gives 5).
                var expected = new[]
                {
                    Tuple.Create(1003, Resources.IDS_Bar_Nag_ExpiredLic, BottomNoteType.btnNote),
                    Tuple.Create(1004, Resources.IDS_Bar_Nag_InvalidLic, BottomNoteType.btnNote),
                    Tuple.Create(1005, Resources.IDS_Bar_Nag_NoLic, BottomNoteType.btnNote),
                    Tuple.Create(1001, Resources.IDS_Bar_Nag_ExpiredSMA, BottomNoteType.btnNote),
                    Tuple.Create(21002, string.Format(Resources.IDS_Bar_Nag_DaysLic, 0), BottomNoteType.btnWarning),
                    Tuple.Create(21107, string.Format(Resources.IDS_Bar_Nag_DaysLic, 105), BottomNoteType.btnWarning),
                    Tuple.Create(11000, string.Format(Resources.IDS_Bar_Nag_DaysSMA, 0), BottomNoteType.btnWarning),
                    Tuple.Create(11005, string.Format(Resources.IDS_Bar_Nag_DaysSMA, 5), BottomNoteType.btnWarning),
                };
                foreach (var nag in expected)
                {
                    Licence(shell, nag.Item1);
                    Assert.Equal(nag.Item2, shell.NoteText);
                    Assert.Equal(nag.Item3, shell.NoteType);
                }

                // The click closes the bar and sends LNSSLicense a request without XML.
                Click(shell);
                Assert.False(shell.NoteShown);
                Assert.Equal("LNSSLicense NOT_USED", shell.Requests.Last());
            }
        }

        [Fact]
        public void CodesOutsideTheRangesHideOnlyNagsFromEvalDaysUp()
        {
            using (TestShell shell = Start(Settings()))
            {
                // Each code lies one step outside a range, and each round first raises the
                // invalid-licence nag so there is something to hide.
                foreach (int code in new[] { 21001, 21108, 10999, 11006 })
                {
                    Licence(shell, 1004);
                    Licence(shell, code);
                    Assert.False(shell.NoteShown);
                }
                // 11003 shows three SMA days, and a following 0 leaves that nag up.
                Licence(shell, 11003);
                Licence(shell, 0);
                Assert.True(shell.NoteShown);
                Assert.Equal(string.Format(Resources.IDS_Bar_Nag_DaysSMA, 3), shell.NoteText);
            }
        }

        [Fact]
        public void TheSameNagReturnsOnlyAfterADayOrWithOtherText()
        {
            using (TestShell shell = Start(Settings()))
            {
                // 21032 gives 30 licence days; once dismissed, the same text is held back.
                Licence(shell, 21032);
                Click(shell);
                Licence(shell, 21032);
                Assert.False(shell.NoteShown);
                // One day less changes the text to 29, which shows at once.
                Licence(shell, 21031);
                Assert.Equal(string.Format(Resources.IDS_Bar_Nag_DaysLic, 29), shell.NoteText);

                Click(shell);
                // Moving the eval-days bar's stored time back a day lifts the hold on the same
                // text.
                YellowBar.lastBarTimes[(int)BarIndices.NagEvalDays] = DateTime.Now.AddDays(-1);
                Licence(shell, 21031);
                Assert.True(shell.NoteShown);
            }
        }

        [Fact]
        public void FreewareIsShownOnceASessionAndOpensItsLink()
        {
            using (TestShell shell = Start(Settings(more: "<Internal FreewareKBLink=\"" + Tool + "\" />")))
            {
                // Code 300 gives the freeware info note; its click starts FreewareKBLink, here the
                // tool path, with no arguments.
                Tick(shell, 300);
                Assert.Equal(string.Format(Resources.IDS_Bar_Nag_Freeware, NameShort), shell.NoteText);
                Assert.Equal(BottomNoteType.btnInfo, shell.NoteType);
                Assert.Equal("proxychecks started with:", TestShell.ProxyToolLog(() => Click(shell)));
                Assert.False(shell.NoteShown);

                Tick(shell, 300);
                Assert.False(shell.NoteShown);
            }
        }

        [Fact]
        public void EachBlacklistedKeyActionIsShownOnceAndOpensTheKeyUri()
        {
            // Action codes 01 and 05 expect a note, 02 to 04 a warning.
            var actions = new[] { Tuple.Create("01", BottomNoteType.btnNote), Tuple.Create("02", BottomNoteType.btnWarning), Tuple.Create("03", BottomNoteType.btnWarning), Tuple.Create("04", BottomNoteType.btnWarning), Tuple.Create("05", BottomNoteType.btnNote) };
            foreach (var action in actions)
            {
                using (TestShell shell = Start(Settings(keyAction: "S" + action.Item1 + "A")))
                {
                    Assert.Equal(string.Format(Resources.IDS_Bar_Nag_BlackListed, Product), shell.NoteText);
                    Assert.Equal(action.Item2, shell.NoteType);
                    // Showing the note rewrites the stored action's leading S to D, keeping the
                    // code.
                    Assert.Equal("D" + action.Item1 + "A", new GeneralConfig().KeyAction);
                }
            }

            // Code 06 gives no note.
            using (TestShell shell = Start(Settings(keyAction: "S06A")))
                Assert.False(shell.NoteShown);

            using (TestShell shell = Start(Settings(keyAction: "S01A")))
            {
                // The click opens KeyUri, which Settings points at the tool.
                Assert.Equal("proxychecks started with:", TestShell.ProxyToolLog(() => Click(shell)));
                // Within 30 minutes a new blacklisting waits.
                new GeneralConfig().KeyAction = "S05A";
                Tick(shell);
                Assert.False(shell.NoteShown);
                // The stored action stays S05A, not turned to D while it waits.
                Assert.Equal("S05A", new GeneralConfig().KeyAction);
            }
        }

        [Fact]
        public void AttendantCredentialsAreCheckedBeforeTheDialogCloses()
        {
            // accounts.txt holds the one domain, user and password that the dialog accepts.
            File.WriteAllText("accounts.txt", "WORKGROUP\\admin secret\n");
            using (RegisterServiceDlg dlg = new RegisterServiceDlg())
            {
                dlg.Show();
                Func<string, TextBox> box = name => TestShell.Field<TextBox>(dlg, name);
                Button ok = TestShell.Field<Button>(dlg, "buttonOK");
                Label message = TestShell.Field<Label>(dlg, "labelMessage");

                // With all boxes empty, OK reports the missing user.
                ok.PerformClick();
                Assert.Equal(Resources.IDS_RegisterService_EmptyUser, message.Text);
                box("textDomain").Text = "WORKGROUP";
                box("textUser").Text = "admin";
                box("textPassword").Text = "wrong";
                ok.PerformClick();
                Assert.Equal(Resources.IDS_RegisterService_Refused, message.Text);
                // A refusal leaves DialogResult at None, so the dialog stays open.
                Assert.Equal(DialogResult.None, dlg.DialogResult);

                box("textPassword").Text = "secret";
                ok.PerformClick();
                // Accepted credentials close with OK and expose user and domain through the
                // dialog's fields.
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
                Assert.Equal("admin", dlg.user);
                Assert.Equal("WORKGROUP", dlg.domain);
            }
        }

        [Fact]
        public void AProxyErrorIsShownOnceAndItsClickStartsTheProxyTool()
        {
            using (TestShell shell = Start(Settings(connectionErrors: "2")))
            {
                Assert.Equal(Resources.IDS_Bar_Proxy, shell.NoteText);
                Assert.Equal(BottomNoteType.btnWarning, shell.NoteType);
                // Showing the warning resets ConnectionErrors to "0".
                Assert.Equal("0", new GeneralConfig().ConnectionErrors);

                // The click passes 10 to the proxy tool, like EditProxySettings on the history
                // page.
                Assert.Equal("proxychecks started with: 10", TestShell.ProxyToolLog(() => Click(shell)));

                // With the error reset the shown warning withdraws itself.
                shell.ShowBottomNoteBar(Resources.IDS_Bar_Proxy, BottomNoteType.btnWarning, null);
                // The tick finds no error and hides the warning put up by hand.
                Tick(shell);
                Assert.False(shell.NoteShown);
            }
        }

        [Fact]
        public void FailedScheduledUpdatesAreShownStampedAndOpenThePage()
        {
            using (TestShell shell = Start(Settings(), Failed + Failed + Failed))
            {
                Assert.Equal(Resources.IDS_Bar_SchedUpdates, shell.NoteText);
                // Showing the notice stamps the history at once, so the check is already false
                // before any click.
                Assert.Contains("idOperationsUpdates UpdateCheckForUpdatesErros", shell.Requests);
                Assert.Equal(false, shell.Request("CheckForUpdatesErros"));
                Click(shell);
                Assert.False(shell.NoteShown);
                // The click hides the note and sends idOperationsUpdates a request without XML.
                Assert.Equal("idOperationsUpdates NOT_USED", shell.Requests.Last());
            }
        }

        [Fact]
        public void ANewerPublishedBuildIsShownAndOpensTheKit()
        {
            // builds.txt reports installed build 10 against published 11, so a newer build exists.
            File.WriteAllText("builds.txt", "installed 10 published 11");
            string kit = "<Internal AutocheckUrl=\"" + Path.GetDirectoryName(Tool) + "\" KitName=\"proxychecks.exe\" />";
            using (TestShell shell = Start(Settings(more: kit)))
            {
                // Back at NotChecked, the next tick starts the check.
                YellowBar.newBuildCheckState = YellowBar.CheckForNewBuildsState.NotChecked;
                Tick(shell);
                // The check runs outside the tick; the loop waits at most 5 seconds (50 × 100 ms)
                // for it to leave Checking.
                for (int i = 0; i < 50 && YellowBar.newBuildCheckState == YellowBar.CheckForNewBuildsState.Checking; i++)
                    Thread.Sleep(100);
                Tick(shell);
                Assert.Equal(Resources.IDS_Bar_NewBuild, shell.NoteText);
                Assert.Equal(YellowBar.CheckForNewBuildsState.ShownInBar, YellowBar.newBuildCheckState);
                // A lower notice waits while it is up, and shows once it is gone.
                TestShell.WriteSettings(Settings(antivirus: "1", more: kit));
                // Antivirus advice now applies too but ranks lower, so the new-build note stays.
                Tick(shell);
                Assert.Equal(Resources.IDS_Bar_NewBuild, shell.NoteText);
                // The click starts KitName under AutocheckUrl, here the tool again.
                Assert.Equal("proxychecks started with:", TestShell.ProxyToolLog(() => Click(shell)));
                Assert.False(shell.NoteShown);
                // With the bar free, the waiting antivirus note appears.
                Tick(shell);
                Assert.Equal(string.Format(Resources.IDS_Bar_Antivirus, NameShort), shell.NoteText);
            }

            // Switched off, the check never starts.
            using (TestShell shell = new TestShell(""))
            {
                YellowBar.newBuildCheckState = YellowBar.CheckForNewBuildsState.NotChecked;
                // With this shell's settings Initialize sets ShownInBar at once.
                YellowBar.Initialize(shell.Page, shell);
                Assert.Equal(YellowBar.CheckForNewBuildsState.ShownInBar, YellowBar.newBuildCheckState);
            }
        }

        [Fact]
        public void NewPatchesNeedAnAutoDeployingScanAndNotEverythingAutoApproved()
        {
            string sessions = TestShell.Session("1", "0", "01/12/2026 10:00:00", TestShell.Update(Resources.IDS_MsPatches, "0", "01/12/2026 10:01:00"));
            // Scan a deploys nothing automatically; scan b deploys service packs.
            string scans = "<ScheduleScan><Scan name=\"a\" id=\"1\" autodeploy_patches=\"0\" autodeploy_SP=\"0\" /><Scan name=\"b\" id=\"2\" autodeploy_patches=\"0\" autodeploy_SP=\"1\" /></ScheduleScan>";
            // Patches and service packs both auto-approved: no note even with scan b deploying.
            using (TestShell shell = Start(Settings(more: "<Autoremediation AutoApprovePatches=\"1\" AutoApproveServicePacks=\"1\" />" + scans), sessions))
                Assert.False(shell.NoteShown);
            using (TestShell shell = Start(Settings(more: "<ScheduleScan><Scan name=\"a\" id=\"1\" autodeploy_patches=\"0\" autodeploy_SP=\"0\" /></ScheduleScan>"), sessions))
                Assert.False(shell.NoteShown);

            // Service packs not auto-approved while scan b deploys them: the info note appears.
            using (TestShell shell = Start(Settings(more: "<Autoremediation AutoApprovePatches=\"1\" AutoApproveServicePacks=\"0\" />" + scans), sessions))
            {
                Assert.Equal(Resources.IDS_Bar_NewPatches, shell.NoteText);
                Assert.Equal(BottomNoteType.btnInfo, shell.NoteType);
                Click(shell);
                // The click stamps the patch check first, then asks idRemediationDeployment.
                Assert.Equal(new[] { "idOperationsUpdates UpdateCheckForNewPatchesTimestamp", "idRemediationDeployment NOT_USED" }, shell.Requests.Skip(shell.Requests.Count - 2));
                Assert.Equal(false, shell.Request("CheckForNewPatches"));

                // Once stamped, a shown notice withdraws itself.
                shell.ShowBottomNoteBar(Resources.IDS_Bar_NewPatches, BottomNoteType.btnInfo, null);
                // After the stamp the tick finds nothing new and hides the note put up by hand.
                Tick(shell);
                Assert.False(shell.NoteShown);
            }
        }

        [Fact]
        public void AntivirusAdviceIsShownOnceIn360DaysAndOpensTheBestPractices()
        {
            using (TestShell shell = Start(Settings(antivirus: "1")))
            {
                Assert.Equal(string.Format(Resources.IDS_Bar_Antivirus, NameShort), shell.NoteText);

                Form seen = null;
                // The click does not return while BestPracticesDlg is open, so a UI timer polls
                // every 100 ms, records the dialog and closes it.
                using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer())
                {
                    closer.Interval = 100;
                    closer.Tick += (s, e) => { seen = Application.OpenForms.OfType<BestPracticesDlg>().FirstOrDefault(); if (seen != null) seen.Close(); };
                    closer.Start();
                    Click(shell);
                }
                Assert.NotNull(seen);
                Assert.False(shell.NoteShown);

                // The advice returns after 360 days: 359 days since the last showing keeps it
                // hidden, 360 shows it.
                YellowBar.lastBarTimes[(int)BarIndices.Antivirus] = DateTime.Now.AddDays(-359);
                Tick(shell);
                Assert.False(shell.NoteShown);
                YellowBar.lastBarTimes[(int)BarIndices.Antivirus] = DateTime.Now.AddDays(-360);
                Tick(shell);
                Assert.True(shell.NoteShown);

                // With ShowAntivirusWarningAtStartup back at 0 the shown advice is withdrawn.
                TestShell.WriteSettings(Settings());
                Tick(shell);
                Assert.False(shell.NoteShown);
            }
        }

        [Fact]
        public void DebugLoggingIsShownAndItsClickTurnsItOff()
        {
            // Debug set to 1 in the key raises the debug-logging note.
            using (TestShell shell = Start(Settings(), debug: 1))
            {
                Assert.Equal(Resources.IDS_Bar_Debug, shell.NoteText);
                // The click writes Debug 0 back into the same key.
                Click(shell);
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(DebugKey))
                    Assert.Equal(0, key.GetValue("Debug"));

                shell.ShowBottomNoteBar(Resources.IDS_Bar_Debug, BottomNoteType.btnInfo, null);
                // With Debug at 0, the tick hides the note shown by hand.
                Tick(shell);
                Assert.False(shell.NoteShown);
            }
        }

        [Fact]
        public void ANoticeReplacesTheShownOneOnlyWhenItRanksHigher()
        {
            using (TestShell shell = Start(Settings(antivirus: "1")))
            {
                // The proxy warning outranks the antivirus advice and replaces it.
                new GeneralConfig().ConnectionErrors = "1";
                Tick(shell);
                Assert.Equal(Resources.IDS_Bar_Proxy, shell.NoteText);

                // The no-licence nag outranks the proxy warning and replaces it.
                Licence(shell, 1005);
                // Raised again, the proxy error is not consumed because its warning never shows,
                // so ConnectionErrors stays "1".
                new GeneralConfig().ConnectionErrors = "1";
                Tick(shell, 1005);
                Assert.Equal(Resources.IDS_Bar_Nag_NoLic, shell.NoteText);
                Assert.Equal("1", new GeneralConfig().ConnectionErrors);
            }
        }
    }
}
