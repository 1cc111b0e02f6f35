using System;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Xml;


namespace Manager
{
    public class MainForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenCustomerArea;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOpenAdminArea;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemUninstall;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemExit;
        private System.ComponentModel.BackgroundWorker shopVersionBgWorker;
        private System.ComponentModel.BackgroundWorker backupBgWorker;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTransfer;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemShopVersion;
        private System.ComponentModel.BackgroundWorker uninstallbgWorker;
        private PipeServer.Server pipeServer;
        private int nApachePID;
        private int nMySQLPID;
        private int nCMSPID;
        private bool bUninstall;
        private TransForm transForm;
        private DateTime startDate;


        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemOpenCustomerArea = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOpenAdminArea = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemShopVersion = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemTransfer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemUninstall = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.shopVersionBgWorker = new System.ComponentModel.BackgroundWorker();
            this.backupBgWorker = new System.ComponentModel.BackgroundWorker();
            this.uninstallbgWorker = new System.ComponentModel.BackgroundWorker();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "Управление запуском ObtaLia Pro";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.notifyIcon_MouseUp);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemOpenCustomerArea,
            this.toolStripMenuItemOpenAdminArea,
            this.toolStripMenuItemHelp,
            this.toolStripSeparator1,
            this.toolStripMenuItemShopVersion,
            this.toolStripMenuItemTransfer,
            this.toolStripSeparator2,
            this.toolStripMenuItemUninstall,
            this.toolStripMenuItemExit});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenuStrip.ShowImageMargin = false;
            this.contextMenuStrip.ShowItemToolTips = false;
            this.contextMenuStrip.Size = new System.Drawing.Size(198, 170);
            // 
            // toolStripMenuItemOpenCustomerArea
            // 
            this.toolStripMenuItemOpenCustomerArea.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.toolStripMenuItemOpenCustomerArea.Name = "toolStripMenuItemOpenCustomerArea";
            this.toolStripMenuItemOpenCustomerArea.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemOpenCustomerArea.Text = "Открыть витрину";
            this.toolStripMenuItemOpenCustomerArea.Click += new System.EventHandler(this.toolStripMenuItemOpenCustomerArea_Click);
            // 
            // toolStripMenuItemOpenAdminArea
            // 
            this.toolStripMenuItemOpenAdminArea.Name = "toolStripMenuItemOpenAdminArea";
            this.toolStripMenuItemOpenAdminArea.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemOpenAdminArea.Text = "Открыть админку";
            this.toolStripMenuItemOpenAdminArea.Click += new System.EventHandler(this.toolStripMenuItemOpenAdminArea_Click);
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemHelp.Text = "Справка";
            this.toolStripMenuItemHelp.Click += new System.EventHandler(this.toolStripMenuItemHelp_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(194, 6);
            // 
            // toolStripMenuItemShopVersion
            // 
            this.toolStripMenuItemShopVersion.Name = "toolStripMenuItemShopVersion";
            this.toolStripMenuItemShopVersion.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemShopVersion.Text = "Версия магазина";
            this.toolStripMenuItemShopVersion.Click += new System.EventHandler(this.toolStripMenuItemShopVersion_Click);
            // 
            // toolStripMenuItemTransfer
            // 
            this.toolStripMenuItemTransfer.Name = "toolStripMenuItemTransfer";
            this.toolStripMenuItemTransfer.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemTransfer.Text = "Перенос данных на сервер";
            this.toolStripMenuItemTransfer.Click += new System.EventHandler(this.toolStripMenuItemTransfer_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(194, 6);
            // 
            // toolStripMenuItemUninstall
            // 
            this.toolStripMenuItemUninstall.Name = "toolStripMenuItemUninstall";
            this.toolStripMenuItemUninstall.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemUninstall.Text = "Удалить";
            this.toolStripMenuItemUninstall.Click += new System.EventHandler(this.toolStripMenuItemUninstall_Click);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(197, 22);
            this.toolStripMenuItemExit.Text = "Выход";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.toolStripMenuItemExit_Click);
            // 
            // shopVersionBgWorker
            // 
            this.shopVersionBgWorker.WorkerSupportsCancellation = true;
            this.shopVersionBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.shopVersionBgWorker_DoWork);
            // 
            // backupBgWorker
            // 
            this.backupBgWorker.WorkerSupportsCancellation = true;
            this.backupBgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backupBgWorker_DoWork);
            // 
            // uninstallbgWorker
            // 
            this.uninstallbgWorker.WorkerSupportsCancellation = true;
            this.uninstallbgWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.uninstallbgWorker_DoWork);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(366, 220);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(-1000, -1000);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ObtaLia Pro Test Manager";
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private bool bFirstTimeStart = true;
        private bool bFirstTimeShow = true;
        private int nApachePort = 1234;
        public MainForm()
        {
            InitializeComponent();

            // All relative paths in this class resolve against the current directory, so it must
            // point at the install folder before the first file access.
            Directory.SetCurrentDirectory(Application.StartupPath);

            try
            {
                // The creation time of this hidden, empty file is the trial start date. Only its
                // timestamp matters, and no contents are ever written.
                if (!File.Exists("MySQL5\\time"))
                {
                    using (File.Create("MySQL5\\time"))
                    {
                        File.SetAttributes("MySQL5\\time", FileAttributes.Hidden);
                    }
                    this.startDate = DateTime.Now;
                }
                else
                {
                    this.startDate = File.GetCreationTime("MySQL5\\time");
                    this.bFirstTimeStart = false;
                }
            }
            catch
            {
                this.startDate = DateTime.Now;
                this.bFirstTimeStart = false;
            }


            pipeServer = new PipeServer.Server();
            pipeServer.MessageReceived += new PipeServer.Server.MessageReceivedHandler(pipeServer_MessageReceived);

            if (!pipeServer.Running)
            {
                pipeServer.PipeName = "\\\\.\\pipe\\ObtaLia Pro test manager";
                pipeServer.Start();
            }

            // Days left in the trial. Example: started 2.3 days ago gives Ceiling 3 and 30 - 3 =
            // 27. At 29.5 days the result is 0 and the servers still start; past 30 days it goes
            // negative and the trial counts as expired.
            int period = 30 - (int)Math.Ceiling(DateTime.Now.Subtract(this.startDate).TotalDays);
            if (period >= 0)
            {
                try
                {
                    string[] lines = File.ReadAllLines(Path.Combine("Apache2.2", "conf", "httpd.conf"));
                    foreach (string line in lines)
                    {
                        string l = line.Trim();

                        if (l.StartsWith("Listen"))
                        {
                            string[] parts = l.Split(' ');
                            try
                            {
                                this.nApachePort = int.Parse(parts[1]);
                                break;
                            }
                            catch
                            {
                                break;
                            }
                        }
                    }
                }
                catch { }

                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo("Apache2.2\\bin\\httpd.exe");
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.CreateNoWindow = true;

                    // The child copies this process's environment when it starts, so httpd runs
                    // with an empty PATH. Restoring PATH right after the start keeps later
                    // children (mysqld, the mail server, the browser) on the normal PATH.
                    string path = Environment.GetEnvironmentVariable("path");
                    Environment.SetEnvironmentVariable("path", "");

                    Process proc = Process.Start(psi);

                    Environment.SetEnvironmentVariable("path", path);

                    nApachePID = proc.Id;
                    proc.PriorityClass = ProcessPriorityClass.High;
                    proc.PriorityBoostEnabled = true;
                }
                catch
                {
                    MessageBox.Show("Не удается запустить сервер Apache. Проверьте использование TCP-порта " + nApachePort + " - для успешного запуска сервера Apache этот порт должен быть свободен. Возможно также, что запуску помешала система защиты компьютера.", "ObtaLia Pro test manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.OnExit();
                    // Application.Exit has no message loop to end before Application.Run.
                    Environment.Exit(1);
                    return;
                }

                try
                {
                    // The ini path is absolute and quoted, so an install folder containing spaces
                    // still works.
                    ProcessStartInfo psi = new ProcessStartInfo("MySQL5\\bin\\mysqld.exe", "--defaults-file=\"" + Directory.GetCurrentDirectory() + "\\MySQL5\\my.ini\" --standalone");
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.CreateNoWindow = true;

                    Process proc = Process.Start(psi);

                    nMySQLPID = proc.Id;
                    proc.PriorityClass = ProcessPriorityClass.High;
                    proc.PriorityBoostEnabled = true;
                }
                catch
                {
                    MessageBox.Show("Не удается запустить MySQL-сервер. Возможно, TCP-порт, используемый MySQL-сервером, уже используется другой программой. Возможно также, что запуску помешала система защиты компьютера.", "ObtaLia Pro test manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.OnExit();
                    Environment.Exit(1);
                    return;
                }


                bool smtpPortBusy = false;
                // Binding the port and releasing it at once tests whether the port is free. This
                // runs before the mail server is launched, so the mail server's own listener is
                // not mistaken for a conflict.
                try
                {
                    IPEndPoint listenEndPoint = new IPEndPoint(IPAddress.Any, 25);
                    TcpListener listener = new TcpListener(listenEndPoint);
                    listener.Start();
                    listener.Stop();
                }
                catch (SocketException exp)
                {
                    // Only "address already in use" counts. Other socket errors,
                    // such as a denied bind, are not reported as a busy port.
                    if (exp.SocketErrorCode == SocketError.AddressAlreadyInUse)
                    {
                        smtpPortBusy = true;
                    }
                }

                if (smtpPortBusy)
                {
                    MessageBox.Show("Обнаружено, что порт SMTP уже занят другой программой. Если Вы хотите принимать e-mail сообщения от магазина, на время его работы необходимо отключить программу, занимающую порт SMTP. Рекомендуется отключить данную программу и перезапустить ObtaLia Pro Test Manager.", "ObtaLia Pro Test Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }


                bool pop3PortBusy = false;
                try
                {
                    IPEndPoint listenEndPoint = new IPEndPoint(IPAddress.Any, 110);
                    TcpListener listener = new TcpListener(listenEndPoint);
                    listener.Start();
                    listener.Stop();
                }
                catch (SocketException exp)
                {
                    if (exp.SocketErrorCode == SocketError.AddressAlreadyInUse)
                    {
                        pop3PortBusy = true;
                    }
                }

                if (pop3PortBusy)
                {
                    MessageBox.Show("Обнаружено, что порт POP3 уже занят другой программой. Если Вы хотите принимать e-mail сообщения от магазина, на время его работы необходимо отключить программу, занимающую порт POP3. Рекомендуется отключить данную программу и перезапустить ObtaLia Pro Test Manager.", "ObtaLia Pro Test Manager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }


                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo("cms206\\CourierMS.exe");
                    psi.WindowStyle = ProcessWindowStyle.Hidden;
                    psi.CreateNoWindow = true;

                    Process proc = Process.Start(psi);

                    // Polls until the new process has a main window, which it then hides.
                    // GetProcessById is called again on each pass because MainWindowHandle is
                    // cached on a Process object. If the process exits first, the lookup throws
                    // and the catch below reports the failure.
                    // Under Mono MainWindowHandle is always 0 and user32 is missing: Windows only.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    {
                    do
                    {
                        proc = Process.GetProcessById(proc.Id);
                        System.Threading.Thread.Sleep(1);
                    } while (proc.MainWindowHandle == IntPtr.Zero);

                    // 0 is SW_HIDE.
                    ShowWindow(proc.MainWindowHandle, 0);
                    }

                    nCMSPID = proc.Id;
                }
                catch
                {
                    MessageBox.Show("Не удается запустить POP3-сервер и SMTP-сервер. Возможно, что запуску помешала система защиты компьютера.", "ObtaLia Pro test manager", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.OnExit();
                    Environment.Exit(1);
                    return;
                }

                // The workers start only after all three servers were launched, because both send
                // requests to the Apache port.
                this.shopVersionBgWorker.RunWorkerAsync();
                this.backupBgWorker.RunWorkerAsync();

                // The reminder appears only in the last days, when 0 to 7 days remain.
                if (period < 8)
                {
                    MessageBox.Show("Осталось дней до окончания пробного периода: " + period, "ObtaLia Test Manager", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
            {
                // After expiry no server is started, so the shop pages are disabled and only
                // transfer, help, uninstall and exit remain useful.
                this.toolStripMenuItemOpenCustomerArea.Enabled = false;
                this.toolStripMenuItemOpenAdminArea.Enabled = false;

                if (MessageBox.Show("Время использования пробной версии ObtaLia Pro истекло. Желаете выполнить перенос данных на сервер прямо сейчас?", "ObtaLia Pro Test Manager", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    this.toolStripMenuItemTransfer.PerformClick();
                }
            }
        }

        /// <summary>
        /// The stored PID only counts if it still belongs to this installation's httpd.exe. That
        /// covers a PID reused by another program after httpd exited. Any failure, including access
        /// to MainModule, reads as not running.
        /// </summary>
        private bool checkApache()
        {
            try
            {
                if (nApachePID > 0)
                {
                    Process proc = Process.GetProcessById(nApachePID);
                    // The comparison is case-insensitive, and the expected path is built from the
                    // current directory set in the constructor.
                    if (proc.MainModule.FileName.ToLower() != Path.Combine(Directory.GetCurrentDirectory(), "Apache2.2", "bin", "httpd.exe").ToLower())
                        throw new Exception();
                }
                else
                    throw new Exception();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool checkMySQL()
        {
            try
            {
                if (nMySQLPID > 0)
                {
                    Process proc = Process.GetProcessById(nMySQLPID);
                    if (proc.MainModule.FileName.ToLower() != Path.Combine(Directory.GetCurrentDirectory(), "MySQL5", "bin", "mysqld.exe").ToLower())
                        throw new Exception();
                }
                else
                    throw new Exception();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool checkServers()
        {
            if (!checkApache())
            {
                MessageBox.Show("Apache не запущен. Попробуйте перезапустить программу.");
                return false;
            }

            if (!checkMySQL())
            {
                MessageBox.Show("MySQL не запущен. Попробуйте перезапустить программу.");
                return false;
            }

            return true;
        }

        private void OnExit()
        {
            // Processes are matched by full executable path, case-insensitively, so same-named
            // processes from other locations are left running. A process whose module path cannot
            // be read throws and is skipped.
            Process[] processes = Process.GetProcessesByName("httpd");
            foreach (Process p in processes)
            {
                try
                {
                    if (p.MainModule.FileName.ToLower() == Path.Combine(Application.StartupPath, "Apache2.2", "bin", "httpd.exe").ToLower())
                    {
                        p.Kill();
                    }
                }
                catch
                {
                }
            }

            processes = Process.GetProcessesByName("mysqld");
            foreach (Process p in processes)
            {
                try
                {
                    if (p.MainModule.FileName.ToLower() == Path.Combine(Application.StartupPath, "MySQL5", "bin", "mysqld.exe").ToLower())
                    {
                        p.Kill();
                    }
                }
                catch
                {
                }
            }

            processes = Process.GetProcessesByName("CourierMS");
            foreach (Process p in processes)
            {
                try
                {
                    if (p.MainModule.FileName.ToLower() == Path.Combine(Application.StartupPath, "cms206", "CourierMS.exe").ToLower())
                    {
                        p.Kill();
                    }
                }
                catch { }
            }

            // Every file and folder under the program directory is removed. Items still in use
            // fail silently, including the running executable, which the batch script from
            // deleteSelf removes later.
            if (this.bUninstall)
            {
                string[] dirs = Directory.GetDirectories(Application.StartupPath);
                foreach (string dir in dirs)
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch { }
                }

                string[] files = Directory.GetFiles(Application.StartupPath);
                foreach (string file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch { }
                }
                
                try 
                { 
                    File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ObtaLia Pro - локальная пробная версия.lnk"));
                }
                catch { }


                string pathToSendmail = "C:\\Tmp";

                try
                {
                    Directory.Delete(Path.Combine(pathToSendmail, "sendmail"), true);
                }
                catch { }

                if (Directory.Exists(pathToSendmail)
                    && Directory.GetFileSystemEntries(pathToSendmail).Length == 0      // удаляем папку Tmp на диске C: если она пуста
                    && ((new DirectoryInfo(pathToSendmail).Attributes & FileAttributes.Hidden) > 0))  // и является скрытой
                {
                    try
                    {
                        Directory.Delete(pathToSendmail);
                    }
                    catch { }
                }


                // The script is launched before the message box below. It loops until the user
                // dismisses the box and the process exits. The script is for cmd.exe: on other
                // systems the loop above has already deleted the running executable.
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                    this.deleteSelf();

                MessageBox.Show("Программа успешно удалена", "Удаление", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);

                // Mono's Application.Exit from this worker thread leaves the modal UninstallForm's loop running.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    Environment.Exit(0);
            }

            Application.Exit();
        }

        private void deleteSelf()
        {
            string exePath = Application.ExecutablePath;
            string appDir = Application.StartupPath;

            // The script repeats del and rd until the executable is gone, so it keeps retrying
            // while this process still holds its file open. It then deletes itself through %0.
            string cmd = "@echo off" + Environment.NewLine + ":dele" + Environment.NewLine + "del \"" + exePath + "\"" + Environment.NewLine + "rd \"" + appDir + "\" /S /Q" + Environment.NewLine + "if exist \"" + exePath + "\" GOTO dele" + Environment.NewLine + "del %0";

            string fileName = Path.GetRandomFileName() + ".bat";
            string path = Path.Combine(Environment.GetEnvironmentVariable("TMP"), fileName);

            using (StreamWriter sw = new StreamWriter(path))
            {
                sw.Write(cmd);
            }


            using (Process scriptProc = new Process())
            {
                scriptProc.StartInfo.FileName = path;
                scriptProc.StartInfo.CreateNoWindow = true;
                scriptProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                scriptProc.StartInfo.UseShellExecute = true;
                scriptProc.Start();
                scriptProc.PriorityClass = ProcessPriorityClass.Normal;
            }
        }

        /// <summary>
        /// Only "Quit" is acted on. The reply is sent before OnExit so the sender receives it
        /// before the process ends.
        /// </summary>
        private void pipeServer_MessageReceived(PipeServer.Server.Client client, String message)
        {
            if (message == "Quit")
            {
                pipeServer.SendMessage("OK");
                this.OnExit();
            }
        }

        /// <summary>
        /// The form starts off-screen at -1000,-1000 so its first activation does not flash. It is
        /// hidden once, then centred for any later Show.
        /// </summary>
        private void MainForm_Activated(object sender, System.EventArgs e)
        {
            if (this.bFirstTimeShow)
            {
                this.Visible = false;
                this.bFirstTimeShow = false;

                Rectangle r = Screen.GetBounds(this.Bounds);
                this.Location = new Point((r.Width - this.Size.Width) / 2, (r.Height - this.Size.Height) / 2);
            }
        }

        private void notifyIcon_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A left click opens the same context menu as a right click, through NotifyIcon's
                // non-public ShowContextMenu method called by reflection.
                System.Reflection.MethodInfo mi = typeof(NotifyIcon).GetMethod("ShowContextMenu", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                // Mono's NotifyIcon has no such method: the menu is shown where the right click shows it.
                if (mi != null)
                    mi.Invoke(this.notifyIcon, null);
                else
                    this.contextMenuStrip.Show(Control.MousePosition, ToolStripDropDownDirection.AboveLeft);
            }
        }

        private void toolStripMenuItemOpenCustomerArea_Click(object sender, System.EventArgs e)
        {
            if (!this.checkServers())
                return;

            // The port comes from httpd.conf, or 1234 when no Listen line could be parsed.
            ProcessStartInfo psi = new ProcessStartInfo("http://localhost:"+this.nApachePort);
            psi.WindowStyle = ProcessWindowStyle.Maximized;
            // Mono can't open an address through the shell: xdg-open hands it to the desktop's browser.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                psi = new ProcessStartInfo("xdg-open", psi.FileName);
            Process.Start(psi);
        }

        private void toolStripMenuItemOpenAdminArea_Click(object sender, System.EventArgs e)
        {
            if (!this.checkServers())
                return;

            ProcessStartInfo psi = new ProcessStartInfo("http://localhost:" + this.nApachePort + "/admin/");
            psi.WindowStyle = ProcessWindowStyle.Maximized;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                psi = new ProcessStartInfo("xdg-open", psi.FileName);
            Process.Start(psi);
        }

        private void toolStripMenuItemHelp_Click(object sender, System.EventArgs e)
        {
            HelpForm form = new HelpForm();
            form.ShowDialog();
        }

        private void toolStripMenuItemShopVersion_Click(object sender, System.EventArgs e)
        {
            string shopVersion = "";

            try
            {
                // This reads the value that shopVersionBgWorker caches. The menu does not query
                // the server itself.
                using (XmlTextReader reader = new XmlTextReader("settings.xml"))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "ShopVersion")
                            {
                                shopVersion = reader.ReadElementContentAsString();
                                break;
                            }
                        }
                    }
                    reader.Close();
                }
            }
            catch { }

            // Empty means the file, the element or the parse was missing.
            if (shopVersion.Length == 0)
            {
                MessageBox.Show("Версия магазина неизвестна.", "Версия ObtaLia Pro", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(shopVersion, "Версия ObtaLia Pro", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void toolStripMenuItemTransfer_Click(object sender, System.EventArgs e)
        {
            // The backup loop reads transForm from another thread to detect an open transfer, so
            // it is reset to null once the dialog closes.
            this.transForm = new TransForm();
            // Without the local version or backup the constructor has closed, and so disposed, it.
            if (!this.transForm.IsDisposed)
                this.transForm.ShowDialog();
            this.transForm = null;
        }

        private void toolStripMenuItemUninstall_Click(object sender, System.EventArgs e)
        {
            if (MessageBox.Show("Вы действительно хотите удалить программу?", "Удаление", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The review form is shown only if the host answers a ping within 100 ms in one of
                // three tries. Any failure skips straight to uninstalling.
                Ping ping = new Ping();
                try
                {
                    bool pingSuccess = false;
                    for (int i = 0; i < 3; i++)
                    {
                        PingReply reply = ping.Send("vendor.example", 100);
                        if (reply.Status == IPStatus.Success)
                        {
                            pingSuccess = true;
                            break;
                        }
                    }

                    if (!pingSuccess)
                        throw new Exception();


                    ReviewForm reviewForm = new ReviewForm();
                    reviewForm.ShowDialog();
                }
                catch { }
                ping.Dispose();

                // The worker runs OnExit in uninstall mode while the modal dialog below stays on
                // screen.
                this.uninstallbgWorker.RunWorkerAsync();

                UninstallForm uninstallForm = new UninstallForm();
                uninstallForm.ShowDialog();
            }
        }

        private void toolStripMenuItemExit_Click(object sender, System.EventArgs e)
        {
            this.OnExit();
        }

        /// <summary>
        /// Closing by the user only hides the form. Application.Exit and system shutdown still
        /// close it.
        /// </summary>
        private void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }

        private void shopVersionBgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                HttpWebRequest http = (HttpWebRequest)HttpWebRequest.Create("http://localhost:"+this.nApachePort+"/?get_version");
                http.Credentials = CredentialCache.DefaultCredentials;

                HttpWebResponse httpResp = (HttpWebResponse)http.GetResponse();
                StreamReader sr = new StreamReader(httpResp.GetResponseStream(), Encoding.UTF8);
                String resp = sr.ReadToEnd();
                sr.Close();
                httpResp.Close();

                // Takes the first "v" followed by a dotted number. "v3.2.1" gives "3.2.1" and
                // "v10.4" gives "10.4". No match leaves settings.xml untouched.
                System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(resp, "v([0-9]+\\.[0-9]+(\\.[0-9]+)?(\\.[0-9]+)?)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                string shopVersion = match.Groups[1].Value;

                if (shopVersion.Length > 0)
                {
                    XmlDocument xd = new XmlDocument();
                    XmlNode root = null;
                    try
                    {
                        xd.Load("settings.xml");
                        // If the file loads but has no Settings element, root stays null, and the
                        // outer catch drops the update.
                        for (int i = 0; i < xd.ChildNodes.Count; i++)
                        {
                            if (xd.ChildNodes[i].Name == "Settings")
                            {
                                root = xd.ChildNodes[i];
                            }
                        }
                    }
                    catch
                    {
                        // A missing or unparsable settings.xml is replaced by a fresh document
                        // holding only an empty Settings element.
                        xd.AppendChild(xd.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                        root = xd.AppendChild(xd.CreateNode(XmlNodeType.Element, "Settings", ""));
                    }

                    bool bFound = false;
                    // Every ShopVersion element is updated, not only the first.
                    for (int i = 0; i < root.ChildNodes.Count; i++)
                    {
                        if (root.ChildNodes[i].Name == "ShopVersion")
                        {
                            root.ChildNodes[i].InnerText = shopVersion;
                            bFound = true;
                        }
                    }

                    if (!bFound)
                    {
                        var el = xd.CreateNode(XmlNodeType.Element, "ShopVersion", "");
                        el.InnerText = shopVersion;
                        root.AppendChild(el);
                    }

                    xd.Save("settings.xml");
                }
            }
            catch { }
        }

        private void backupBgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // On the first run, help opens 5 seconds after start. The loop then runs for the life
            // of the process.
            System.Threading.Thread.Sleep(5000);

            if (this.bFirstTimeStart)
                this.toolStripMenuItemHelp.PerformClick();

            while (true)
            {
                // A backup cycle is skipped while the transfer dialog is open. transForm is
                // non-null only for the lifetime of that dialog.
                if (this.transForm == null)
                {
                    string backupFilename = "";
                    string adminEmail = "admin@localhost.ru";
                    string adminPwd = "admin";

                    try
                    {
                        using (XmlTextReader reader = new XmlTextReader("settings.xml"))
                        {
                            while (reader.Read())
                            {
                                if (reader.NodeType == XmlNodeType.Element)
                                {
                                    // Values missing from settings.xml keep the defaults above. If
                                    // an element repeats, the last occurrence wins.
                                    if (reader.Name == "AdminEMail")
                                    {
                                        adminEmail = reader.ReadElementContentAsString();
                                    }
                                    if (reader.Name == "AdminPwd")
                                    {
                                        adminPwd = reader.ReadElementContentAsString();
                                    }
                                }
                            }
                            reader.Close();
                        }
                    }
                    catch { }

                    try
                    {
                        HttpWebRequest http = (HttpWebRequest)HttpWebRequest.Create("http://localhost:" + this.nApachePort + "/admin/modules/db_backup/extern.php?act=backup&email=" + Uri.EscapeDataString(adminEmail ?? "") + "&password=" + Uri.EscapeDataString(adminPwd ?? ""));
                        http.Credentials = CredentialCache.DefaultCredentials;

                        HttpWebResponse httpResp = (HttpWebResponse)http.GetResponse();
                        StreamReader sr = new StreamReader(httpResp.GetResponseStream(), Encoding.UTF8);
                        string resp = sr.ReadToEnd();
                        sr.Close();
                        httpResp.Close();

                        // Rejected credentials make no backup this cycle. Credentials entered in
                        // the dialog are saved below and used on the next cycle, ten minutes
                        // later.
                        if (resp.ToLower().Contains("access denied"))
                        {
                            AdminDataForm adminForm = new AdminDataForm();
                            if (adminForm.ShowDialog() == DialogResult.OK)
                            {
                                adminEmail = adminForm.AdminEMail;
                                adminPwd = adminForm.AdminPwd;
                            }
                        }
                        else
                        {
                            // "OK:backup_x.zip" yields "backup_x.zip". Without a match the name is
                            // empty, and the stored name and old file are left alone.
                            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(resp, "OK:(backup_(.+)\\.zip)");
                            backupFilename = match.Groups[1].Value;
                        }
                    }
                    catch { }

                    try
                    {
                        XmlDocument xd = new XmlDocument();
                        XmlNode root = null;
                        try
                        {
                            xd.Load("settings.xml");
                            for (int i = 0; i < xd.ChildNodes.Count; i++)
                            {
                                if (xd.ChildNodes[i].Name == "Settings")
                                {
                                    root = xd.ChildNodes[i];
                                }
                            }
                        }
                        catch
                        {
                            xd.AppendChild(xd.CreateXmlDeclaration("1.0", "utf-8", "yes"));
                            root = xd.AppendChild(xd.CreateNode(XmlNodeType.Element, "Settings", ""));
                        }

                        string currentBackupFilename = "";

                        bool bFound = false;
                        // Only the most recent backup is kept. When a new name arrives and one was
                        // recorded, the old file in Shop\backups is deleted, and only the first
                        // BackupFilename element is considered.
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            if (root.ChildNodes[i].Name == "BackupFilename")
                            {
                                currentBackupFilename = root.ChildNodes[i].InnerText;
                                if (backupFilename.Length > 0)
                                {
                                    root.ChildNodes[i].InnerText = backupFilename;
                                }
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            if (backupFilename.Length > 0)
                            {
                                var el = xd.CreateNode(XmlNodeType.Element, "BackupFilename", "");
                                el.InnerText = backupFilename;
                                root.AppendChild(el);
                            }
                        }
                        else
                        {
                            if (currentBackupFilename.Length > 0 && backupFilename.Length > 0)
                            {
                                try
                                {
                                    File.Delete(Path.Combine("Shop", "backups", currentBackupFilename));
                                }
                                catch { }
                            }
                        }

                        // The credentials are written back every cycle, whether they are the
                        // defaults, values from the file, or values from the dialog.
                        bFound = false;
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            if (root.ChildNodes[i].Name == "AdminEMail")
                            {
                                root.ChildNodes[i].InnerText = adminEmail;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            var el = xd.CreateNode(XmlNodeType.Element, "AdminEMail", "");
                            el.InnerText = adminEmail;
                            root.AppendChild(el);
                        }

                        bFound = false;
                        for (int i = 0; i < root.ChildNodes.Count; i++)
                        {
                            if (root.ChildNodes[i].Name == "AdminPwd")
                            {
                                root.ChildNodes[i].InnerText = adminPwd;
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            var el = xd.CreateNode(XmlNodeType.Element, "AdminPwd", "");
                            el.InnerText = adminPwd;
                            root.AppendChild(el);
                        }

                        xd.Save("settings.xml");
                    }
                    catch { }
                }

                // 10 * 60000 ms is 10 minutes between backups.
                System.Threading.Thread.Sleep(10 * 60000);
            }
        }

        private void uninstallbgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The flag must be set before OnExit, which deletes files only when it is true.
            this.bUninstall = true;
            this.OnExit();
        }
    }
}
