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
            // Mono can't open an address through the shell, and Windows' shell reads "www." as a web address.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                Process.Start("xdg-open", "http://" + linkLabel.Text);
            else
                Process.Start(linkLabel.Text);
        }
    }
}
