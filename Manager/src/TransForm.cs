/*
 * Runs a Windows Forms dialog that copies a local shop's backup file to a remote shop over FTP,
 * then asks the remote shop to import it through HTTP requests to its backup module. The
 * constructor reads the local version and the backup file name from settings.xml. It closes the
 * form if either is missing. The button asks for confirmation and starts the background worker,
 * which runs the stages in turn: input checks, FTP connect, version match, an admin check that
 * also returns the server root path, finding the shop directory on FTP, write-permission probes,
 * upload and a stepwise import. Every stage after the FTP connect runs only while the shared error
 * list is empty. UI changes go through Invoke, and all collected errors are shown together at the
 * end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace Manager
{
    public partial class TransForm : Form
    {
        /// <summary>
        /// Read from the ShopVersion element of settings.xml. It stays empty when the file or
        /// element is missing, which makes the constructor close the form. Otherwise it must equal
        /// the remote shop's version string exactly.
        /// </summary>
        private string localShopVersion = "";
        /// <summary>
        /// File name relative to Shop/backups. The same name is used as the remote FTP upload name
        /// and as the filename passed to the restore request.
        /// </summary>
        private string backupFilename = "";
        /// <summary>
        /// Filled from the text between OK:!! and !! in the check_admin response. Its trailing path
        /// segments are the candidates tried when searching for the shop directory on FTP.
        /// </summary>
        private string remoteShopRootDir = "";   //Путь к корневой директории удаленного магазина на сервере
        /// <summary>
        /// Either "/" when crc32.dat is found in the FTP start directory, or the first suffix of
        /// the root path where it is found. It stays empty when the search fails.
        /// </summary>
        private string remoteShopFTPDir = "";    //Путь к корневой директории удаленного магазина от корня доступного для записи FTP

        /// <summary>
        /// Loads the settings before the form is shown. When the version is missing, or the backup
        /// file name is empty or the file does not exist, an error box is shown and Close is called
        /// from the constructor.
        /// </summary>
        public TransForm()
        {
            InitializeComponent();

            // Определение версии локального магазина и имени файла резервной копии
            try
            {
                // settings.xml and the Shop/backups path below are resolved against the current
                // working directory. Any read or parse failure is swallowed by the empty catch,
                // leaving the fields empty so the checks after the block report it.
                using (XmlTextReader reader = new XmlTextReader("settings.xml"))
                {
                    // Чтение параметров
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            // Версия локального магазина
                            if (reader.Name == "ShopVersion")
                            {
                                // If the element occurs more than once, the later occurrence
                                // overwrites this value.
                                this.localShopVersion = reader.ReadElementContentAsString();
                            }

                            // Имя файла резервной копии
                            if (reader.Name == "BackupFilename")
                            {
                                this.backupFilename = reader.ReadElementContentAsString();
                            }
                        }
                    }

                    // Закрытие
                    reader.Close();
                }
            }
            catch { }

            // Проверка заполненности локальных данных
            if (this.localShopVersion.Length == 0)
            {
                MessageBox.Show(this, "Не удается определить версию локального магазина", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
            else if ((this.backupFilename.Length == 0) || !File.Exists(Path.Combine("Shop", "backups", this.backupFilename)))
            {
                // The upload stage later looks for the backup at this same relative path.
                MessageBox.Show(this, "Не найден файл резервной копии данных локального магазина", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
        }

        /// <summary>
        /// Starts the transfer only after a Yes to the warning that the remote database will be
        /// erased. The worker disables this button for the duration of a run and re-enables it at
        /// the end.
        /// </summary>
        private void buttonTransfer_Click(object sender, EventArgs e)
        {
            if (buttonTransfer.Enabled)
            {
                // Запрос подтверждения
                if (MessageBox.Show(this, "База данных удаленного магазина будет стерта. Продолжить?", "Перенос данных", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Запуск процесса перемещения
                    backgroundWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Tests whether a file exists in the current FTP directory by downloading it in full to a
        /// fresh temporary file. Any exception from opening or transferring gives false; otherwise
        /// the result is true. The temporary file is deleted on both paths. The result depends on
        /// the connection's current directory, which the caller sets with ChangeDir beforehand.
        /// </summary>
        private bool ftpFileExists(FTPLib.FTP ftp, string filename)
        {
            bool result = true;
            string localTempFilename = System.IO.Path.GetTempFileName();

            try
            {
                // The loop below pulls data until DoDownload returns zero or less, so proving that
                // a file exists costs a full transfer of it.
                ftp.OpenDownload(filename, localTempFilename, false);

                // Завершение загрузки
                while (ftp.DoDownload() > 0) { }
            }
            catch
            {
                result = false;
            }

            File.Delete(localTempFilename);

            return result;
        }

        /// <summary>
        /// While the worker is busy, closing needs confirmation, and No cancels the close. Yes only
        /// requests cancellation: the worker checks CancellationPending once, after the upload and
        /// FTP disconnect, and then skips the remote import.
        /// </summary>
        private void TransForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.backgroundWorker.IsBusy)
            {
                // Запрос подтверждения
                if (MessageBox.Show(this, "Процесс переноса данных еще идет. Не рекомендуется его прерывать. Вы действительно хотите прервать процесс и закрыть окно?", "Передача данных", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }

                // Прерывание фоновой задачи
                this.backgroundWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Performs the whole transfer on the worker thread. The first failing stage stops all
        /// later ones because each is guarded by errors.Count == 0. Its message, together with any
        /// validation messages, is shown at the end.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Элементы формы изменяются и сообщения показываются в потоке формы
            this.Invoke((MethodInvoker)delegate
            {
                // Locks every input so the values cannot change mid-run; the final Invoke
                // re-enables them after both success and failure. Progress restarts from zero on
                // each run.
                this.buttonTransfer.Enabled = false;
                textBoxRemoteShopAddress.Enabled = false;
                textBoxAdminEMail.Enabled = false;
                textBoxAdminPwd.Enabled = false;
                textBoxFTPServer.Enabled = false;
                numericUpDownFTPPort.Enabled = false;
                textBoxFTPLogin.Enabled = false;
                textBoxFTPPwd.Enabled = false;
                checkBoxFTPPassive.Enabled = false;
                this.progressBar.Value = 0;
                this.labelStatus.Text = "";
            });

            // Collects messages from every failed check. A non-empty list gates each later stage
            // and is shown as one message box at the end.
            List<string> errors = new List<string>();

            // Проверка корректности введенных данных
            if (textBoxRemoteShopAddress.Text.Length == 0)
            {
                errors.Add("Необходимо задать адрес удаленного магазина");
            }

            if (textBoxAdminEMail.Text.Length == 0)
            {
                errors.Add("Необходимо задать E-Mail администратора удаленного магазина");
            }

            if (textBoxAdminPwd.Text.Length == 0)
            {
                errors.Add("Необходимо задать пароль администратора удаленного магазина");
            }

            if (textBoxFTPServer.Text.Length == 0)
            {
                errors.Add("Необходимо задать адрес FTP сервера");
            }

            if (textBoxFTPLogin.Text.Length == 0)
            {
                errors.Add("Необходимо задать логин для входа на FTP");
            }

            if (textBoxFTPPwd.Text.Length == 0)
            {
                errors.Add("Необходимо задать пароль для входа на FTP");
            }

            // Корректировка адреса удаленного магазина
            string remoteShopAddress = textBoxRemoteShopAddress.Text.Trim();

            if (!remoteShopAddress.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) && !remoteShopAddress.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase))
            {
                remoteShopAddress = "http://" + remoteShopAddress.TrimEnd('/', '\\');
            }

            // Экранирование данных администратора для запросов
            string adminEMail = Uri.EscapeDataString(textBoxAdminEMail.Text);
            // Both admin values are percent-encoded because they are concatenated into the query
            // string of every extern.php request; an @ in the e-mail, for example, becomes %40.
            string adminPwd = Uri.EscapeDataString(textBoxAdminPwd.Text);

            // Создание соединения FTP
            FTPLib.FTP ftp = new FTPLib.FTP(textBoxFTPServer.Text, (int)numericUpDownFTPPort.Value, textBoxFTPLogin.Text, textBoxFTPPwd.Text);

            // Connect failures are swallowed here and detected through IsConnected below, so any
            // connection problem yields the single FTP error message.
            try
            {
                ftp.PassiveMode = checkBoxFTPPassive.Checked;
                ftp.Connect();
            }
            catch { }
 
            if (!ftp.IsConnected)
            {
                errors.Add("Не удается подключиться к FTP");
            }

            // Определение версии удаленного магазина
            if (errors.Count == 0)
            {
                // Stays empty when the request fails or when the page contains no version pattern.
                string remoteShopVersion = "";

                try
                {
                    this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Определение версии удаленного магазина..."));

                    // Получение страницы для определения версии удаленного магазина
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(remoteShopAddress + "/?get_version");
                    request.Credentials = CredentialCache.DefaultCredentials;
                    // GetResponse throws on a failed connection or an error HTTP status, which
                    // lands in the catch below as the version error.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                    string result = reader.ReadToEnd();
                    reader.Close();
                    response.Close();

                    // Определение версии удаленного магазина
                    Match m = Regex.Match(result, @"v([0-9]+\.[0-9]+(\.[0-9]+)?(\.[0-9]+)?)", RegexOptions.IgnoreCase);
                    // The pattern needs a v followed by two to four dot-separated numbers. For
                    // page text containing v2.5.1, group 1 is 2.5.1. With no match, group 1 is an
                    // empty string rather than an exception.
                    remoteShopVersion = m.Groups[1].Value;

                    // Переход дальше
                    this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                }
                catch
                {
                    errors.Add("Не удается определить версию удаленного магазина. Убедитесь в том, что имеется выход в Интернет и адрес удаленного магазина задан верно.");
                }

                // Проверка версий магазинов
                if ((remoteShopVersion.Length > 0) && (this.localShopVersion != remoteShopVersion))
                {
                    // The comparison is exact string equality, so 2.5 and 2.5.0 count as
                    // different. An empty remote version skips this check entirely and the
                    // transfer goes on.
                    errors.Add("Версии локального (" + this.localShopVersion + ") и удаленного (" + remoteShopVersion + ") магазинов не совпадают. Перенос данных с локального магазина возможен только на удаленный магазин такой же версии.");
                }
            }

            // Определение пути к магазину на сервере
            if (errors.Count == 0)
            {
                try
                {
                    this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Проверка данных администратора..."));

                    // Запрос проверки данных администратора
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(remoteShopAddress + "/admin/modules/db_backup/extern.php?act=check_admin&email=" + adminEMail + "&password=" + adminPwd);
                    request.Credentials = CredentialCache.DefaultCredentials;
                    // The check_admin action verifies the credentials and, on success, returns the
                    // shop's root path on the server.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                    string result = reader.ReadToEnd();
                    reader.Close();
                    response.Close();

                    // Проверка корректности пользователя
                    if (!result.Contains("OK:!!"))
                    {
                        // A response without the OK:!! marker is turned into an exception so it
                        // reaches the same catch as network failures. Both are reported as wrong
                        // admin data.
                        throw new Exception();
                    }

                    // Определение корневой директории
                    Match m = Regex.Match(result, @"OK:!!(.+)!!");
                    // The greedy group runs to the last !! in the response; for
                    // OK:!!/home/site/public!! it yields /home/site/public. An empty capture
                    // leaves the root empty, which the check after this block reports.
                    remoteShopRootDir = m.Groups[1].Value;

                    // Переход дальше
                    this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                }
                catch
                {
                    errors.Add("Данные администратора удаленного магазина введены неверно.");
                }
            }

            // Covers a successful admin check whose response carried no usable path.
            if ((errors.Count == 0) && (remoteShopRootDir.Length == 0))
            {
                errors.Add("Не удается определить путь к корневой директории магазина на сервере.");
            }

            // Определение директории магазина на FTP
            if (errors.Count == 0)
            {
                this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Определение директории на FTP..."));

                // Проверка корня FTP
                if (ftpFileExists(ftp, "crc32.dat"))
                {
                    // crc32.dat serves as the marker of the shop's root directory. Finding it in
                    // the FTP login directory means that directory is the shop root.
                    remoteShopFTPDir = "/";
                }
                else
                {
                    // Приведение к типу файловой системы сервера
                    remoteShopRootDir = remoteShopRootDir.Replace('\\', '/');

                    // Получение возможных директорий
                    string[] dirParts = remoteShopRootDir.Split('/');
                    // Candidates are built from the last segment backwards, each a longer suffix
                    // of the root path. For /home/site/public the list is /public, /site/public,
                    // /home/site/public, so the shortest suffix is tried first.
                    List<string> parentDirs = new List<string>();
                    string parentDir = "";

                    for (int i = dirParts.Length - 1; i >= 0; i--)
                    {
                        // Empty segments from leading, doubled or trailing slashes are skipped.
                        if (dirParts[i] != "")
                        {
                            parentDir = dirParts[i] + '/' + parentDir;
                            parentDirs.Add("/" + parentDir.Trim('/'));
                        }
                    }

                    // Проверка возможных директорий
                    foreach (string currFTPDir in parentDirs)
                    {
                        // Осущестсвление перехода
                        try
                        {
                            // A failed ChangeDir is ignored, and the marker check then runs in
                            // whatever directory the connection is in at that point.
                            ftp.ChangeDir(currFTPDir);
                        }
                        catch { }

                        // Проверка
                        if (ftpFileExists(ftp, "crc32.dat"))
                        {
                            // The loop stops at the first candidate holding crc32.dat, leaving the
                            // connection in that directory.
                            remoteShopFTPDir = currFTPDir;
                            break;
                        }
                    }
                }

                if (remoteShopFTPDir.Length == 0)
                {
                    errors.Add("Не удается определить директорию магазина на FTP. Возможно, заданный FTP не соответствует FTP домена магазина, либо нужно сменить режим пассивности.");
                }
                else
                {
                    // Переход дальше
                    this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                }
            }

            // Проверка директорий на запись
            if (errors.Count == 0)
            {
                this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Проверка директорий удаленного магазина..."));

                // Parallel arrays: dirs[i] is the extern.php action and dirNames[i] is the name
                // used in messages, so both must keep the same length and order. Each directory
                // that passes adds one progress step.
                string[] dirs = new string[] { "check_backup_dir", "check_tmp_dir", "check_images_dir", "check_uploads_dir" };
                string[] dirNames = new string[] { "backup", "tmp", "images", "uploads" };

                // All four directories are checked even after one fails, so every missing
                // permission is reported at once.
                for (int i = 0; i < dirs.Length; i++)
                {
                    string currDir = dirs[i];
                    string currDirName = dirNames[i];

                    try
                    {
                        // Создание запроса в файл интерфейсного модуля
                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(remoteShopAddress + "/admin/modules/db_backup/extern.php?act=" + currDir + "&email=" + adminEMail + "&password=" + adminPwd);
                        request.Credentials = CredentialCache.DefaultCredentials;
                        HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                        StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                        string result = reader.ReadToEnd();
                        reader.Close();
                        response.Close();

                        // Проверка прав доступа
                        if (!result.Contains("!!OK!!"))
                        {
                            // The norights message separates a server answer without !!OK!! from
                            // network or HTTP failures, and the catch turns these into two
                            // different error texts.
                            throw new Exception("norights");
                        }

                        // Переход дальше
                        this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message == "norights")
                        {
                            errors.Add("Директория " + currDirName + " удаленного магазина не имеет прав на запись.");
                        }
                        else
                        {
                            errors.Add("Не удалось проверить директорию " + currDirName + " удаленного магазина на наличие прав на запись. Убедитесь в том, что имеется доступ в Интернет.");
                        }
                    }
                }
            }

            // Переход в директорию бекапов
            if (errors.Count == 0)
            {
                // Holds the outcome of the last attempt; it is reset to false on success before
                // breaking out.
                bool cdHasError = false;

                // Попытки переходов
                for (int i = 0; i < 3; i++)
                {
                    // Makes up to three attempts to enter the backups subfolder of the shop
                    // directory. The upload then writes there under the backup file's own name.
                    try
                    {
                        string ftpBackupDir;

                        // The root case is handled separately so the path is /backups rather than
                        // //backups.
                        if (remoteShopFTPDir == "/")
                        {
                            ftpBackupDir = "/backups";
                        }
                        else
                        {
                            ftpBackupDir = remoteShopFTPDir + "/backups";
                        }

                        ftp.ChangeDir(ftpBackupDir);

                        cdHasError = false;

                        break;
                    }
                    catch
                    {
                        cdHasError = true;
                    }
                }

                // Если ошибка перехода
                if (cdHasError)
                {
                    errors.Add("Не удается переключить FTP на директорию магазина.");
                }
            }

            // Копирование данных
            if (errors.Count == 0)
            {
                this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Копирование данных..."));

                // The progress value reached before the upload. Upload steps are added to this
                // base rather than accumulated.
                int defprogr = progressBar.Value;
                // Set only when DoUpload runs to completion without an exception.
                bool uploadOk = false;

                // Попытки копирования данных
                for (int i = 0; i < 3; i++)
                {
                    // A TimeoutException retries the whole upload, up to three attempts. Success,
                    // or any other exception, leaves the loop after the current attempt through
                    // the break at its end.
                    try
                    {
                        string filename = Path.Combine("Shop", "backups", this.backupFilename);

                        // Проверка существования резервной копии
                        if (!File.Exists(filename))
                        {
                            // Переопределение относительного имени файла
                            try
                            {
                                // When the backup is no longer at the remembered path,
                                // settings.xml is read again and the first BackupFilename element
                                // replaces the name, so the upload follows the current settings
                                // file.
                                using (XmlTextReader reader = new XmlTextReader("settings.xml"))
                                {
                                    // Чтение параметров
                                    while (reader.Read())
                                    {
                                        if (reader.NodeType == XmlNodeType.Element)
                                        {
                                            // Имя файла резервной копии
                                            if (reader.Name == "BackupFilename")
                                            {
                                                this.backupFilename = reader.ReadElementContentAsString();
                                                break;
                                            }
                                        }
                                    }

                                    // Закрытие
                                    reader.Close();
                                }
                            }
                            catch { }
                        }

                        // Переопределение полного имени файла
                        filename = Path.Combine("Shop", "backups", this.backupFilename);

                        // Копирование резервной копии данных магазина
                        ftp.OpenUpload(filename, this.backupFilename, false);

                        // Расчет данных
                        int steps = progressBar.Maximum - progressBar.Value - 1;
                        // steps is what remains of the bar, minus one step kept for the import.
                        // With Maximum 30 and the seven earlier steps done, steps is 30 - 7 - 1 =
                        // 22 and percent2Value is ceil(100 / 22) = 5, so every 5 percent of the
                        // file moves the bar one step.
                        double percent2Value = Math.Ceiling((double)100 / steps);
                        double bytes2Value;
                        int valStep;
                        int newValue;
                  
                        // Рассчет копирования на текущий шаг прогресс-бара
                        while (ftp.DoUpload() > 0)
                        {
                            // bytes2Value is the transferred percentage, rounded. Continuing the
                            // example, at 100 percent valStep is 100 / 5 = 20 and the bar reaches
                            // 7 + 20 = 27. Rounding percent2Value up keeps the upload within its
                            // 22 steps.
                            bytes2Value = Math.Round((double)(ftp.BytesTotal * 100) / (ftp.FileSize));
                            valStep = (int)Math.Floor(bytes2Value / percent2Value);
                            newValue = defprogr + valStep;

                            // Проверка корректности нового значения
                            if (newValue > progressBar.Value)
                            {
                                // The bar only ever moves forward, and the value is set on the UI
                                // thread. DoUpload calls that map to an already reached step cause
                                // no Invoke.
                                this.Invoke((MethodInvoker)(() => progressBar.Value = newValue));
                            }
                        }

                        uploadOk = true;
                    }
                    catch (TimeoutException)
                    {
                        // continue skips the break below and starts the next attempt. After the
                        // third timeout the loop ends with uploadOk still false.
                        continue;
                    }
                    catch { }

                    break;
                }

                if (!uploadOk)
                {
                    errors.Add("Не удается скопировать данные на удаленный сервер через FTP. Проверьте, доступна ли на запись для пользователя FTP директория backups удаленного магазина.");
                }
            }

            // Закрытие соединения FTP
            try
            {
                // The FTP connection is closed whether or not earlier stages failed; errors during
                // disconnect are ignored.
                if (ftp.IsConnected)
                {
                    ftp.Disconnect();
                }
            }
            catch { }

            // Окно закрыто с прерыванием процесса: импорт на удаленном магазине не начинается
            if (this.backgroundWorker.CancellationPending)
            {
                // Returning here also skips the final Invoke, which reports errors and re-enables
                // the inputs.
                return;
            }

            // Восстановление данных
            if (errors.Count == 0)
            {
                this.Invoke((MethodInvoker)(() => this.labelStatus.Text = "Импорт данных на удаленном магазине..."));

                // Cleared when no import file name comes back or when the import loop throws.
                bool restoreOk = true;

                // Получение имени файла для передачи
                string importFileName = "";

                try
                {
                    // Загрузка файла
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(remoteShopAddress + "/admin/modules/db_backup/extern.php?act=restore&email=" + adminEMail + "&password=" + adminPwd + "&filename=" + backupFilename);
                    request.Credentials = CredentialCache.DefaultCredentials;
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                    string result = reader.ReadToEnd();
                    this.Invoke((MethodInvoker)(() => MessageBox.Show(result, "content")));
                    reader.Close();
                    response.Close();

                    // Определение имени файла
                    Match m = Regex.Match(result, @"OK:!!(.+)!!");
                    // Without an OK:!!...!! part in the restore reply, the group is empty and the
                    // import counts as failed below.
                    importFileName = m.Groups[1].Value;

                    // Переход дальше
                    this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                }
                catch (Exception ex)
                {
                    this.Invoke((MethodInvoker)(() => MessageBox.Show(ex.Message, "1")));
                }

                if (importFileName.Length > 0)
                {
                    // value is the import percentage and pos is the resume position reported by
                    // the server. Both start at 0 and are copied from each reply.
                    string value = "0";
                    string pos = "0";

                    // Each request imports one portion starting at begin_pos. A reply of
                    // OK:40:10240 sets value to 40 and sends 10240 as begin_pos next time. The
                    // loop ends only when value is exactly 100.
                    try
                    {
                        // Запуск цикла импорта
                        while (true)
                        {
                            // Загрузка файла
                            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(remoteShopAddress + "/admin/modules/db_backup/extern.php?act=sqlimport&email=" + adminEMail + "&password=" + adminPwd + "&filename=" + importFileName + "&begin_pos=" + pos);
                            request.Credentials = CredentialCache.DefaultCredentials;
                            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
                            string result = reader.ReadToEnd();
                            reader.Close();
                            response.Close();

                            // Определение результата
                            Match m = Regex.Match(result, @"OK:([0-9]+):([0-9]+)");

                            if (!m.Success)
                            {
                                // A reply not matching the OK:value:pos pattern aborts the loop,
                                // with the reply text as the exception message, and marks the
                                // import as failed.
                                throw new Exception(result);
                            }

                            value = m.Groups[1].Value;
                            pos = m.Groups[2].Value;

                            if (value == "100")
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Invoke((MethodInvoker)(() => MessageBox.Show(ex.Message, "2")));
                        restoreOk = false;
                    }
                }
                else
                {
                    restoreOk = false;
                }

                // Success adds one more progress step before the summary.
                if (!restoreOk)
                {
                    errors.Add("Не удается импортировать данные на удаленный магазин. Проверьте, не потеряно ли соединение с Интернет.");
                }
                else
                {
                    // Переход дальше
                    this.Invoke((MethodInvoker)this.progressBar.PerformStep);
                }
            }

            // Runs last, on the UI thread. On errors it shows them all joined by line breaks; on
            // success it fills the bar and closes the form. The inputs are re-enabled in both
            // branches, after Close on success.
            this.Invoke((MethodInvoker)delegate
            {
                if (errors.Count > 0)
                {
                    this.labelStatus.Text = "Ошибка";
                    MessageBox.Show(this, String.Join("\r\n", errors.ToArray()), "Ошибки", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    this.progressBar.Value = this.progressBar.Maximum;
                    this.labelStatus.Text = "Перенос успешно завершен";
                    MessageBox.Show(this, "Перенос данных успешно завершен! Не забудьте изменить почтовый адрес администратора удаленного магазина, а также почтовые адреса уведомлений в настройках удаленного магазина.", "Перенос завершен", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                }

                checkBoxFTPPassive.Enabled = true;
                textBoxFTPPwd.Enabled = true;
                textBoxFTPLogin.Enabled = true;
                numericUpDownFTPPort.Enabled = true;
                textBoxFTPServer.Enabled = true;
                textBoxAdminPwd.Enabled = true;
                textBoxAdminEMail.Enabled = true;
                textBoxRemoteShopAddress.Enabled = true;
                this.buttonTransfer.Enabled = true;
            });
        }
    }
}
