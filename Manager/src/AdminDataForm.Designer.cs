namespace Manager
{
    partial class AdminDataForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelNote = new System.Windows.Forms.Label();
            this.labelAdminEMail = new System.Windows.Forms.Label();
            this.textBoxAdminEMail = new System.Windows.Forms.TextBox();
            this.labelAdminPwd = new System.Windows.Forms.Label();
            this.textBoxAdminPwd = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelNote
            // 
            this.labelNote.Location = new System.Drawing.Point(12, 9);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new System.Drawing.Size(300, 30);
            this.labelNote.TabIndex = 0;
            this.labelNote.Text = "Для резервного копирования данных магазина введите E-Mail и пароль администратора магазина.";
            // 
            // labelAdminEMail
            // 
            this.labelAdminEMail.AutoSize = true;
            this.labelAdminEMail.Location = new System.Drawing.Point(12, 48);
            this.labelAdminEMail.Name = "labelAdminEMail";
            this.labelAdminEMail.Size = new System.Drawing.Size(126, 13);
            this.labelAdminEMail.TabIndex = 1;
            this.labelAdminEMail.Text = "E-Mail администратора:";
            // 
            // textBoxAdminEMail
            // 
            this.textBoxAdminEMail.Location = new System.Drawing.Point(152, 45);
            this.textBoxAdminEMail.Name = "textBoxAdminEMail";
            this.textBoxAdminEMail.Size = new System.Drawing.Size(160, 20);
            this.textBoxAdminEMail.TabIndex = 2;
            // 
            // labelAdminPwd
            // 
            this.labelAdminPwd.AutoSize = true;
            this.labelAdminPwd.Location = new System.Drawing.Point(12, 74);
            this.labelAdminPwd.Name = "labelAdminPwd";
            this.labelAdminPwd.Size = new System.Drawing.Size(135, 13);
            this.labelAdminPwd.TabIndex = 3;
            this.labelAdminPwd.Text = "Пароль администратора:";
            // 
            // textBoxAdminPwd
            // 
            this.textBoxAdminPwd.Location = new System.Drawing.Point(152, 71);
            this.textBoxAdminPwd.Name = "textBoxAdminPwd";
            this.textBoxAdminPwd.Size = new System.Drawing.Size(160, 20);
            this.textBoxAdminPwd.TabIndex = 4;
            this.textBoxAdminPwd.UseSystemPasswordChar = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(156, 101);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(237, 101);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // AdminDataForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(324, 136);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxAdminPwd);
            this.Controls.Add(this.labelAdminPwd);
            this.Controls.Add(this.textBoxAdminEMail);
            this.Controls.Add(this.labelAdminEMail);
            this.Controls.Add(this.labelNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdminDataForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Данные администратора";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelNote;
        private System.Windows.Forms.Label labelAdminEMail;
        private System.Windows.Forms.TextBox textBoxAdminEMail;
        private System.Windows.Forms.Label labelAdminPwd;
        private System.Windows.Forms.TextBox textBoxAdminPwd;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
