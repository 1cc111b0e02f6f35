namespace Manager
{
    partial class TransForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransForm));
            this.labelRemoteShopAddress = new System.Windows.Forms.Label();
            this.textBoxRemoteShopAddress = new System.Windows.Forms.TextBox();
            this.groupBoxFTP = new System.Windows.Forms.GroupBox();
            this.checkBoxFTPPassive = new System.Windows.Forms.CheckBox();
            this.textBoxFTPPwd = new System.Windows.Forms.TextBox();
            this.labelFTPPwd = new System.Windows.Forms.Label();
            this.textBoxFTPLogin = new System.Windows.Forms.TextBox();
            this.labelFTPLogin = new System.Windows.Forms.Label();
            this.numericUpDownFTPPort = new System.Windows.Forms.NumericUpDown();
            this.labelFTPPort = new System.Windows.Forms.Label();
            this.textBoxFTPServer = new System.Windows.Forms.TextBox();
            this.labelFTPServer = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonTransfer = new System.Windows.Forms.Button();
            this.labelStatus = new System.Windows.Forms.Label();
            this.labelAdminEMail = new System.Windows.Forms.Label();
            this.textBoxAdminEMail = new System.Windows.Forms.TextBox();
            this.groupBoxRemoteShopData = new System.Windows.Forms.GroupBox();
            this.textBoxAdminPwd = new System.Windows.Forms.TextBox();
            this.labelAdminPwd = new System.Windows.Forms.Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.groupBoxFTP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFTPPort)).BeginInit();
            this.groupBoxRemoteShopData.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelRemoteShopAddress
            // 
            this.labelRemoteShopAddress.AutoSize = true;
            this.labelRemoteShopAddress.Location = new System.Drawing.Point(6, 16);
            this.labelRemoteShopAddress.Name = "labelRemoteShopAddress";
            this.labelRemoteShopAddress.Size = new System.Drawing.Size(93, 13);
            this.labelRemoteShopAddress.TabIndex = 0;
            this.labelRemoteShopAddress.Text = "Адрес магазина:";
            // 
            // textBoxRemoteShopAddress
            // 
            this.textBoxRemoteShopAddress.Location = new System.Drawing.Point(151, 13);
            this.textBoxRemoteShopAddress.Name = "textBoxRemoteShopAddress";
            this.textBoxRemoteShopAddress.Size = new System.Drawing.Size(160, 20);
            this.textBoxRemoteShopAddress.TabIndex = 1;
            // 
            // groupBoxFTP
            // 
            this.groupBoxFTP.Controls.Add(this.checkBoxFTPPassive);
            this.groupBoxFTP.Controls.Add(this.textBoxFTPPwd);
            this.groupBoxFTP.Controls.Add(this.labelFTPPwd);
            this.groupBoxFTP.Controls.Add(this.textBoxFTPLogin);
            this.groupBoxFTP.Controls.Add(this.labelFTPLogin);
            this.groupBoxFTP.Controls.Add(this.numericUpDownFTPPort);
            this.groupBoxFTP.Controls.Add(this.labelFTPPort);
            this.groupBoxFTP.Controls.Add(this.textBoxFTPServer);
            this.groupBoxFTP.Controls.Add(this.labelFTPServer);
            this.groupBoxFTP.Location = new System.Drawing.Point(15, 114);
            this.groupBoxFTP.Name = "groupBoxFTP";
            this.groupBoxFTP.Size = new System.Drawing.Size(317, 92);
            this.groupBoxFTP.TabIndex = 1;
            this.groupBoxFTP.TabStop = false;
            this.groupBoxFTP.Text = "FTP удаленного магазина";
            // 
            // checkBoxFTPPassive
            // 
            this.checkBoxFTPPassive.AutoSize = true;
            this.checkBoxFTPPassive.Checked = true;
            this.checkBoxFTPPassive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxFTPPassive.Location = new System.Drawing.Point(59, 65);
            this.checkBoxFTPPassive.Name = "checkBoxFTPPassive";
            this.checkBoxFTPPassive.Size = new System.Drawing.Size(184, 17);
            this.checkBoxFTPPassive.TabIndex = 8;
            this.checkBoxFTPPassive.Text = "Пассивный режим соединения";
            this.checkBoxFTPPassive.UseVisualStyleBackColor = true;
            // 
            // textBoxFTPPwd
            // 
            this.textBoxFTPPwd.Location = new System.Drawing.Point(219, 39);
            this.textBoxFTPPwd.Name = "textBoxFTPPwd";
            this.textBoxFTPPwd.Size = new System.Drawing.Size(92, 20);
            this.textBoxFTPPwd.TabIndex = 7;
            this.textBoxFTPPwd.UseSystemPasswordChar = true;
            // 
            // labelFTPPwd
            // 
            this.labelFTPPwd.AutoSize = true;
            this.labelFTPPwd.Location = new System.Drawing.Point(165, 42);
            this.labelFTPPwd.Name = "labelFTPPwd";
            this.labelFTPPwd.Size = new System.Drawing.Size(48, 13);
            this.labelFTPPwd.TabIndex = 6;
            this.labelFTPPwd.Text = "Пароль:";
            // 
            // textBoxFTPLogin
            // 
            this.textBoxFTPLogin.Location = new System.Drawing.Point(59, 39);
            this.textBoxFTPLogin.Name = "textBoxFTPLogin";
            this.textBoxFTPLogin.Size = new System.Drawing.Size(100, 20);
            this.textBoxFTPLogin.TabIndex = 5;
            // 
            // labelFTPLogin
            // 
            this.labelFTPLogin.AutoSize = true;
            this.labelFTPLogin.Location = new System.Drawing.Point(6, 42);
            this.labelFTPLogin.Name = "labelFTPLogin";
            this.labelFTPLogin.Size = new System.Drawing.Size(41, 13);
            this.labelFTPLogin.TabIndex = 4;
            this.labelFTPLogin.Text = "Логин:";
            // 
            // numericUpDownFTPPort
            // 
            this.numericUpDownFTPPort.Location = new System.Drawing.Point(257, 13);
            this.numericUpDownFTPPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numericUpDownFTPPort.Name = "numericUpDownFTPPort";
            this.numericUpDownFTPPort.Size = new System.Drawing.Size(54, 20);
            this.numericUpDownFTPPort.TabIndex = 3;
            this.numericUpDownFTPPort.Value = new decimal(new int[] {
            21,
            0,
            0,
            0});
            // 
            // labelFTPPort
            // 
            this.labelFTPPort.AutoSize = true;
            this.labelFTPPort.Location = new System.Drawing.Point(216, 16);
            this.labelFTPPort.Name = "labelFTPPort";
            this.labelFTPPort.Size = new System.Drawing.Size(35, 13);
            this.labelFTPPort.TabIndex = 2;
            this.labelFTPPort.Text = "Порт:";
            // 
            // textBoxFTPServer
            // 
            this.textBoxFTPServer.Location = new System.Drawing.Point(59, 13);
            this.textBoxFTPServer.Name = "textBoxFTPServer";
            this.textBoxFTPServer.Size = new System.Drawing.Size(151, 20);
            this.textBoxFTPServer.TabIndex = 1;
            // 
            // labelFTPServer
            // 
            this.labelFTPServer.AutoSize = true;
            this.labelFTPServer.Location = new System.Drawing.Point(6, 16);
            this.labelFTPServer.Name = "labelFTPServer";
            this.labelFTPServer.Size = new System.Drawing.Size(47, 13);
            this.labelFTPServer.TabIndex = 0;
            this.labelFTPServer.Text = "Сервер:";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(15, 213);
            this.progressBar.Maximum = 30;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(210, 20);
            this.progressBar.Step = 1;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 2;
            // 
            // buttonTransfer
            // 
            this.buttonTransfer.Location = new System.Drawing.Point(234, 212);
            this.buttonTransfer.Name = "buttonTransfer";
            this.buttonTransfer.Size = new System.Drawing.Size(98, 23);
            this.buttonTransfer.TabIndex = 3;
            this.buttonTransfer.Text = "Выполнить";
            this.buttonTransfer.UseVisualStyleBackColor = true;
            this.buttonTransfer.Click += new System.EventHandler(this.buttonTransfer_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(18, 239);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(0, 13);
            this.labelStatus.TabIndex = 4;
            // 
            // labelAdminEMail
            // 
            this.labelAdminEMail.AutoSize = true;
            this.labelAdminEMail.Location = new System.Drawing.Point(6, 42);
            this.labelAdminEMail.Name = "labelAdminEMail";
            this.labelAdminEMail.Size = new System.Drawing.Size(126, 13);
            this.labelAdminEMail.TabIndex = 2;
            this.labelAdminEMail.Text = "E-Mail администратора:";
            // 
            // textBoxAdminEMail
            // 
            this.textBoxAdminEMail.Location = new System.Drawing.Point(151, 39);
            this.textBoxAdminEMail.Name = "textBoxAdminEMail";
            this.textBoxAdminEMail.Size = new System.Drawing.Size(160, 20);
            this.textBoxAdminEMail.TabIndex = 3;
            // 
            // groupBoxRemoteShopData
            // 
            this.groupBoxRemoteShopData.Controls.Add(this.textBoxAdminPwd);
            this.groupBoxRemoteShopData.Controls.Add(this.labelAdminPwd);
            this.groupBoxRemoteShopData.Controls.Add(this.labelRemoteShopAddress);
            this.groupBoxRemoteShopData.Controls.Add(this.textBoxAdminEMail);
            this.groupBoxRemoteShopData.Controls.Add(this.textBoxRemoteShopAddress);
            this.groupBoxRemoteShopData.Controls.Add(this.labelAdminEMail);
            this.groupBoxRemoteShopData.Location = new System.Drawing.Point(15, 12);
            this.groupBoxRemoteShopData.Name = "groupBoxRemoteShopData";
            this.groupBoxRemoteShopData.Size = new System.Drawing.Size(317, 96);
            this.groupBoxRemoteShopData.TabIndex = 0;
            this.groupBoxRemoteShopData.TabStop = false;
            this.groupBoxRemoteShopData.Text = "Данные удаленного магазина";
            // 
            // textBoxAdminPwd
            // 
            this.textBoxAdminPwd.Location = new System.Drawing.Point(151, 65);
            this.textBoxAdminPwd.Name = "textBoxAdminPwd";
            this.textBoxAdminPwd.Size = new System.Drawing.Size(160, 20);
            this.textBoxAdminPwd.TabIndex = 5;
            this.textBoxAdminPwd.UseSystemPasswordChar = true;
            // 
            // labelAdminPwd
            // 
            this.labelAdminPwd.AutoSize = true;
            this.labelAdminPwd.Location = new System.Drawing.Point(6, 68);
            this.labelAdminPwd.Name = "labelAdminPwd";
            this.labelAdminPwd.Size = new System.Drawing.Size(135, 13);
            this.labelAdminPwd.TabIndex = 4;
            this.labelAdminPwd.Text = "Пароль администратора:";
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerSupportsCancellation = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            // 
            // TransForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(344, 259);
            this.Controls.Add(this.groupBoxRemoteShopData);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.buttonTransfer);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.groupBoxFTP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "TransForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Перенос данных на сервер";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TransForm_FormClosing);
            this.groupBoxFTP.ResumeLayout(false);
            this.groupBoxFTP.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownFTPPort)).EndInit();
            this.groupBoxRemoteShopData.ResumeLayout(false);
            this.groupBoxRemoteShopData.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelRemoteShopAddress;
        private System.Windows.Forms.TextBox textBoxRemoteShopAddress;
        private System.Windows.Forms.GroupBox groupBoxFTP;
        private System.Windows.Forms.NumericUpDown numericUpDownFTPPort;
        private System.Windows.Forms.Label labelFTPPort;
        private System.Windows.Forms.TextBox textBoxFTPServer;
        private System.Windows.Forms.Label labelFTPServer;
        private System.Windows.Forms.CheckBox checkBoxFTPPassive;
        private System.Windows.Forms.TextBox textBoxFTPPwd;
        private System.Windows.Forms.Label labelFTPPwd;
        private System.Windows.Forms.TextBox textBoxFTPLogin;
        private System.Windows.Forms.Label labelFTPLogin;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button buttonTransfer;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Label labelAdminEMail;
        private System.Windows.Forms.TextBox textBoxAdminEMail;
        private System.Windows.Forms.GroupBox groupBoxRemoteShopData;
        private System.Windows.Forms.TextBox textBoxAdminPwd;
        private System.Windows.Forms.Label labelAdminPwd;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
    }
}
