// Stand-in for the Utils library's HelpLauncher, which opens the product's help at a topic. There is no help viewer
// here: it shows the topic asked for in a small window.
using System.Windows.Forms;

namespace Utils
{
    public static class HelpLauncher
    {
        public static void Launch(Control owner, string topic)
        {
            Form help = new Form { Text = "Help", Width = 360, Height = 120 };
            help.Controls.Add(new Label { Text = "Help topic: " + topic, Dock = DockStyle.Fill, Name = "topic" });
            help.Show(owner == null ? null : owner.FindForm());
        }
    }
}
