using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// About box: product name, version, copyright and description from the program's assembly
    /// attributes.
    /// </summary>
    public class AboutBox1 : Form
    {
        private Label lblProduct;
        private Label lblVersion;
        private Label lblCopyright;
        private Label lblDescription;
        private Button btnOK;

        /// <summary>
        /// Fills the lines from the executing assembly's attributes.
        /// </summary>
        public AboutBox1()
        {
            InitializeComponent();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // An attribute the assembly lacks gives null through the ?. operator rather than
            // throwing.
            lblProduct.Text = assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
            lblVersion.Text = "Version " + assembly.GetName().Version;
            lblCopyright.Text = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
            lblDescription.Text = assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
            // This reads the product label back, so it must come after the product line is filled.
            Text = "About " + lblProduct.Text;
        }

        /// <summary>
        /// Stacks the four labels 22 pixels apart, with tops at 12, 34, 56 and 78, above the OK
        /// button at y 100. OK is both the accept and the cancel button, so Enter and Escape both
        /// close the dialog with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProduct = new Label();
            this.lblVersion = new Label();
            this.lblCopyright = new Label();
            this.lblDescription = new Label();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // one line each
            // 
            Label[] labels = { this.lblProduct, this.lblVersion, this.lblCopyright, this.lblDescription };
            string[] names = { "lblProduct", "lblVersion", "lblCopyright", "lblDescription" };
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].AutoSize = true;
                labels[i].Location = new Point(12, 12 + 22 * i);
                labels[i].Name = names[i];
                this.Controls.Add(labels[i]);
            }
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(245, 100);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.Text = "OK";
            // 
            // AboutBox1
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnOK;
            this.ClientSize = new Size(332, 132);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox1";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
