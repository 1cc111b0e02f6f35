using System;
using System.Windows.Forms;

namespace Manager
{
    public partial class HelpForm : Form
    {
        public HelpForm()
        {
            InitializeComponent();
        }
    }
}
