// The host's part, as the console shell does it: a window that hosts the update history page, owns the bottom note
// bar and the status line, and routes the page's requests. Other modules are not here: their requests are logged
// and shown in the status line, and the licence module is the stand-in in stubs/.
using System;
using System.Drawing;
using System.Windows.Forms;

using GfiAppFramework;
using GFILoggingUtils;
using LNSSLicense;
using OperationsUpdates;

namespace Shell
{
    /// <summary>
    /// Entry point: turns on visual styles and runs the shell window until it closes; Windows Forms
    /// needs the single-threaded apartment that STAThread sets.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ShellForm());
        }
    }

    /// <summary>
    /// Hands itself to the hosted page as its IFramework, so all of the page's calls to the note
    /// bar, the status line and other modules come back here. The note's type and click handler are
    /// kept in fields because the label has no place for them.
    /// </summary>
    public class ShellForm : Form, IFramework
    {
        // The id the shell routes to the hosted page.
        const string PageModuleId = "idOperationsUpdates";

        readonly UpdatesHistory page;
        readonly Label noteBar = new Label();
        readonly ToolStripStatusLabel statusLine = new ToolStripStatusLabel();
        /// <summary>
        /// Kept apart from noteBar.Visible, which reads false while the window is not shown, so
        /// GetBottomNoteBarInfo reports what the page asked for.
        /// </summary>
        bool noteShown;
        BottomNoteType noteType;
        EventHandler noteClick;

        public ShellForm()
        {
            Text = "Network scanner console";
            ClientSize = new Size(1000, 640);

            page = new UpdatesHistory();
            page.Dock = DockStyle.Fill;
            // Set before the page gets any OnSelect or OnRequest, so its calls back to the shell
            // have a target.
            page.Framework = this;

            noteBar.Dock = DockStyle.Bottom;
            noteBar.Height = 30;
            noteBar.Padding = new Padding(8, 0, 0, 0);
            noteBar.TextAlign = ContentAlignment.MiddleLeft;
            noteBar.Cursor = Cursors.Hand;
            noteBar.Visible = false;
            noteBar.Name = "noteBar";
            noteBar.Click += new EventHandler(noteBar_Click);

            StatusStrip status = new StatusStrip();
            status.Items.Add(statusLine);

            // The order matters: Windows Forms docks the last added control first, so the status
            // strip takes the bottom edge, the note bar sits just above it and the page fills what
            // is left.
            Controls.Add(page);
            Controls.Add(noteBar);
            Controls.Add(status);

            Shown += new EventHandler(ShellForm_Shown);
        }

        /// <summary>
        /// Runs once the window is on screen: the page is selected, then asked as "framework" to
        /// show its bar, so any note it raises appears in a visible window.
        /// </summary>
        void ShellForm_Shown(object sender, EventArgs e)
        {
            page.OnSelect();
            page.OnRequest("framework", "ShowUpdatesBar");
        }

        /// <summary>
        /// Forwards to the handler of the note shown last; after HideBottomNoteBar the handler is
        /// null and a click does nothing.
        /// </summary>
        void noteBar_Click(object sender, EventArgs e)
        {
            if (noteClick != null)
                noteClick(sender, e);
        }

        public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler click)
        {
            noteShown = true;
            noteType = type;
            noteClick = click;
            noteBar.Text = text;
            // btnWarning gives orange, btnInfo light blue, and any other type, btnNote included,
            // light yellow.
            noteBar.BackColor = type == BottomNoteType.btnWarning ? Color.Orange : type == BottomNoteType.btnInfo ? Color.LightSkyBlue : Color.LightYellow;
            noteBar.Visible = true;
        }

        public void HideBottomNoteBar()
        {
            noteShown = false;
            noteClick = null;
            noteBar.Visible = false;
        }

        /// <summary>
        /// The text comes from the label, so after a hide it is still the last note's text, while
        /// shown reads false.
        /// </summary>
        public void GetBottomNoteBarInfo(out bool shown, out string text, out BottomNoteType type)
        {
            shown = noteShown;
            text = noteBar.Text;
            type = noteType;
        }

        /// <summary>
        /// Only the text is shown; imageIndex and showProgress are ignored.
        /// </summary>
        public void SetStatusBar(string text, int imageIndex, bool showProgress)
        {
            statusLine.Text = text;
        }

        /// <summary>
        /// Same as the overload below, with option false.
        /// </summary>
        public object SendRequest(string sender, string target, string method, bool select, params object[] list)
        {
            return SendRequest(sender, target, method, select, false, list);
        }

        /// <summary>
        /// Requests to the page id go to the page, selected first when asked, and its result is
        /// returned. A string message to LNSSLicense may get an answer; anything else is logged and
        /// shown in the status line.
        /// </summary>
        public object SendRequest(string sender, string target, string method, bool select, bool option, params object[] list)
        {
            if (target == PageModuleId)
            {
                if (select)
                    page.OnSelect();
                return page.OnRequest(sender, method, list);
            }

            // Only a string first argument counts as a message; an empty list or another type
            // gives null.
            string message = list != null && list.Length > 0 ? list[0] as string : null;
            // LicenseModule.Answer gives null for any call that is not GetData, and then the
            // request falls through to the log like any other.
            string answer = target == "LNSSLicense" && message != null ? LicenseModule.Answer(message) : null;
            if (answer != null)
            {
                // The shell hands a module's answer back later, as a message from the framework.
                BeginInvoke(new MethodInvoker(delegate { page.OnRequest(target, "from framework", answer); }));
                // The caller gets null at once; BeginInvoke queues the answer on the UI thread, so
                // it reaches the page only after the current message has been handled.
                return null;
            }

            // A null message formats as empty, so a request with no list reads "Request from A to
            // B: m " with a trailing space.
            string line = string.Format("Request from {0} to {1}: {2} {3}", sender, target, method, message);
            GFILog.LogInfo("{0}", line);
            SetStatusBar(line, -1, false);
            return null;
        }
    }
}
