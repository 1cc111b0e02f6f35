namespace JalvaTra {
    partial class MainForm {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.labelNote = new System.Windows.Forms.Label();
            this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
            this.labelInstallDir = new System.Windows.Forms.Label();
            this.textBoxInstallDir = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.buttonInstall = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelStatus = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.installBgWorker = new System.ComponentModel.BackgroundWorker();
            this.labelProgress = new System.Windows.Forms.Label();
            this.progressBgWorker = new System.ComponentModel.BackgroundWorker();
            this.installFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // labelNote
            // 
            this.labelNote.Location = new System.Drawing.Point(67, 12);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new System.Drawing.Size(347, 72);
            this.labelNote.TabIndex = 0;
            this.labelNote.Text = resources.GetString("labelNote.Text");
            // 
            // pictureBoxIcon
            // 
            this.pictureBoxIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxIcon.Image")));
            this.pictureBoxIcon.InitialImage = ((System.Drawing.Image)(resources.GetObject("pictureBoxIcon.InitialImage")));
            this.pictureBoxIcon.Location = new System.Drawing.Point(12, 9);
            this.pictureBoxIcon.Name = "pictureBoxIcon";
            this.pictureBoxIcon.Size = new System.Drawing.Size(49, 50);
            this.pictureBoxIcon.TabIndex = 1;
            this.pictureBoxIcon.TabStop = false;
            // 
            // labelInstallDir
            // 
            this.labelInstallDir.AutoSize = true;
            this.labelInstallDir.Location = new System.Drawing.Point(67, 92);
            this.labelInstallDir.Name = "labelInstallDir";
            this.labelInstallDir.Size = new System.Drawing.Size(127, 13);
            this.labelInstallDir.TabIndex = 2;
            this.labelInstallDir.Text = "Директория установки:";
            // 
            // textBoxInstallDir
            // 
            this.textBoxInstallDir.Location = new System.Drawing.Point(200, 89);
            this.textBoxInstallDir.Name = "textBoxInstallDir";
            this.textBoxInstallDir.Size = new System.Drawing.Size(144, 20);
            this.textBoxInstallDir.TabIndex = 3;
            this.textBoxInstallDir.Text = "C:\\Program Files\\ObtaLia\\ObtaLia Pro";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Location = new System.Drawing.Point(350, 87);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(64, 23);
            this.buttonBrowse.TabIndex = 4;
            this.buttonBrowse.Text = "Обзор";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // buttonInstall
            // 
            this.buttonInstall.Location = new System.Drawing.Point(306, 115);
            this.buttonInstall.Name = "buttonInstall";
            this.buttonInstall.Size = new System.Drawing.Size(108, 23);
            this.buttonInstall.TabIndex = 5;
            this.buttonInstall.Text = "Установить";
            this.buttonInstall.UseVisualStyleBackColor = true;
            this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(70, 117);
            this.progressBar.Maximum = 5;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(230, 19);
            this.progressBar.Step = 1;
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 6;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = true;
            this.labelStatus.Location = new System.Drawing.Point(67, 143);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(127, 13);
            this.labelStatus.TabIndex = 7;
            this.labelStatus.Text = "Все готово к установке";
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel.Location = new System.Drawing.Point(327, 143);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(90, 13);
            this.linkLabel.TabIndex = 8;
            this.linkLabel.TabStop = true;
            this.linkLabel.Tag = "";
            this.linkLabel.Text = "www.shop-vendor.example";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // installBgWorker
            // 
            this.installBgWorker.WorkerSupportsCancellation = true;
            this.installBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.installBgWorker_DoWork);
            // 
            // labelProgress
            // 
            this.labelProgress.AutoSize = true;
            this.labelProgress.Location = new System.Drawing.Point(56, 120);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(0, 13);
            this.labelProgress.TabIndex = 9;
            // 
            // progressBgWorker
            // 
            this.progressBgWorker.WorkerSupportsCancellation = true;
            this.progressBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.progressBgWorker_DoWork);
            // 
            // installFolderBrowserDialog
            // 
            this.installFolderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(422, 162);
            this.Controls.Add(this.labelProgress);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.labelStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonInstall);
            this.Controls.Add(this.buttonBrowse);
            this.Controls.Add(this.textBoxInstallDir);
            this.Controls.Add(this.labelInstallDir);
            this.Controls.Add(this.pictureBoxIcon);
            this.Controls.Add(this.labelNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Установка пробной версии ObtaLia Pro";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelNote;
        private System.Windows.Forms.PictureBox pictureBoxIcon;
        private System.Windows.Forms.Label labelInstallDir;
        private System.Windows.Forms.TextBox textBoxInstallDir;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Button buttonInstall;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.ComponentModel.BackgroundWorker installBgWorker;
        private System.Windows.Forms.Label labelProgress;
        private System.ComponentModel.BackgroundWorker progressBgWorker;
        private System.Windows.Forms.FolderBrowserDialog installFolderBrowserDialog;
    }
}
