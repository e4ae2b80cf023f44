/*
 * Drives the notification bar in the host framework from a timer that calls Update every 30
 * seconds and runs a chain of checks: licence state, key action, attendant process, connection
 * errors, scheduled update errors, new builds, new patches, antivirus advice, agent debug logging
 * and a freeware notice. All checks share static state. lastBarTimes holds per-message timestamps
 * that space messages out, and GetCurrentBarPriority recovers which message is showing by matching
 * the bar text. A check shows its message only when the current message has a lower BarPriorities
 * value. The licence check is asynchronous: its answer arrives through InterpretNagWareResponse,
 * and the new-build check runs on a BackgroundWorker. Initialize must run before anything else,
 * since it creates the timestamps, stores the framework and starts the timer.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;

using Microsoft.Win32;
using GFILoggingUtils;
using LsapiDotnet;
using GfiAppFramework;
using CRMIMODULELib;

namespace YellowBarUtils
{
    /// <summary>
    /// Access co the Shell Yellow Bar. The Yellow Bar is a component of the Shell that sits at the bottom left and shows
    /// control information and notifications to the user.
    /// Usage:
    ///     Initialize
    ///     Set only HIGH priority values, like license expirations and the like.
    ///     ClearBar
    /// </summary>
    public static class YellowBar
    {
        // Ringer for the bar
        static System.Timers.Timer ringer;

        // Framework. To be used by this class only. Use functions below.
        static IFramework Framework;

        // Times when bars have been set. Will be used in order not to pop up messages more than once a day
        public static DateTime[] lastBarTimes; 
        /// <summary>
        /// Length of lastBarTimes; every BarIndices value cast to int and used as an index must be
        /// below this count.
        /// </summary>
        const int barsCount = 19;

        /// <summary>
        /// Text of the last licence message shown; InterpretNagWareResponse shows a licence message
        /// again before a day has passed only when the new text differs from this.
        /// </summary>
        static string lastBarNagText = "";
        /// <summary>
        /// Set from the key's address when the key action starts with S, and opened by
        /// BlackListeKey_Click; cleared when the action is Redirected.
        /// </summary>
        static string blackListedURL = "";
        /// <summary>
        /// True between sending the licence request in ShowNagwareInBar and handling its answer; it
        /// makes the next Update skip a new request so the other checks get a turn.
        /// </summary>
        public static bool licenseRequestPending = false;

        public enum FreewareNagState { NotChecked, ShowFreeware, Consumed, DontShow };
        /// <summary>
        /// Only ShowFreeware lets the freeware message appear, and Consumed is never overwritten by
        /// InterpretNagWareResponse, so the message appears at most once per process.
        /// </summary>
        public static FreewareNagState freewareState = FreewareNagState.NotChecked;

        public enum CheckForNewBuildsState {NotChecked, Checking, NewBuildAvailable, NewBuildShowInBar, ShownInBar, NoNewerBuilds, Error };
        /// <summary>
        /// Only NotChecked starts the background check; ShownInBar is never left in this class, so
        /// a build notice, or a disabled startup check, ends all further build checks for the
        /// process.
        /// </summary>
        public static CheckForNewBuildsState newBuildCheckState = CheckForNewBuildsState.NotChecked;

        /// <summary>
        /// Created anew for each build check; bw_DoWork and bw_RunWorkerCompleted are attached
        /// before it starts.
        /// </summary>
        static BackgroundWorker bwNewBuilds;

        // Indicates if a newer build is availablein the Internet

        [DllImport("lnssversion.dll", CharSet = CharSet.Unicode)]
        public static extern int IsLatestProductBuildInstalled();

        [DllImport("gfi_user_u.dll", CharSet = CharSet.Unicode)]
        public static extern bool SSPLogonUser(string domain, string user, string password);

        /// <summary>
        /// RegisterAttendant_Click treats a zero return as success and any other value as an error
        /// code to show the user.
        /// </summary>
        [DllImport("ntrights.dll", CharSet = CharSet.Unicode)]
        public static extern int EnableUserRight(string user, string domain, string computer, string right, bool enable);

        /// <summary>
        /// Initializes the bar
        /// </summary>
        public static void Initialize(ISynchronizeInvoke winFormsComponent, IFramework gfiFramework)
        {
            // Initialize must run before the timer or any other member is used, because Framework
            // and lastBarTimes are null until it sets them.
            try
            {
                GFILog.LogInfo("Initializing yellow bar...");
                // Every slot starts at a fixed time long past, so the first 30-minute, one-day and
                // 360-day gates pass on the first eligible tick after start-up.
                lastBarTimes = new DateTime[barsCount];
                for (int i = 0; i < barsCount; i++)
                    lastBarTimes[i] = new DateTime(2007, 1, 1);

                Framework = gfiFramework;

                UpdatesConfig conf = new UpdatesConfig();
                // Setting the state to ShownInBar here means ShowNewBuildsInfoInBar never starts
                // the background build check for this process.
                if (conf.CheckForNewBuildsAtStartup == 0)
                {
                    newBuildCheckState = CheckForNewBuildsState.ShownInBar;
                }

                ringer = new System.Timers.Timer();
                ringer.AutoReset = true;
                // Interval in milliseconds: Update runs every 30 seconds, so the 30-minute gates
                // allow a message at most once in about 60 ticks.
                ringer.Interval = 30000;
                ringer.Elapsed += new System.Timers.ElapsedEventHandler(OnRinger);
                if (winFormsComponent != null)
                {
                    // With a synchronizing object the Elapsed handler is marshalled onto that
                    // component's thread, so framework and dialog calls run there; without one the
                    // handler runs on a thread pool thread.
                    ringer.SynchronizingObject = winFormsComponent;
                }
                // Enabling the timer is the last step so OnRinger cannot fire before the framework
                // and timestamps are set.
                ringer.Enabled = true;

                GFILog.LogInfo("Yellow bar initialized");

            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Updates the yellow bar
        /// </summary>
        public static void Update()
        {
            try
            {
                // The checks run in this order and stop at the first one that returns true, so
                // earlier ones take precedence. ShowNagwareInBar returns true when it sends the
                // licence request, so the rest wait for the answer, which runs them. The freeware
                // nag is tried only when nothing else claimed the tick.
                if (!(ShowNagwareInBar() || ShowUpdateKeyWarningsInBar() || ShowAttendantWarningsInBar() || ShowProxyWarningsInBar() || ShowScheduledUpdatesWarningsInBar() || ShowNewBuildsInfoInBar() || ShowNewPatchesInfoInBar() || ShowAntivirusInfoInBar() || ShowDebugEnabledInfoInBar()))
                {
                    // The freeware message has no time gate; it depends only on freewareState,
                    // which the licence answer sets.
                    ShowFreewareNagInfoInBar();
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Maps the text currently in the bar back to a BarPriorities value by comparing it with
        /// the same resource strings the checks show. Exact matches are needed except for the two
        /// day-count licence messages, which are matched by prefix because their text contains a
        /// number. Returns None when nothing is shown, when the text matches no known message, or
        /// when the framework call throws. Any change to a message's text or format arguments must
        /// be made in the same way here, or that message will read as None and be overwritten by
        /// lower-priority checks.
        /// </summary>
        public static BarPriorities GetCurrentBarPriority()
        {
            BarPriorities  result = BarPriorities.None;
            try
            {
                string currBarContents;
                BottomNoteType currBarType;
                bool isSomethingCurrentlyBeingShown;

                // Reads whether the bar is showing, its text and its type in one call; only the
                // flag and the text are used.
                Framework.GetBottomNoteBarInfo(out isSomethingCurrentlyBeingShown, out currBarContents, out currBarType);

                if (!isSomethingCurrentlyBeingShown)
                    return BarPriorities.None;

                if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Nag_InvalidLic)
                {
                    return BarPriorities.NagInvalid;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Nag_NoLic)
                {
                    return BarPriorities.NagNoKey;
                }
                else if (currBarContents == string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_Freeware, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT)))
                {
                    return BarPriorities.NagFreeware;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Nag_ExpiredLic)
                {
                    return BarPriorities.NagEvalExpired;
                }
                else if (currBarContents.StartsWith(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_PartDaysLic))
                {
                    return BarPriorities.NagEvalDays;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Nag_ExpiredSMA)
                {
                    return BarPriorities.NagSmaExpired;
                }
                else if (currBarContents.StartsWith(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_PartDaysSMA))
                {
                    return BarPriorities.NagSmaDays;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Attendant || currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_AttendantNotRegistered)
                {
                    return BarPriorities.Attendant;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Proxy)
                {
                    return BarPriorities.Proxy;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_SchedUpdates)
                {
                    return BarPriorities.Updates;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_NewBuild)
                {
                    return BarPriorities.NewBuild;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_NewPatches)
                {
                    return BarPriorities.NewPatches;
                }
                else if (currBarContents == string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Antivirus, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT)))
                {
                    return BarPriorities.Antivirus;
                }
                else if (currBarContents == OperationsUpdates.Properties.Resources.IDS_Bar_Debug)
                {
                    return BarPriorities.Debug;
                }
            }
            catch (System.Exception e)
            {
                GFILog.LogError("Exception caught: {0}", e.Message);
            }
            // Reached only when the text matched nothing or an exception was logged; result is
            // still None at this point.
            return result;
        }

        /// <summary>
        /// Handles the answer to the licence request sent by ShowNagwareInBar. The code picks a
        /// message text, a lastBarTimes slot and a bar type, then shows the message if it is new or
        /// a day old. It updates freewareState and, when no licence message is shown, lets the rest
        /// of Update run. Codes with no matching case and outside the two day ranges leave the text
        /// empty, which counts as no licence message.
        /// </summary>
        public static void InterpretNagWareResponse(int value)
        {
            try
            {
                string sWareNagStr = "";
                BarIndices barIndex = BarIndices.NagEvalDays;
                BottomNoteType btnType = BottomNoteType.btnNote;

                // Any answer withdraws a freeware message that was pending and not yet shown; only
                // code 300 re-arms it below.
                if (freewareState != FreewareNagState.Consumed)
                {
                    freewareState = FreewareNagState.DontShow;
                }

                switch (value)
                {
                    case 300: // Freeware. This nag is not shown duting the same session it has been consumed
                        {
                            if (freewareState != FreewareNagState.Consumed)
                            {
                                freewareState = FreewareNagState.ShowFreeware;
                            }
                            break;
                        }

                    case 1003: // Expired license
                        sWareNagStr = OperationsUpdates.Properties.Resources.IDS_Bar_Nag_ExpiredLic;
                        barIndex = BarIndices.NagEvalExpired;
                        break;

                    case 1004: // Invalid license
                        sWareNagStr = OperationsUpdates.Properties.Resources.IDS_Bar_Nag_InvalidLic;
                        barIndex = BarIndices.NagInvalid;
                        break;

                    case 1005: // No license
                        sWareNagStr = OperationsUpdates.Properties.Resources.IDS_Bar_Nag_NoLic;
                        barIndex = BarIndices.NagNoKey;
                        break;

                    case 1001: // Expired SMA
                        sWareNagStr = OperationsUpdates.Properties.Resources.IDS_Bar_Nag_ExpiredSMA;
                        barIndex = BarIndices.NagSmaExpired;
                        break;
                    default:
                        {
                            // Come as a value above 21000. 20000 would be an expired license (we do not check for it btw).
                            // The number after is the days we have left
                            if (value >= 21002 && value <= 21107)
                            {
                                // The number of days left is the code minus 21002; for example
                                // 21010 gives 8 days, and 21002 gives 0.
                                sWareNagStr = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_DaysLic, value - 21002);
                                barIndex = BarIndices.NagEvalDays;
                                btnType = BottomNoteType.btnWarning;
                            }
                            // Come as a value above 11000. 10000 would be an expired license (we do not check for it btw).
                            // The number after is the days we have left
                            else if (value >= 11000 && value <= 11005)
                            {
                                // Days left for this range are the code minus 11000, so 11000 to
                                // 11005 give 0 to 5 days.
                                sWareNagStr = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_DaysSMA, value - 11000);
                                barIndex = BarIndices.NagSmaDays;
                                btnType = BottomNoteType.btnWarning;
                            }
                            break;
                        }
                }
                GFILog.LogInfo("INWR - TX: '{0}', Dif: {1}, I: {2}, LNg: '{3}'", sWareNagStr, (DateTime.Now - lastBarTimes[(int)barIndex]).Days, (int)barIndex, lastBarNagText);
                // A message shows when a day has passed since its slot was last used, or when its
                // text differs from the last licence text. Example: 21010 then 21009 on the next
                // answer gives 8 then 7 days, so the second shows at once; the same code again
                // within a day does not.
                if (sWareNagStr != "" && ((DateTime.Now - lastBarTimes[(int)barIndex]).Days >= 1 || sWareNagStr != lastBarNagText))
                {
                    lastBarNagText = sWareNagStr;
                    lastBarTimes[(int)barIndex] = DateTime.Now;

                    EventHandler del = new EventHandler(Nag_Click);
                    // The current message is hidden first so the licence message replaces whatever
                    // was shown, whatever its priority.
                    Framework.HideBottomNoteBar();
                    Framework.ShowBottomNoteBar(sWareNagStr, btnType, del);
                }
                else
                {
                    GFILog.LogInfo("INWR - else");
                    // With no licence message to show, a licence message still on the bar is taken
                    // down; this relies on the licence values following NagEvalDays in
                    // BarPriorities.
                    if (sWareNagStr == "")
                    {
                        BarPriorities currBarPrio = GetCurrentBarPriority();
                        GFILog.LogInfo("INWR - CurrBar {0}", (int)currBarPrio);
                        if (currBarPrio >= BarPriorities.NagEvalDays)
                        {
                            Framework.HideBottomNoteBar();
                        }
                    }
                    // The flag is still set, so the nested Update's ShowNagwareInBar clears it and
                    // returns false, and the other checks run now rather than on the next tick.
                    if (licenseRequestPending == true)
                    {
                        Update();
                    }
                }
                // Cleared in both branches so the next timer tick sends a fresh licence request.
                licenseRequestPending = false;
            }
            catch (System.Exception e)
            {
                GFILog.LogError("Exception caught: {0}", e.Message);
            }
        }

        /// <summary>
        /// Shows the new-build notice once the background check has found a newer build and the bar
        /// holds nothing of equal or higher priority. If a higher message is showing, the state
        /// stays NewBuildAvailable and ShowNewBuildsInfoInBar retries on each later tick.
        /// </summary>
        static void InterpretCheckForNewBuildsResponse()
        {
            try
            {
                GFILog.LogInfo("ICFNBR - 1");
                if (newBuildCheckState != CheckForNewBuildsState.NewBuildAvailable)
                    return;

                GFILog.LogInfo("ICFNBR - Curr Priority: {0}. NewBuild Priority: {1}", GetCurrentBarPriority(), BarPriorities.NewBuild);
                if (GetCurrentBarPriority() < BarPriorities.NewBuild)
                {
                    GFILog.LogInfo("ICFNBR - Show new builds bar");
                    // Moving to ShownInBar before showing makes this the only notice for the
                    // process, because no shown code leaves that state.
                    newBuildCheckState = CheckForNewBuildsState.ShownInBar;
                    lastBarTimes[(int)BarIndices.NewBuild] = DateTime.Now;

                    EventHandler del = new EventHandler(NewBuild_Click);
                    Framework.ShowBottomNoteBar(OperationsUpdates.Properties.Resources.IDS_Bar_NewBuild, BottomNoteType.btnInfo, del);
                }                   
            }
            catch (System.Exception e)
            {
                GFILog.LogError("Exception caught: {0}", e.Message);
            }
        }

        /// <summary>
        /// Runs on each timer tick; exceptions are caught here too, so one failing tick does not
        /// stop the next.
        /// </summary>
        static void OnRinger(Object source, System.Timers.ElapsedEventArgs e)
        {   
            try
            {
                // Checks if something in the bar needs to be set (or cleared)
                Update();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        #region Bar Tasks

        /// <summary>
        /// Runs on a worker thread and writes newBuildCheckState directly. Exceptions are caught
        /// here, so if the native call throws, the state stays Checking and no new build check is
        /// started for the process.
        /// </summary>
        static void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                int isLatestBuildResult;
                isLatestBuildResult = IsLatestProductBuildInstalled();
                GFILog.LogInfo("Result from is latest build is: {0}", isLatestBuildResult);
                // Only a return of 3 marks a newer build; every other value, including errors, is
                // treated as no newer build.
                if (isLatestBuildResult == 3)
                {
                    newBuildCheckState = CheckForNewBuildsState.NewBuildAvailable;
                }
                else
                {
                    newBuildCheckState = CheckForNewBuildsState.NoNewerBuilds;
                }
                GFILog.LogInfo("Worker finished");
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context that was current when
        /// RunWorkerAsync was called; the bar is touched only when the work reported no error.
        /// </summary>
        static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            GFILog.LogInfo("RunWorker Completed");
            if (e.Error != null)
            {
                GFILog.LogError("BW Exception caught: {0}", e.Error.ToString());
            }
            else
            {
                InterpretCheckForNewBuildsResponse();
            }
        }

        /// <summary>
        /// Sends the licence request every other tick at most. When a request is still pending from
        /// the last tick, the flag is cleared and false is returned, so Update runs the other
        /// checks; otherwise the flag is set, the request is sent and true is returned, which stops
        /// the rest of Update until the answer arrives in InterpretNagWareResponse.
        /// </summary>
        static bool ShowNagwareInBar()
        {
            bool result = false;
            try
            {
                if (licenseRequestPending == true)
                {
                    licenseRequestPending = false;
                    return result;
                }
                // Set before sending so that an answer arriving during SendRequest already sees
                // the request as pending.
                licenseRequestPending = true;

                // Placeholder 0 fills both the module name and the caller attribute, 1 the target
                // module and 2 the method.
                string sParam = @"<module name=""{0}"" ID=""1""><call caller=""{0}"" module=""{1}"" run_in_background=""0"" method=""{2}"" broadcast=""0""></call></module>";
                sParam = string.Format(sParam, "idOperationsUpdates", "LNSSLicense", "GetData");
                Framework.SendRequest("idOperationsUpdates", "LNSSLicense", "NOT_USED", false, sParam);
                result = true;
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Warns when the attendant process is not running. After a 30-minute gate it looks up the
        /// attendant service by its branded name. If the service exists, the stopped-service
        /// message is shown and a click starts it. If it does not exist, the not-registered message
        /// is shown and a click opens the registration dialog. When the process runs again, its own
        /// message is taken down.
        /// </summary>
        static bool ShowAttendantWarningsInBar()
        {
            bool result = false;
            try
            {
                // Only the process name is checked; the service state is not looked at to decide
                // whether to warn.
                Process[] worker = Process.GetProcessesByName("lnssatt");
                if (worker.Length == 0)
                {
                    if (GetCurrentBarPriority() < BarPriorities.Attendant)
                    {
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.Attendant]).TotalMinutes >= 30)
                        {
                            // The timestamp is taken before the service search, so a failing
                            // search still waits 30 minutes before trying again.
                            lastBarTimes[(int)BarIndices.Attendant] = DateTime.Now;
                            GFILog.LogInfo("ShowAttendantWarningsInBar - Process not found. Search for service...");
                            ServiceController[] services = ServiceController.GetServices();
                            string sName = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME);
                            bool boolServiceFound = false;
                            for (int i = 0; i < services.Length; ++i)
                            {
                                if (services[i].ServiceName == sName)
                                {
                                    GFILog.LogInfo("Service found. Showing stopped services warning.");
                                    boolServiceFound = true;
                                }
                            }
                            string sText = OperationsUpdates.Properties.Resources.IDS_Bar_Attendant;
                            EventHandler del = new EventHandler(Attendant_Click);
                            if (boolServiceFound == false)
                            {
                                GFILog.LogInfo("Service not found. Showing Service not registered warning.");
                                sText = OperationsUpdates.Properties.Resources.IDS_Bar_AttendantNotRegistered;
                                del = new EventHandler(RegisterAttendant_Click);
                            }
                            Framework.ShowBottomNoteBar(sText, BottomNoteType.btnWarning, del);
                            result = true;
                        }
                    }
                }
                else if (GetCurrentBarPriority() == BarPriorities.Attendant)
                {
                    // Only this check's own message is hidden; a message from another check is
                    // left alone.
                    Framework.HideBottomNoteBar();
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Shows the connection warning when the stored connection error value is anything but the
        /// string "0", subject to priority and a 30-minute gate, and hides its own message
        /// otherwise.
        /// </summary>
        static bool ShowProxyWarningsInBar()
        {
            bool result = false;
            try
            {            
                GeneralConfig genConf = new GeneralConfigClass();
                if (genConf.ConnectionErrors != "0")
                {
                    if (GetCurrentBarPriority() < BarPriorities.Proxy)
                    {
                        // Example: a warning shown at 10:00 cannot show again before 10:30, even
                        // if new errors are recorded meanwhile.
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.Proxy]).TotalMinutes >= 30)
                        {

                            lastBarTimes[(int)BarIndices.Proxy] = DateTime.Now;
                            // Disable this notification until a new connection error occurs again
                            genConf.ConnectionErrors = "0";
                            EventHandler del = new EventHandler(Proxy_Click);
                            Framework.ShowBottomNoteBar(OperationsUpdates.Properties.Resources.IDS_Bar_Proxy, BottomNoteType.btnWarning, del);
                            // Returning true stops the rest of Update for this tick; when only the
                            // gate blocks the message, false lets the later checks run.
                            result = true;
                        }
                    }
                }
                else if (GetCurrentBarPriority() == BarPriorities.Proxy)
                {
                    Framework.HideBottomNoteBar();
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Asks the updates module whether scheduled updates reported errors and shows a warning if
        /// so. The answer is cast to bool, so a null or non-bool answer throws and ends in the
        /// catch with false. The method returns true whenever errors are reported, even when
        /// priority or the 30-minute gate keeps the bar unchanged, so later checks wait while
        /// errors persist. This check has no branch that hides its message.
        /// </summary>
        static bool ShowScheduledUpdatesWarningsInBar()
        {
            bool result = false;
            try
            {            
                result = (bool)Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "CheckForUpdatesErros", false, null);
                if (result == true)
                {
                    if (GetCurrentBarPriority() < BarPriorities.Updates)
                    {
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.SchedUpdates]).TotalMinutes >= 30)
                        {

                            lastBarTimes[(int)BarIndices.SchedUpdates] = DateTime.Now;
                            EventHandler del = new EventHandler(SchedUpdates_Click);
                            // The error acknowledgement is sent just before the warning is shown,
                            // and only when it is shown.
                            Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "UpdateCheckForUpdatesErros", false, null);
                            Framework.ShowBottomNoteBar(OperationsUpdates.Properties.Resources.IDS_Bar_SchedUpdates, BottomNoteType.btnWarning, del);
                            result = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        static bool ShowNewBuildsInfoInBar()
        {
            bool result = false;
            try
            {            
                // The first eligible tick starts the check in the background and returns false;
                // later ticks go to the else branch until the state settles.
                if (newBuildCheckState == CheckForNewBuildsState.NotChecked)
                {
                    GFILog.LogInfo("Checking for new builds");
                    // Checking keeps a second worker from starting while the first runs, and
                    // Interpret does nothing in this state.
                    newBuildCheckState = CheckForNewBuildsState.Checking;
                    bwNewBuilds = new BackgroundWorker();
                    bwNewBuilds.DoWork += new DoWorkEventHandler(bw_DoWork);
                    bwNewBuilds.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                    bwNewBuilds.RunWorkerAsync();
                }
                else
                {
                    CheckForNewBuildsState previousState = newBuildCheckState;
                    InterpretCheckForNewBuildsResponse();
                    // Returns true only on the tick that shows the build notice, so the later
                    // checks in Update run again on the next ticks.
                    result = (previousState != CheckForNewBuildsState.ShownInBar && newBuildCheckState == CheckForNewBuildsState.ShownInBar);
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Combines three conditions: the updates module reports new patches, at least one of
        /// automatic patch and service pack approval is off, and some scheduled scan entry has
        /// automatic patch or service pack deployment on. The method returns that combined value,
        /// not whether the bar changed, so while it holds the antivirus and debug checks after it
        /// in Update are skipped. The notice is shown after the priority check and the 30-minute
        /// gate; when the condition is false, its own notice is hidden.
        /// </summary>
        static bool ShowNewPatchesInfoInBar()
        {
            bool result = false;
            try
            {
                // The request is sent twice, once to test the answer's type and once to read it;
                // any non-bool answer counts as no new patches.
                result = (Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "CheckForNewPatches", false, null) is bool) ? (bool) Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "CheckForNewPatches", false, null) : false;
                AutoremediationConfig autoCfg = new AutoremediationConfigClass();
                string pzValue;
                autoCfg.GetProperty("AutoApprovePatches", out pzValue);
                bool autoApprovePatches = ((pzValue == "1") ? true : false);
                autoCfg.GetProperty("AutoApproveServicePacks", out pzValue);
                bool autoApproveServicePacks = ((pzValue == "1") ? true : false);
                // Only the string "1" counts as approval on; any other value, including null,
                // counts as off. Example: patches "1" and service packs "0" keeps result as it
                // was.
                result = result && ((autoApprovePatches == false) || (autoApproveServicePacks == false));

                ScheduleScanConfig schedScanConf = new ScheduleScanConfigClass();
                string pzName;
                uint lpId;
                // Starts the walk over the scheduled scan entries; the loop ends when the returned
                // name is null or empty.
                schedScanConf.GetFirst(out pzName, out lpId);

                bool autoApproveOrDeployIsSet = false;
                while (!string.IsNullOrEmpty(pzName))
                {
                    string autoDeployPatches;
                    schedScanConf.GetComputerValue(lpId, "autodeploy_patches", out autoDeployPatches);
                    // Any value other than "0", including null, counts as deployment on, and the
                    // first such entry ends the walk.
                    if (autoDeployPatches != "0")
                    {
                        autoApproveOrDeployIsSet = true;
                        break;
                    }

                    string autoDeployServicePacks;
                    schedScanConf.GetComputerValue(lpId, "autodeploy_SP", out autoDeployServicePacks);
                    if (autoDeployServicePacks != "0")
                    {
                        autoApproveOrDeployIsSet = true;
                        break;
                    }

                    schedScanConf.GetNext(out pzName, out lpId);
                }

                result = result && autoApproveOrDeployIsSet;

                // Result is true whether or not the notice appears this tick.
                if (result == true)
                {
                    if (GetCurrentBarPriority() < BarPriorities.NewPatches)
                    {
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.NewPatches]).TotalMinutes >= 30)
                        {
                            lastBarTimes[(int)BarIndices.NewPatches] = DateTime.Now;
                            EventHandler del = new EventHandler(NewPatches_Click);
                            Framework.ShowBottomNoteBar(OperationsUpdates.Properties.Resources.IDS_Bar_NewPatches, BottomNoteType.btnInfo, del);
                        }
                    }
                }
                else if (GetCurrentBarPriority() == BarPriorities.NewPatches)
                {
                    Framework.HideBottomNoteBar();
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Shows the antivirus advice when its startup setting is anything but "0", with a 360-day
        /// gate. The timestamps live only in memory and start long past, so after each Initialize
        /// the first tick that passes the priority check shows it.
        /// </summary>
        static bool ShowAntivirusInfoInBar()
        {
            bool result = false;
            try
            {
                GeneralConfig genConf = new GeneralConfigClass();
                if (genConf.ShowAntivirusWarningAtStartup != "0")
                {
                    if (GetCurrentBarPriority() < BarPriorities.Antivirus)
                    {
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.Antivirus]).TotalDays >= 360)// Should be shown once a year. Otherwise wouldn't look smart
                        {
                            lastBarTimes[(int)BarIndices.Antivirus] = DateTime.Now;
                            EventHandler del = new EventHandler(Antivirus_Click);
                            Framework.ShowBottomNoteBar(string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Antivirus, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT)), BottomNoteType.btnInfo, del);
                            result = true;
                        }
                    }
                }
                else if (GetCurrentBarPriority() == BarPriorities.Antivirus)
                {
                    Framework.HideBottomNoteBar();
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Warns while the agent's Debug registry value under HKEY_LOCAL_MACHINE is non-zero. If
        /// the key or the value is missing, the null reference ends in the catch and false is
        /// returned, leaving the bar as it was.
        /// </summary>
        static bool ShowDebugEnabledInfoInBar()
        {
            bool result = false;
            try
            {
                string sAgentDebugKey = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.REGISTRY_PATH_AGENT);
                // The branded registry path is joined with no separator, so it must end in a
                // backslash for the key to resolve.
                sAgentDebugKey += @"Config\";
                RegistryKey key = Registry.LocalMachine;
                RegistryKey regkey = key.OpenSubKey(sAgentDebugKey);
                long lDebugLogFile = -1;                            
                object oValue = regkey.GetValue("Debug");
                key.Close();
                regkey.Close();
                string sValue = oValue.ToString();
                // TryParse sets the output to 0 when parsing fails, replacing the -1 above, so a
                // non-numeric value reads as debug off. Example: "1" gives 1 and shows the
                // warning; "x" gives 0.
                long.TryParse(sValue, out lDebugLogFile);
                if (lDebugLogFile != 0)
                {
                    if (GetCurrentBarPriority() < BarPriorities.Debug)
                    {
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.Debug]).TotalMinutes >= 30)
                        {
                            lastBarTimes[(int)BarIndices.Debug] = DateTime.Now;
                            EventHandler del = new EventHandler(DisableDebug_Click);
                            Framework.ShowBottomNoteBar(OperationsUpdates.Properties.Resources.IDS_Bar_Debug, BottomNoteType.btnInfo, del);
                            result = true;
                        }
                    }
                }
                else if (GetCurrentBarPriority() == BarPriorities.Debug)
                {
                    Framework.HideBottomNoteBar();
                }                
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        static bool ShowFreewareNagInfoInBar()
        {
            bool result = false;
            try
            {
                // The state only becomes ShowFreeware through a licence answer of 300, and only
                // while the message has not been shown this session.
                if (freewareState == FreewareNagState.ShowFreeware)
                {
                    if (GetCurrentBarPriority() < BarPriorities.NagFreeware)
                    {
                        // Marking it Consumed before showing means even a failed show is not
                        // retried.
                        freewareState = FreewareNagState.Consumed;
                        EventHandler del = new EventHandler(Freeware_Click);
                        Framework.ShowBottomNoteBar(string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_Freeware, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT)), BottomNoteType.btnInfo, del);
                        result = true;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Reads the stored key action. When it starts with S, the middle part is taken as a
        /// GFIkeyAction code that chooses a message, priority and bar type. After a 30-minute gate
        /// the message is shown once, and the action's first letter is then rewritten to D so later
        /// ticks take the else branch. Any other first letter, or the Redirected action, hides a
        /// blacklist message that is still showing. An empty or non-numeric action throws and ends
        /// in the catch with false.
        /// </summary>
        static bool ShowUpdateKeyWarningsInBar()
        {
            bool result = false;
            try
            {
                BarPriorities currentPriority = BarPriorities.None, barPriority = BarPriorities.None;
                BottomNoteType btnType = BottomNoteType.btnInfo;
                string sBtnMessage = "";
                GeneralConfig gc = new GeneralConfigClass(); 
                // We are looking at a URL value, the value is language dependent
                // Then the connection action can be any year, since the first letter of the connection action identifies the type of URL
                // i.e. SXX, where S is for a valid license and XX any redirection action, and D is for a decrypted URL and can be any 
                // value but 00, and XX the connection action

		        // Careful with this line. The PE checks for the connection action value
                string baseString = gc.KeyAction.Substring(0, 1);
                // Redirected is the default so that a non-S action reaches the hiding branch
                // below.
                GFIkeyAction connectionAction = GFIkeyAction.Redirected;
                if (baseString=="S")
                {
                    // valid license 
                    string strActionCode = gc.KeyAction.Remove(gc.KeyAction.Length - 1);
                    // The first and last characters are dropped: for an action of S12X, Remove
                    // gives S12 and Substring gives 12, which is cast to GFIkeyAction.
                    connectionAction = (GFIkeyAction)System.Convert.ToInt32(strActionCode.Substring(1));
                    // Stored for BlackListeKey_Click; the Redirected case clears it again.
                    blackListedURL = gc.KeyUri;

                    switch (connectionAction)
                    {
                        case GFIkeyAction.Invalid:
                            barPriority = BarPriorities.BlackListedInvalid;
                            sBtnMessage = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_BlackListed, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME), BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.FILTERING_CONFIG_TITLE_NO_KEY));
                            btnType = BottomNoteType.btnNote;
                            break;

                        case GFIkeyAction.Grace2Freeware:
                            barPriority = BarPriorities.BlackListedGrace2Freeware;
                            sBtnMessage = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_BlackListed, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME));
                            btnType = BottomNoteType.btnWarning;
                            break;

                        case GFIkeyAction.Freeware:
                            barPriority = BarPriorities.BlackListedFreeware;
                            sBtnMessage = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_BlackListed, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME));
                            btnType = BottomNoteType.btnWarning;
                            break;

                        case GFIkeyAction.Grace2Block:
                            barPriority = BarPriorities.BlackListedGrace2Block;
                            sBtnMessage = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_BlackListed, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME));
                            btnType = BottomNoteType.btnWarning;
                            break;

                        case GFIkeyAction.Block:
                            barPriority = BarPriorities.BlackListedBlock;
                            sBtnMessage = string.Format(OperationsUpdates.Properties.Resources.IDS_Bar_Nag_BlackListed, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME));
                            btnType = BottomNoteType.btnNote;
                            break;

                        // No message and no address: Redirected leads to the hiding branch.
                        case GFIkeyAction.Redirected:
                            sBtnMessage = "";
                            blackListedURL = "";
                            break;

                        default:
                            break;
                    }
                }

                // Only an S action other than Redirected can show a message here; action values
                // matching no case keep an empty message and a None priority.
                if ((baseString=="S") && (connectionAction != GFIkeyAction.Redirected))
                {
                    // The user has a valid URL that needs to be informed about. Let's check if we can show it
                    // The balloon is showing any other priority event then the one we want to display, bad news, don't shown the message
                    if (GetCurrentBarPriority() < barPriority)
                    {
                        // This uses the same Debug slot of lastBarTimes as
                        // ShowDebugEnabledInfoInBar, so showing either message delays the other by
                        // 30 minutes.
                        if ((DateTime.Now - lastBarTimes[(int)BarIndices.Debug]).TotalMinutes >= 30)
                        {
                            lastBarTimes[(int)BarIndices.Debug] = DateTime.Now;

                            // modify the connection action (we are using the bar as a nag per session kind of tool, so we change the connection action to deny so that we show it only once)
                            string strActionCode = "D" + gc.KeyAction.Substring(1);
                            // Rewriting the first letter to D keeps the rest of the action and
                            // stops this message from showing again.
                            gc.KeyAction = strActionCode;

                            EventHandler del = new EventHandler(BlackListeKey_Click);
                            Framework.ShowBottomNoteBar(sBtnMessage, btnType, del);
                            result = true;
                        }
                    }
                }
                else
                {
                    currentPriority = GetCurrentBarPriority();
                    // we are speaking about a blacklisted message, so we should hide the bar if someone tried to take over it and our messagege is still on
                    if (currentPriority >= BarPriorities.BlackListedInvalid && currentPriority <= BarPriorities.BlackListedBlock)
                    {
                        // Relies on the blacklist values lying between BlackListedInvalid and
                        // BlackListedBlock in BarPriorities.
                        Framework.HideBottomNoteBar();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Hides the bar and tries to start every service whose name equals the branded attendant
        /// name. Starting a service that is already running or cannot start throws, and that
        /// exception is caught and logged.
        /// </summary>
        static void Attendant_Click(object sender, System.EventArgs e)
        {
            try
            {
                GFILog.LogInfo("Bar clicked...");
                Framework.HideBottomNoteBar();
                // Resetting the timestamp to the far past lets the warning return on the next tick
                // if the process is still missing.
                lastBarTimes[(int)BarIndices.Attendant] = new DateTime(2007, 1, 1);
                GFILog.LogInfo("Looking for attendant service...");
                ServiceController[] services = ServiceController.GetServices();
                string sName = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME);
                for (int i = 0; i < services.Length; ++i)
                {
                    if (services[i].ServiceName == sName)
                    {
                        GFILog.LogInfo("Service found. start it.");
                        services[i].Start();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Asks for an account in a dialog, grants it the right to log on as a service on the local
        /// computer, then starts the attendant service and reports the outcome. A failed grant
        /// shows its error code and stops before any start attempt. Cancelling the dialog only logs
        /// a warning.
        /// </summary>
        static void RegisterAttendant_Click(object sender, System.EventArgs e)
        {
            try
            {
                GFILog.LogInfo("Bar clicked...");
                Framework.HideBottomNoteBar();
                
                GFILog.LogInfo("Show credentials dialog");
                RegisterServiceDlg dlg = new RegisterServiceDlg();
                if (dlg.ShowDialog()==DialogResult.OK)
                {
                    GFILog.LogInfo("Trying to grant user '{0}', 'Log On As Service' right.", dlg.user);
                    // The dot names the local computer.
                    int result = EnableUserRight(dlg.user, dlg.domain, ".", "SeServiceLogonRight", true);
                    if (result != 0)
                    {
                        GFILog.LogError("Unable to grant to the '{0}' user the '{1}' right!. Result: {2}", dlg.user, "SeServiceLogonRight", result);
                        MessageBox.Show(string.Format(OperationsUpdates.Properties.Resources.IDS_ErrorUnknownError, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME_FULL), BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.FILTERING_CONFIG_TITLE_NO_KEY), result),
                                                        BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME), 
                                                        MessageBoxButtons.OK, 
                                                        MessageBoxIcon.Error);
                        return;
                    }
                    else
                    {
                        GFILog.LogInfo("{1} right granted to '{0}'!", dlg.user, "SeServiceLogonRight");
                    }
                    GFILog.LogInfo("Starting service. Looking for attendant service...");
                    ServiceController[] services = ServiceController.GetServices();
                    string sName = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME);
                    bool bService = false;
                    for (int i = 0; i < services.Length; ++i)
                    {
                        if (services[i].ServiceName == sName)
                        {
                            GFILog.LogInfo("Service found. Starting it...");
                            // Each start has its own try so a failure is logged and leaves
                            // bService false, which selects the error message below.
                            try
                            {
                                services[i].Start();
                                bService = true;
                            }
                            catch (System.Exception ex)
                            {
                                GFILog.LogError("Exception caught while starting service: {0}", ex.Message);
                            }
                        }
                    }
                    if (bService == false)
                    {
                        // -1 fills the error code slot because no native code exists for a missing
                        // or failed service.
                        MessageBox.Show(string.Format(OperationsUpdates.Properties.Resources.IDS_ErrorUnknownError, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME_FULL), BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.FILTERING_CONFIG_TITLE_NO_KEY), -1),
                                        BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                        GFILog.LogError("Unable to locate service {0}. Probable cause: Installation failed.", sName);
                    }
                    else
                    {
                        GFILog.LogInfo("Service registered, user LogOnAsService right granted and service started successfully!");
                        MessageBox.Show(string.Format(OperationsUpdates.Properties.Resources.IDS_ServiceInstalledSuccessfully, BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.ATTENDANT_SERVICE_NAME_FULL)),
                                        BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.PRODUCT_NAME),
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Information);
                    }
                }
                else
                {
                    GFILog.LogWarning("User failed to provide valid credentials!");
                }
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Hides the licence message and sends a request to the licence module with the two extra
        /// flags set, using the overload with six arguments.
        /// </summary>
        static void Nag_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();
                Framework.SendRequest("idOperationsUpdates", "LNSSLicense", "NOT_USED", true, true, null);
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Hides the bar and opens the freeware link read from the update options; with
        /// UseShellExecute the shell picks the program that handles that link. An empty link makes
        /// Process.Start throw, which is logged.
        /// </summary>
        static void Freeware_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();                

                InternalConfig intConf = new InternalConfigClass();
                string urlValue;
                intConf.GetUpdateOption("FreewareKBLink", out urlValue);

                Process myProcess = new Process();
                myProcess.StartInfo.FileName = urlValue;
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.Start();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Opens the address saved by ShowUpdateKeyWarningsInBar through the shell; it is empty if
        /// the action was Redirected or no S action was read this session.
        /// </summary>
        static void BlackListeKey_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();        

                Process myProcess = new Process();
                myProcess.StartInfo.FileName = blackListedURL;
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.Start();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Launches the proxy check tool with the argument 10; the file name has no path, so the
        /// usual process search rules find it.
        /// </summary>
        static void Proxy_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();        
                ProcessStartInfo procInfo = new ProcessStartInfo("proxychecks.exe", "10");
                Process.Start(procInfo);
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Hides the warning and sends a request to the updates module with the fourth argument
        /// true; no error state is cleared here, since ShowScheduledUpdatesWarningsInBar already
        /// sent that acknowledgement when it showed the warning.
        /// </summary>
        static void SchedUpdates_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();
                Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "NOT_USED", true, null);
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// The timestamp request goes first, then the request to the deployment module, so the
        /// check time is recorded before that module is opened.
        /// </summary>
        static void NewPatches_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();
                Framework.SendRequest("idOperationsUpdates", Module.idOperationsUpdates.ToString(), "UpdateCheckForNewPatchesTimestamp", false, null);
                Framework.SendRequest("idOperationsUpdates", Module.idRemediationDeployment.ToString(), "NOT_USED", true, null);
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Builds the download address from two update options joined by a double slash, for
        /// example a and b give a//b, and opens it through the shell.
        /// </summary>
        static void NewBuild_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();

                Process myProcess = new Process();
                InternalConfig intConf = new InternalConfigClass();
                string urlValue, baseUrl;
                intConf.GetUpdateOption("AutocheckUrl", out urlValue);
                baseUrl = urlValue + "//";
                intConf.GetUpdateOption("KitName", out urlValue);
                baseUrl += urlValue;

                myProcess.StartInfo.FileName = baseUrl;
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.Start();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Shows the best practices dialog modally, so this handler returns only when the dialog
        /// closes.
        /// </summary>
        static void Antivirus_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();
                BestPractices.BestPracticesDlg dlg = new BestPractices.BestPracticesDlg();
                dlg.ShowDialog();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Turns agent debug logging off by writing 0 to the same registry value that
        /// ShowDebugEnabledInfoInBar reads; the key is opened writable, so missing rights or a
        /// missing key end in the catch.
        /// </summary>
        static void DisableDebug_Click(object sender, System.EventArgs e)
        {
            try
            {
                Framework.HideBottomNoteBar();
                // Resetting the timestamp lets the warning show again on the next tick if the
                // value is still non-zero after the write.
                lastBarTimes[(int)BarIndices.Debug] = new DateTime(2007, 1, 1);
                string sAgentDebugKey = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.REGISTRY_PATH_AGENT);
                sAgentDebugKey += @"Config\";
                RegistryKey key = Registry.LocalMachine;
                RegistryKey regkey = key.OpenSubKey(sAgentDebugKey, true);
                // An int is stored as a DWORD 0, which the check reads as debug off.
                regkey.SetValue("Debug", 0);
                key.Close();
                regkey.Close();
            }
            catch (System.Exception ex)
            {
                GFILog.LogError("Exception caught: {0}", ex.Message);
            }
        }
        #endregion
    }
}
