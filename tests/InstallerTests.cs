using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        [Fact]
        public void InstallsUnpacksConfiguresAndStartsTheManager()
        {
            string dir = Helpers.NewDir("install");
            // Deleted first, so the check below proves this install wrote the shortcut.
            File.Delete(Helpers.Shortcut);
            try
            {
                Dialogs dialogs = Helpers.RunInstaller(dir, null);

                Assert.Contains(dialogs.Seen, d => d.Contains("Установка успешно завершена"));
                // The success box must be the only dialog shown.
                Assert.Single(dialogs.Seen);
                Assert.True(File.Exists(Path.Combine(dir, "Manager.exe")));
                Assert.False(File.Exists(Path.Combine(dir, "archive.rar")));
                Assert.False(File.Exists(Path.Combine(dir, "UnRAR.exe")));

                string httpConf = File.ReadAllText(Path.Combine(dir, "Apache2.2", "conf", "httpd.conf"));
                int httpPort = int.Parse(Regex.Match(httpConf, @"Listen (\d+)").Groups[1].Value);
                Assert.True(httpPort >= 1234);
                Assert.Contains("DocumentRoot \"" + dir + "/Shop\"", httpConf);
                string myIni = File.ReadAllText(Path.Combine(dir, "MySQL5", "my.ini"));
                int mysqlPort = int.Parse(Regex.Match(myIni, @"port=(\d+)").Groups[1].Value);
                Assert.True(mysqlPort >= 54321);
                Assert.Contains("\tdefine('DB_HOST', 'localhost:" + mysqlPort + "');", File.ReadAllLines(Path.Combine(dir, "Shop", "includes", "defs.php")));
                foreach (string file in new[] { "Apache2.2/conf/httpd.conf", "php5/php.ini", "MySQL5/my.ini" })
                    Assert.DoesNotContain("[", File.ReadAllText(Path.Combine(dir, file)).Replace("[PHP]", "").Replace("[mysqld]", ""));
                // Relative to the working directory that NewDir set.
                Assert.True(Directory.Exists(Path.Combine("C:\\Tmp", "sendmail")));

                Assert.Contains("Exec=mono \"" + Path.Combine(dir, "Manager.exe") + "\"", File.ReadAllText(Helpers.Shortcut));

                // The manager it started answers on its pipe and quits with its servers.
                Assert.Equal("OK", Helpers.QuitManager());
                Assert.True(Helpers.WaitGone(dir));
            }
            finally
            {
                Helpers.KillIn(dir);
            }
        }

        [Fact]
        public void NonEmptyFolderIsKeptOnNoAndReplacedOnYes()
        {
            string dir = Helpers.NewDir("nonempty");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "old.txt"), "old");
            try
            {
                // The rule answers the box whose record contains "не пуста".
                Dialogs no = Helpers.RunInstaller(dir, null, "не пуста=No");
                Assert.Contains(no.Seen, d => d.Contains("выберите другую директорию"));
                Assert.True(File.Exists(Path.Combine(dir, "old.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "Manager.exe")));

                // Same folder, which still holds old.txt from the first run.
                Dialogs yes = Helpers.RunInstaller(dir, null, "не пуста=Yes");
                Assert.Contains(yes.Seen, d => d.Contains("Установка успешно завершена"));
                Assert.False(File.Exists(Path.Combine(dir, "old.txt")));
                Assert.True(File.Exists(Path.Combine(dir, "Manager.exe")));
                Helpers.QuitManager();
            }
            finally
            {
                Helpers.KillIn(dir);
            }
        }

        [Fact]
        public void EachFailedStageShowsItsMessageAndLeavesTheFormUsable()
        {
            // A folder that can't be created.
            Dialogs create = Helpers.RunInstaller("/proc/obtalia", null);
            Assert.Equal("MessageBoxForm: Ошибка: Не удается создать указанную директорию. Возможно, помешала система защиты на Вашем компьютере. Разрешите установщику создавать директории. Если причина не в этом, попробуйте указать другую директорию.", create.Seen.Single());

            // A relative folder: the unpacker runs inside it and doesn't find the archive there.
            string relative = Path.GetFileName(Helpers.NewDir("relative"));
            Dialogs unpack = Helpers.RunInstaller(relative, null);
            Assert.Contains("Не удается распаковать файлы", unpack.Seen.Single());
            // The archive must be removed after a failed unpack as well.
            Assert.False(File.Exists(Path.Combine(relative, "archive.rar")));

            // A config file that is no longer a file when the settings are made.
            string dir = Helpers.NewDir("settings");
            string httpConf = Path.Combine(dir, "Apache2.2", "conf", "httpd.conf");
            Dialogs settings = Helpers.RunInstaller(dir, d =>
            {
                // Runs on every 5 ms poll. Once the server and its config are unpacked, the config
                // becomes a folder, so writing it fails.
                if (File.Exists(Path.Combine(dir, "Apache2.2", "bin", "httpd.exe")) && File.Exists(httpConf))
                {
                    File.Delete(httpConf);
                    Directory.CreateDirectory(httpConf);
                }
            });
            Assert.Contains("Не удается произвести необходимые настройки", settings.Seen.Single());
            // No shortcut to this failed install may be left.
            Assert.False(File.Exists(Helpers.Shortcut) && File.ReadAllText(Helpers.Shortcut).Contains(dir));
        }

        [Fact]
        public void BrowsePutsTheChosenFolderIntoTheBox()
        {
            using (Dialogs dialogs = new Dialogs())
            {
                JalvaTra.MainForm form = null;
                Thread ui = new Thread(() =>
                {
                    form = new JalvaTra.MainForm();
                    // The folder that the user picks in the dialog.
                    ((FolderBrowserDialog)Dialogs.Field(form, "installFolderBrowserDialog")).SelectedPath = "/tmp";
                    form.Shown += (s, e) => form.BeginInvoke((MethodInvoker)((Button)Dialogs.Field(form, "buttonBrowse")).PerformClick);
                    Application.Run(form);
                    form.Dispose();
                });
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                try
                {
                    // The folder dialog must have been shown, not just the text set.
                    dialogs.WaitFor("Browse For Folder");
                    Assert.True(Helpers.WaitUntil(() => ((TextBox)Dialogs.Field(form, "textBoxInstallDir")).Text == "/tmp"));
                }
                finally
                {
                    form.Invoke((MethodInvoker)form.Close);
                    ui.Join(10000);
                }
            }
        }

        [Fact]
        public void ClosingDuringTheInstallAsksAndNoGoesOn()
        {
            string dir = Helpers.NewDir("closing");
            bool asked = false;
            try
            {
                Dialogs dialogs = Helpers.RunInstaller(dir, d =>
                {
                    Form form = Dialogs.Find("MainForm");
                    // Close is posted only once, and only while the install runs, that is while
                    // the button is disabled.
                    if (!asked && form != null && !((Button)Dialogs.Field(form, "buttonInstall")).Enabled)
                    {
                        asked = true;
                        form.BeginInvoke((MethodInvoker)form.Close);
                    }
                }, "прервать процесс установки?=No");
                Assert.Contains("MessageBoxForm: Установка ObtaLia Pro: Вы действительно хотите прервать процесс установки?", dialogs.Seen);
                Assert.Contains(dialogs.Seen, d => d.Contains("Установка успешно завершена"));
                Helpers.QuitManager();
            }
            finally
            {
                Helpers.KillIn(dir);
            }
        }
    }
}
