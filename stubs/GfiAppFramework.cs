// Stand-in for the shell framework library (GfiAppFramework, GfiAppFramework.UI, GfiAppFramework.UI_Controls and
// gfiappframeworkex) of the host program that loads this module. Only the members the module calls, in a plain form.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace GfiAppFramework
{
    public enum BottomNoteType { btnNote, btnWarning, btnInfo }

    /// <summary>Marks a class as a page that the shell hosts.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PagePartAttribute : Attribute
    {
    }

    /// <summary>The shell as a page sees it: the bottom note bar, the status line and requests to other modules.</summary>
    public interface IFramework
    {
        void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler click);
        void HideBottomNoteBar();
        void GetBottomNoteBarInfo(out bool shown, out string text, out BottomNoteType type);
        void SetStatusBar(string text, int imageIndex, bool showProgress);
        object SendRequest(string sender, string target, string method, bool select, params object[] list);
        object SendRequest(string sender, string target, string method, bool select, bool option, params object[] list);
    }
}

namespace GfiAppFramework.UI
{
    /// <summary>A page: navigation panel on the left, splitter, page content on the right.</summary>
    public class PageControl : UserControl
    {
        protected Panel navigationControl;
        protected Panel panelPlaceHolder;
        protected Splitter splitter;
        protected Panel panelPageContent;

        public string Caption { get; set; }
        public string ID { get; set; }
        public IFramework Framework { get; set; }

        public PageControl()
        {
            navigationControl = new Panel { Dock = DockStyle.Left, Width = 220, BackColor = SystemColors.Window, AutoScroll = true };
            panelPlaceHolder = new Panel { Dock = DockStyle.Top, Height = 8, Name = "panelPlaceHolder" };
            splitter = new Splitter { Dock = DockStyle.Left };
            panelPageContent = new Panel { Dock = DockStyle.Fill };
            navigationControl.Controls.Add(panelPlaceHolder);
            Controls.Add(panelPageContent);
            Controls.Add(splitter);
            Controls.Add(navigationControl);
        }

        public virtual object OnRequest(string senderId, string method, params object[] list)
        {
            return null;
        }

        public virtual void OnSelect()
        {
        }
    }

    public class ActionLinkLabel : LinkLabel
    {
        public bool StartsGroup { get; set; }
    }

    /// <summary>A titled panel of action links, stacked under its title.</summary>
    public class ActionsNavigationPanel : Panel
    {
        const int TitleHeight = 26, LinkHeight = 20;

        public Collection<ActionLinkLabel> ActionsList { get; private set; }

        public ActionsNavigationPanel()
        {
            ActionsList = new ActionsCollection(this);
            Height = TitleHeight;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Font titleFont = new Font(Font, FontStyle.Bold))
                e.Graphics.DrawString(Text, titleFont, SystemBrushes.ControlText, TitleLeft, 6);
        }

        protected virtual int TitleLeft
        {
            get { return 4; }
        }

        class ActionsCollection : Collection<ActionLinkLabel>
        {
            readonly ActionsNavigationPanel panel;

            public ActionsCollection(ActionsNavigationPanel panel)
            {
                this.panel = panel;
            }

            protected override void InsertItem(int index, ActionLinkLabel item)
            {
                base.InsertItem(index, item);
                item.SetBounds(12, TitleHeight + (Count - 1) * LinkHeight, 200, LinkHeight);
                item.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
                panel.Controls.Add(item);
                panel.Height = TitleHeight + Count * LinkHeight + 6;
            }
        }
    }
}

namespace GfiAppFramework.UI_Controls
{
    /// <summary>An actions panel with an image before its title.</summary>
    public class ActionsNavigationPanelEx : GfiAppFramework.UI.ActionsNavigationPanel
    {
        public Image Image { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Image != null)
                e.Graphics.DrawImage(Image, 4, 5, 16, 16);
        }

        protected override int TitleLeft
        {
            get { return 24; }
        }
    }
}

namespace gfiappframeworkex
{
    /// <summary>The page header: an image, a title and a description below it.</summary>
    public class PageHeaderEx : Panel
    {
        string title = "", description = "";

        public string Title { get { return title; } set { title = value; Invalidate(); } }
        public string Description { get { return description; } set { description = value; Invalidate(); } }
        public Font DescriptionFont { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleColor { get; set; }
        public Image ImageMain { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int left = 8;
            if (ImageMain != null)
            {
                e.Graphics.DrawImage(ImageMain, 8, 4, 48, 48);
                left = 64;
            }
            using (Brush brush = new SolidBrush(TitleColor))
                e.Graphics.DrawString(title, TitleFont ?? Font, brush, left, 6);
            e.Graphics.DrawString(description, DescriptionFont ?? Font, SystemBrushes.GrayText, left, 34);
        }
    }
}
