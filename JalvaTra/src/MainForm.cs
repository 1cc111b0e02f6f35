using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using IWshRuntimeLibrary;
using JalvaTra.Properties;

namespace JalvaTra {
    public partial class MainForm : Form {
        /// <summary>
        /// Set when an install run ends, whether it succeeded or not. This stops the spinner loop
        /// and lets the form close without asking.
        /// </summary>
        private bool bInstallCompleted;

        public MainForm() {
            InitializeComponent();
        }

        // Удаление предудущей версии

        private bool DeletePrev(int nManagerPID) {

            // Removes the previous copy. With a PID above zero, the running manager is asked to
            // quit over its pipe, and the folder of its executable is deleted rather than the
            // chosen folder.
            String installPath = textBoxInstallDir.Text;

            if (nManagerPID > 0) {
                Process p;
                try {
                    p = Process.GetProcessById(nManagerPID);
                    installPath = Path.GetDirectoryName(p.MainModule.FileName);
                }
                catch {
                    // The manager quit while the question was open, so its folder is unknown.
                    return false;
                }

                PipeClient.Client pipeClient = new PipeClient.Client();
                pipeClient.PipeName = @"\\.\pipe\ObtaLia Pro test manager";
                pipeClient.Connect();

                if (pipeClient.Connected) {
                    Boolean bMessageSent = false;
                    // Up to three send attempts are made; a failed send retries, and the first
                    // success leaves the loop.
                    for (Int32 i = 0; i < 3; i++) {
                        try {
                            pipeClient.SendMessage("Quit");
                            bMessageSent = true;
                        }
                        catch {
                            continue;
                        }
                        break;
                    }
                    // If Quit can't be delivered, nothing is deleted and the caller reports
                    // failure.
                    if (!bMessageSent) {
                        p.Close();
                        return false;
                    }
                }
                else {
                    p.Close();
                    return false;
                }

                // Blocks with no timeout until the manager exits, because the folder holding its
                // executable can't be removed while it runs.
                p.WaitForExit();
                p.Close();
            }

            try {
                Directory.Delete(installPath, true);
            }
            catch {
                // If Delete throws, the result is still success when the folder is left empty.
                return Directory.GetFileSystemEntries(installPath).Length == 0;
            }
            return true;
        }

        // Нажатие кнопки "Обзор"

        private void buttonBrowse_Click(object sender, EventArgs e) {
            if (installFolderBrowserDialog.ShowDialog(this) == DialogResult.OK) {
                textBoxInstallDir.Text = installFolderBrowserDialog.SelectedPath;
            }
        }

        // Нажатие кнопки "Установить"

        private void buttonInstall_Click(object sender, EventArgs e) {
            // RunWorkerAsync throws on a busy worker, so a click before the worker has disabled the
            // button, as the second of a quick double click, is ignored.
            if (buttonInstall.Enabled && !installBgWorker.IsBusy) {
                installBgWorker.RunWorkerAsync();
            }
        }

        // Клик по ссылке

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // The label text is itself the address that gets opened.
            // Mono can't open an address through the shell, and Windows' shell reads "www." as a web address.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                Process.Start("xdg-open", "http://" + linkLabel.Text);
            else
                Process.Start(linkLabel.Text);
        }

        // Закрытие формы

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e) {
            // Only a user close before completion asks for confirmation.
            if (!bInstallCompleted && e.CloseReason == CloseReason.UserClosing) {
                if (MessageBox.Show(this, "Вы действительно хотите прервать процесс установки?", "Установка ObtaLia Pro", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
                    e.Cancel = true;
                }
            }
        }

        // Основная рабочая функция

        private void installBgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            // Each stage runs only while this holds. The first failed or declined stage skips all
            // later ones after showing its own message.
            Boolean bContinue = true;

            // Reset before the spinner starts, which stops at once while it is set.
            bInstallCompleted = false;
            try {
                // The spinner worker may still be busy from an earlier run, so its exception is
                // ignored.
                progressBgWorker.RunWorkerAsync();
            }
            catch { }

            // This runs on a pool thread: controls are changed and message boxes shown on the
            // form's thread, through Invoke.
            this.Invoke((MethodInvoker)delegate {
                buttonInstall.Enabled = false;
                buttonBrowse.Enabled = false;
                textBoxInstallDir.Enabled = false;
                // The bar's Maximum is 5, and each of the five stages below adds one.
                progressBar.Value = 0;
                labelStatus.Text = "Проверка наличия предыдущей версии...";
            });

            // Проверка наличия предыдущей версии программы

            Int32 nManagerPID = 0;
            // Both the process name and the file description must match, so other programs named
            // Manager are skipped. Reading MainModule can throw for some processes, and a null
            // description also throws; the empty catch skips those.
            Process[] procs = Process.GetProcessesByName("Manager");
            foreach (Process p in procs) {
                try {
                    if (p.MainModule.FileVersionInfo.FileDescription.ToLower() == "obtalia pro test manager") {
                        nManagerPID = p.Id;
                        break;
                    }
                }
                catch { }
            }
            // A running manager is removed from its own folder, which can differ from the chosen
            // one.
            if (nManagerPID > 0) {
                if ((DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show(this, "Программа уже установлена. Хотите установить заново, удалив предыдущую версию?", "Установка", MessageBoxButtons.YesNo, MessageBoxIcon.Question))) == DialogResult.Yes) {
                    this.Invoke((MethodInvoker)(() => labelStatus.Text = "Удаление предыдущей версии..."));
                    if (!DeletePrev(nManagerPID)) {
                        this.Invoke((MethodInvoker)delegate {
                            labelStatus.Text = "Не удается удалить предыдущую версию";
                            MessageBox.Show(this, labelStatus.Text, "Установка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        });
                        bContinue = false;
                    }
                }
                else {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Все готово к установке";
                        MessageBox.Show(this, "Во избежание конфликта версий закройте текущую уже установленную программу и запустите процесс установки еще раз.", "Установка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    });
                    bContinue = false;
                }
            }

            // This covers a copy whose manager isn't running or leftovers in the chosen folder.
            // DeletePrev(0) deletes the chosen folder itself.
            if (bContinue && Directory.Exists(textBoxInstallDir.Text) && 
                Directory.GetFileSystemEntries(textBoxInstallDir.Text).Length > 0) {

                if ((DialogResult)this.Invoke(new Func<DialogResult>(() => MessageBox.Show(this, "Директория программы уже существует и не пуста. Возможно, программа уже устанавливалась ранее. Желаете удалить старую версию перед продолжением установки?", "Установка", MessageBoxButtons.YesNo, MessageBoxIcon.Question))) == DialogResult.Yes) {
                    this.Invoke((MethodInvoker)(() => labelStatus.Text = "Удаление предыдущей версии..."));
                    if (!DeletePrev(0)) {
                        this.Invoke((MethodInvoker)delegate {
                            labelStatus.Text = "Не удается удалить предыдущую версию";
                            MessageBox.Show(this, labelStatus.Text, "Установка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        });
                        bContinue = false;
                    }
                }
                else {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Все готово к установке";
                        MessageBox.Show(this, "Чтобы не установить программу поверх предыдущей версии, выберите другую директорию для установки.", "Установка", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    });
                    bContinue = false;
                }
            }

            // Создание директории

            if (bContinue) {
                try {
                    this.Invoke((MethodInvoker)(() => labelStatus.Text = "Создание директории установки..."));
                    Directory.CreateDirectory(textBoxInstallDir.Text);
                    this.Invoke((MethodInvoker)(() => progressBar.Increment(1)));
                }
                catch {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Не удается создать указанную директорию";
                        MessageBox.Show(this, "Не удается создать указанную директорию. Возможно, помешала система защиты на Вашем компьютере. Разрешите установщику создавать директории. Если причина не в этом, попробуйте указать другую директорию.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    bContinue = false;
                }
            }

            // Распаковывание файлов

            if (bContinue) {
                try {
                    this.Invoke((MethodInvoker)(() => labelStatus.Text = "Распаковывание файлов..."));
                    // The archive, the unpacker and the manager come from embedded resources. Only
                    // Manager.exe stays after extraction.
                    String archivePath = Path.Combine(textBoxInstallDir.Text, "archive.rar");
                    String unrarPath = Path.Combine(textBoxInstallDir.Text, "UnRAR.exe");
                    String managerPath = Path.Combine(textBoxInstallDir.Text, "Manager.exe");

                    File.WriteAllBytes(archivePath, global::JalvaTra.Properties.Resources.archive);
                    File.WriteAllBytes(unrarPath, global::JalvaTra.Properties.Resources.UnRAR);
                    File.WriteAllBytes(managerPath, global::JalvaTra.Properties.Resources.Manager);

                    // x extracts with full paths and -o+ overwrites without prompting. The path is
                    // quoted because the folder may contain spaces, as the default under Program
                    // Files does.
                    ProcessStartInfo unrarStartInfo = new ProcessStartInfo(unrarPath, @"x -o+ """ + archivePath + @"""");
                    unrarStartInfo.WindowStyle = ProcessWindowStyle.Hidden; // Для скрытия консольного окна Windows ниже XP
                    unrarStartInfo.CreateNoWindow = true; // Скрытие консольного окна Windows для XP и выше
                    // Extraction lands in the working directory, which is the install folder.
                    unrarStartInfo.WorkingDirectory = textBoxInstallDir.Text;
                    Process unrarProc = Process.Start(unrarStartInfo);
                    unrarProc.WaitForExit();
                    Int32 nUnrarExitCode = unrarProc.ExitCode;
                    unrarProc.Close();

                    // Cleanup runs before the exit code is checked, so the temporary files go even
                    // when extraction failed; cleanup errors are ignored.
                    try {
                        File.Delete(archivePath);
                        File.Delete(unrarPath);
                    }
                    catch { }

                    // Any nonzero unpacker exit code becomes the unpack-stage error.
                    if (nUnrarExitCode != 0) {
                        throw new Exception();
                    }

                    String tmpDir = @"C:\Tmp";
                    if (!Directory.Exists(tmpDir)) {
                        Directory.CreateDirectory(tmpDir).Attributes = FileAttributes.Hidden;
                    }

                    try {
                        // Directory.Move throws IOException if the target already exists or the
                        // source is missing. That exception is ignored and the unpacked folder
                        // stays where it is.
                        Directory.Move(Path.Combine(textBoxInstallDir.Text, "sendmail"), Path.Combine(tmpDir, "sendmail"));
                    }
                    catch (IOException) { }

                    this.Invoke((MethodInvoker)(() => progressBar.Increment(1)));
                }
                catch {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Не удается распаковать файлы";
                        MessageBox.Show(this, "Не удается распаковать файлы. Возможно, помешала система защиты на Вашем компьютере. Разрешите установщику запускать программы. Если причина не в этом, попробуйте выбрать другую директорию для установки.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    bContinue = false;
                }
            }

            // Настройка необходимых путей и портов

            if (bContinue) {
                try {
                    this.Invoke((MethodInvoker)(() => labelStatus.Text = "Настройка путей и портов..."));

                    // The config files get forward slashes, so C:\Shop becomes C:/Shop.
                    String installPath = textBoxInstallDir.Text.Replace('\\', '/');

                    // These are the starting ports. Each one is raised by one until a listener can
                    // bind it; if 1234 is taken, 1235 is tried.
                    Int32 nHttpPort = 1234;
                    Int32 nMySqlPort = 54321;

                    // Выбор незанятого порта для HTTP

                    while (true) {
                        TcpListener httpTcpListener = null;
                        Boolean bAddrInUse = false;
                        try {
                            IPEndPoint httpIPEndPoint = new IPEndPoint(IPAddress.Any, nHttpPort);
                            httpTcpListener = new TcpListener(httpIPEndPoint);
                            httpTcpListener.Start();
                        }
                        catch (SocketException sex) {
                            // Only an address in use moves to the next port. Any other socket error
                            // ends the search and keeps the current port.
                            if (sex.SocketErrorCode == SocketError.AddressAlreadyInUse) {
                                bAddrInUse = true;
                                nHttpPort++;
                            }
                        }
                        // The probe listener is stopped at once so the server can bind that port
                        // later.
                        if (httpTcpListener != null) {
                            httpTcpListener.Stop();
                            httpTcpListener = null;
                        }
                        if (!bAddrInUse) {
                            break;
                        }
                    }

                    // Выбор незанятого порта для MySQL

                    while (true) {
                        TcpListener mysqlTcpListener = null;
                        Boolean bAddrInUse = false;
                        try {
                            IPEndPoint mysqlIPEndPoint = new IPEndPoint(IPAddress.Any, nMySqlPort);
                            mysqlTcpListener = new TcpListener(mysqlIPEndPoint);
                            mysqlTcpListener.Start();
                        }
                        catch (SocketException sex) {
                            if (sex.SocketErrorCode == SocketError.AddressAlreadyInUse) {
                                bAddrInUse = true;
                                nMySqlPort++;
                            }
                        }
                        if (mysqlTcpListener != null) {
                            mysqlTcpListener.Stop();
                            mysqlTcpListener = null;
                        }
                        if (!bAddrInUse) {
                            break;
                        }
                    }

                    String httpConfPath = Path.Combine(textBoxInstallDir.Text, "Apache2.2", "conf", "httpd.conf");
                    String phpIniPath = Path.Combine(textBoxInstallDir.Text, "php5", "php.ini");
                    String mysqlConfPath = Path.Combine(textBoxInstallDir.Text, "MySQL5", "my.ini");
                    String defsPath = Path.Combine(textBoxInstallDir.Text, "Shop", "includes", "defs.php");

                    String httpConf = File.ReadAllText(httpConfPath);
                    // Placeholders are replaced as plain text; a file without them is written back
                    // unchanged.
                    httpConf = httpConf.Replace("[INSTALL_PATH]", installPath);
                    httpConf = httpConf.Replace("[HTTP_PORT]", nHttpPort.ToString());
                    File.WriteAllText(httpConfPath, httpConf);

                    String phpIni = File.ReadAllText(phpIniPath);
                    phpIni = phpIni.Replace("[INSTALL_PATH]", installPath);
                    File.WriteAllText(phpIniPath, phpIni);

                    String mysqlConf = File.ReadAllText(mysqlConfPath);
                    mysqlConf = mysqlConf.Replace("[INSTALL_PATH]", installPath);
                    mysqlConf = mysqlConf.Replace("[MYSQL_PORT]", nMySqlPort.ToString());
                    File.WriteAllText(mysqlConfPath, mysqlConf);

                    // Every line containing DB_HOST is replaced whole by a define for localhost
                    // and the chosen port, such as 'localhost:54321'. Other lines are kept as they
                    // are.
                    String[] strDefs = File.ReadAllLines(defsPath);
                    List<String> listDefs = new List<String>();
                    foreach (String strDef in strDefs) {
                        String strEdited = strDef;
                        if (strDef.Contains("DB_HOST")) {
                            strEdited = "\tdefine('DB_HOST', 'localhost:" + nMySqlPort + "');";
                        }
                        listDefs.Add(strEdited);
                    }
                    File.WriteAllLines(defsPath, listDefs.ToArray());

                    this.Invoke((MethodInvoker)(() => progressBar.Increment(1)));
                }
                catch {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Не удается произвести необходимые настройки";
                        MessageBox.Show(this, "Не удается произвести необходимые настройки. Возможно, помешала система защиты на Вашем компьютере. Разрешите установщику доступ к файлам.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    bContinue = false;
                }
            }

            // Создание ярлыка

            if (bContinue) {
                // A failed shortcut is only reported. The install goes on and the step still
                // counts on the bar.
                this.Invoke((MethodInvoker)(() => labelStatus.Text = "Создание ярлыка на рабочем столе..."));
                try {
                    Object shDesktop = "Desktop";
                    WshShell shell = new WshShell();
                    String shortcutPath = Path.Combine((String)shell.SpecialFolders.Item(ref shDesktop), "ObtaLia Pro - локальная пробная версия.lnk");
                    IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(shortcutPath);
                    shortcut.Description = "Ярлык для ObtaLia Test Manager";
                    shortcut.TargetPath = Path.Combine(textBoxInstallDir.Text, "Manager.exe");
                    shortcut.Save();
                }
                catch {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Не удается создать ярлык";
                        MessageBox.Show(this, "Не удается создать ярлык на рабочем столе. Возможно, помешала система защиты на Вашем компьютере.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                }
                this.Invoke((MethodInvoker)(() => progressBar.Increment(1)));
            }

            // Запуск 

            if (bContinue) {
                this.Invoke((MethodInvoker)(() => labelStatus.Text = "Запуск программы-менеджера..."));
                try {
                    Process.Start(Path.Combine(textBoxInstallDir.Text, "Manager.exe"));
                    this.Invoke((MethodInvoker)(() => progressBar.Increment(1)));
                }
                catch {
                    this.Invoke((MethodInvoker)delegate {
                        labelStatus.Text = "Не удается запустить программу-менеджер";
                        MessageBox.Show(this, "Не удается запустить программу-менеджер. Возможно, помешала система защиты на Вашем компьютере. Разрешите установщику запуск программ.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    });
                    bContinue = false;
                }
            }

            // Установка завершена

            if (bContinue) {
                // This is set before Close so FormClosing doesn't ask for confirmation.
                bInstallCompleted = true;
                this.Invoke((MethodInvoker)delegate {
                    labelStatus.Text = "Установка завершена";
                    MessageBox.Show(this, "Установка успешно завершена. Запущена программа поддержки работы магазина, управлять которой Вы можете с помощью значка на панели задач. На рабочем столе создан ярлык для запуска этой программы. Удалить программу можно с помощью соответствующего пункта меню значка на панели задач.", "Установка", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                });
                // The form is closed: nothing below is left to re-enable.
                return;
            }

            // Reached after a failure, which stops the spinner and lets the form close without a
            // prompt.
            bInstallCompleted = true;

            // Re-enabled so the user can pick another folder and try again.
            this.Invoke((MethodInvoker)delegate {
                buttonInstall.Enabled = true;
                buttonBrowse.Enabled = true;
                textBoxInstallDir.Enabled = true;
            });
        }

        // Основная рабочая функция для индикатора процесса в подписи

        private void progressBgWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {
            // Cycles through the four characters every half second until the install flag is set;
            // the index wraps from 3 back to 0.
            String strProgress = @"/-\|";
            Int32 idxProgress = 0;
            while (!bInstallCompleted) {
                this.Invoke((MethodInvoker)(() => this.labelProgress.Text = strProgress[idxProgress].ToString()));
                idxProgress++;
                if (idxProgress > 3) {
                    idxProgress = 0;
                }
                System.Threading.Thread.Sleep(500);
            }
            this.Invoke((MethodInvoker)(() => this.labelProgress.Text = ""));
        }
    }
}
