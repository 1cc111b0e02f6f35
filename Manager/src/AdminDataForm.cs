using System;
using System.Windows.Forms;

namespace Manager
{
    public partial class AdminDataForm : Form
    {
        public AdminDataForm()
        {
            InitializeComponent();
        }

        // E-Mail администратора локального магазина
        public string AdminEMail
        {
            // Both values are the text as typed, with no trimming or check.
            get { return this.textBoxAdminEMail.Text; }
        }

        // Пароль администратора локального магазина
        public string AdminPwd
        {
            // Masking hides it on screen only.
            get { return this.textBoxAdminPwd.Text; }
        }
    }
}
