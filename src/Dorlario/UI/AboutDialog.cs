using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using static Ixvovia.Language.Globalize;

namespace Dorlario.UI
{
    /// <summary>
    /// About box: the program's name, its version and the licence state it is given.
    /// </summary>
    public class AboutDialog : Form
    {
        private Label infoLabel;

        public AboutDialog()
        {
            Text = "Dorlario";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 130);

            infoLabel = new Label();
            infoLabel.Location = new Point(12, 12);
            infoLabel.Size = new Size(296, 70);
            Controls.Add(infoLabel);

            Button okButton = new Button();
            okButton.Text = Resources.GetString("0052");
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(233, 95);
            Controls.Add(okButton);
            AcceptButton = okButton;
        }

        /// <summary>
        /// Days above 0: the trial runs; 0: the trial is over or the licence blocked; -1: a full
        /// licence when the licence status says so (2), else not known yet.
        /// </summary>
        public void Init(int demoDaysRemaining)
        {
            string state;
            if (demoDaysRemaining > 0)
            {
                state = String.Format(Resources.GetString("0049"), demoDaysRemaining);
            }
            else if (demoDaysRemaining == 0)
            {
                state = Resources.GetString("0053");
            }
            else if (Ixvovia.License.License.Status == 2)
            {
                state = Resources.GetString("0050");
            }
            else
            {
                state = Resources.GetString("0051");
            }

            infoLabel.Text = "Dorlario" + Environment.NewLine
                + Resources.GetString("0048") + " " + Assembly.GetExecutingAssembly().GetName().Version + Environment.NewLine
                + state;
        }
    }
}
