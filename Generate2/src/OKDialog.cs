using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// A fixed dialog whose controls stand above an OK button at its lower right; OK calls OnOK.
    /// </summary>
    public abstract class OKDialog : Form
    {
        /// <summary>
        /// Adds the controls, then the OK button (named btnOK), to a dialog of the given title
        /// and client size.
        /// </summary>
        protected void InitializeDialog(string text, int nWidth, int nHeight, params Control[] controls)
        {
            Button btnOK = new Button();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.Location = new Point(nWidth - 87, nHeight - 33);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.Text = "OK";
            btnOK.Click += (sender, e) => OnOK();
            // 
            // the dialog
            // 
            this.AcceptButton = btnOK;
            this.ClientSize = new Size(nWidth, nHeight);
            this.Controls.AddRange(controls);
            this.Controls.Add(btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = GetType().Name;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = text;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Stores the edited values and closes, or says what is wrong and stays open.
        /// </summary>
        protected abstract void OnOK();
    }
}
