/*
 * Builds a fixed-size dialog that shows the antivirus best-practice advice, with the product's
 * short brand name put into the resource text at {0}, and one OK button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;

using LsapiDotnet;
using Resources = OperationsUpdates.Properties.Resources;

namespace BestPractices
{
    /// <summary>
    /// The antivirus best-practice advice: what to exclude from real-time scanning.
    /// </summary>
    public class BestPracticesDlg : Form
    {
        public BestPracticesDlg()
        {
            string product = BrandingLsapi.LoadBrandingString(BrandingLsapi.BrandingConstants.NAME_SHORT);
            Text = Resources.IDS_BestPractices_Title;
            ClientSize = new Size(420, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            Label advice = new Label();
            advice.Text = string.Format(Resources.IDS_BestPractices_Text, product);
            advice.SetBounds(12, 12, 396, 100);
            Controls.Add(advice);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.SetBounds(333, 124, 75, 25);
            // A DialogResult on the button closes the dialog without a click handler; as
            // AcceptButton it also answers Enter.
            buttonOK.DialogResult = DialogResult.OK;
            Controls.Add(buttonOK);
            AcceptButton = buttonOK;
        }
    }
}
