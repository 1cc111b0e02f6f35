using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Manager
{
    public partial class ReviewForm : Form
    {
        public ReviewForm()
        {
            InitializeComponent();
        }

        // Клик по ссылке

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The label text is itself the address that gets opened.
            Process.Start(linkLabel.Text);
        }
    }
}
