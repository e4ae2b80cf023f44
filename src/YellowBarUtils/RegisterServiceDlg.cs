/*
 * Collects a domain, user and password for the attendant service's account and checks them before
 * closing. OK runs buttonOK_Click, which copies domain and user into public fields, turns down an
 * empty user and then asks YellowBar.SSPLogonUser. Only a passed check sets DialogResult to OK,
 * which closes the modal dialog. A failure or exception leaves it open with a red message. Cancel
 * and Escape close it with Cancel. The password is passed to the check but never kept in a field.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using GFILoggingUtils;
using Resources = OperationsUpdates.Properties.Resources;

namespace YellowBarUtils
{
    /// <summary>
    /// Asks for the account that the attendant service runs under. OK closes the dialog only when the credentials
    /// pass SSPLogonUser; otherwise it stays open and says why.
    /// </summary>
    public class RegisterServiceDlg : Form
    {
        /// <summary>
        /// Read by the caller after OK. A refused try also sets them, so they hold the last typed
        /// values whatever the outcome.
        /// </summary>
        public string domain = "";
        public string user = "";

        TextBox textDomain = new TextBox();
        TextBox textUser = new TextBox();
        TextBox textPassword = new TextBox();
        Label labelMessage = new Label();
        Button buttonOK = new Button();
        Button buttonCancel = new Button();

        public RegisterServiceDlg()
        {
            Text = Resources.IDS_RegisterService_Title;
            ClientSize = new Size(340, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            // Rows are 30 pixels apart. Each label sits 3 pixels lower than its box so the texts
            // line up.
            AddField(Resources.IDS_RegisterService_Domain, textDomain, 12);
            AddField(Resources.IDS_RegisterService_User, textUser, 42);
            AddField(Resources.IDS_RegisterService_Password, textPassword, 72);
            textPassword.UseSystemPasswordChar = true;

            labelMessage.SetBounds(12, 102, 316, 20);
            labelMessage.ForeColor = Color.Red;
            labelMessage.Name = "labelMessage";
            Controls.Add(labelMessage);

            buttonOK.Text = "OK";
            buttonOK.SetBounds(172, 132, 75, 25);
            // OK has no DialogResult of its own, so a click closes nothing until the handler sets
            // one.
            buttonOK.Click += new EventHandler(buttonOK_Click);
            buttonCancel.Text = Resources.IDS_Cancel;
            buttonCancel.SetBounds(253, 132, 75, 25);
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Label at x 12, 100 wide; box at x 116, 212 wide. The box ends at 328, the right edge of
        /// Cancel (253 + 75).
        /// </summary>
        void AddField(string caption, TextBox box, int top)
        {
            Label label = new Label();
            label.Text = caption;
            label.SetBounds(12, top + 3, 100, 20);
            box.SetBounds(116, top, 212, 20);
            Controls.Add(label);
            Controls.Add(box);
        }

        void buttonOK_Click(object sender, EventArgs e)
        {
            try
            {
                domain = textDomain.Text;
                user = textUser.Text;
                // Only the user is checked here. An empty domain goes to the logon check as it is.
                if (user == "")
                {
                    labelMessage.Text = Resources.IDS_RegisterService_EmptyUser;
                    return;
                }
                if (!YellowBar.SSPLogonUser(domain, user, textPassword.Text))
                {
                    GFILog.LogWarning("Credentials of '{0}\\{1}' refused", domain, user);
                    labelMessage.Text = Resources.IDS_RegisterService_Refused;
                    return;
                }
                DialogResult = DialogResult.OK;
            }
            catch (System.Exception ex)
            {
                // Any exception from the check is logged with its message only and shown as a
                // refused logon.
                GFILog.LogError("Exception caught: {0}", ex.Message);
                labelMessage.Text = Resources.IDS_RegisterService_Refused;
            }
        }
    }
}
