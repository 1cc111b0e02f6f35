namespace Manager
{
    partial class HelpForm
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
            this.labelHelp = new System.Windows.Forms.Label();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelHelp
            // 
            this.labelHelp.Location = new System.Drawing.Point(12, 9);
            this.labelHelp.Name = "labelHelp";
            this.labelHelp.Size = new System.Drawing.Size(400, 220);
            this.labelHelp.TabIndex = 0;
            this.labelHelp.Text = "ObtaLia Pro Test Manager запускает веб-сервер, сервер MySQL и почтовый сервер локального магазина и управляется из меню значка на панели задач (правый или левый щелчок по значку).\r\n\r\n" +
                "Открыть витрину - открывает витрину магазина в браузере.\r\n" +
                "Открыть админку - открывает панель администрирования магазина.\r\n" +
                "Справка - показывает это окно.\r\n" +
                "Версия магазина - показывает версию локального магазина.\r\n" +
                "Перенос данных на сервер - переносит данные локального магазина в магазин на Вашем сервере.\r\n" +
                "Удалить - останавливает серверы и удаляет программу с компьютера.\r\n" +
                "Выход - останавливает серверы и закрывает программу.\r\n\r\n" +
                "Резервная копия данных магазина создается каждые 10 минут. Пробный период длится 30 дней.";
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Location = new System.Drawing.Point(337, 235);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(75, 23);
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "Закрыть";
            this.buttonClose.UseVisualStyleBackColor = true;
            // 
            // HelpForm
            // 
            this.AcceptButton = this.buttonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(424, 270);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelHelp);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Справка";
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label labelHelp;
        private System.Windows.Forms.Button buttonClose;
    }
}
