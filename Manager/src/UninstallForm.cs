using System;
using System.Windows.Forms;

namespace Manager
{
    public partial class UninstallForm : Form
    {
        public UninstallForm()
        {
            InitializeComponent();
        }
    }
}
