using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ManagerTests
    {
        /// <summary>
        /// The time file's write time marks the start of the trial. Aged 40 days, it gives the
        /// expiry message; aged 26 days, it gives a reminder with 3 days left.
        /// </summary>
        private static string TrialFile(string dir, int daysAgo)
        {
            string time = Path.Combine(dir, "MySQL5\\time");
            File.Create(time).Dispose();
            File.SetLastWriteTime(time, DateTime.Now.AddDays(-daysAgo));
            return time;
        }

        /// <summary>
        /// Only the backup name and the admin credentials are written here, with no ShopVersion.
        /// The manager takes this as a later start, not a first one.
        /// </summary>
        private static void WriteSettings(string dir, string backup, string password)
        {
            File.WriteAllText(Path.Combine(dir, "settings.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><Settings><BackupFilename>" + backup + "</BackupFilename><AdminEMail>admin@localhost.ru</AdminEMail><AdminPwd>" + password + "</AdminPwd></Settings>");
        }

        /// <summary>
        /// Kills every process under the install that has this name. It then waits until the
        /// manager's server list drops the name, so the next click finds that server down.
        /// </summary>
        private static void Kill(ManagerRun run, string name)
        {
            foreach (int id in Helpers.ProcessesIn(run.Dir))
                if (Process.GetProcessById(id).ProcessName == name)
                    Process.GetProcessById(id).Kill();
            Assert.True(Helpers.WaitUntil(() => !run.Servers().Contains(name)), name + " is gone");
        }

        [Fact]
        public void FirstStartRunsServersShowsHelpRecordsVersionAndBackupAndExitsFromMenu()
        {
            string dir = Helpers.Installed("first");
            using (ManagerRun run = new ManagerRun(dir))
            {
                // Servers start after the window appears, so the test polls instead of checking
                // once.
                Assert.True(Helpers.WaitUntil(() => run.Servers().Count == 3), "three servers run");
                // The names are sorted ordinally so the comparison does not depend on start order
                // or culture.
                Assert.Equal(new[] { "CourierMS", "httpd", "mysqld" }, run.Servers().OrderBy(n => n, StringComparer.Ordinal));
                // This install was given no time file, so the first start must create one itself.
                Assert.True(File.Exists(Path.Combine(dir, "MySQL5\\time")));
                Assert.DoesNotContain(run.Lines, l => l.Contains("Осталось дней"));

                // Help is shown only on a first start. The next start with settings.xml present
                // must not show it.
                run.WaitFor("dialog HelpForm: Справка");
                // The backup is made after start-up, so its name appears in settings.xml with a
                // delay.
                Assert.True(Helpers.WaitUntil(() => Helpers.Setting(dir, "BackupFilename") != null));
                Assert.Equal("3.2.1", Helpers.Setting(dir, "ShopVersion"));
                Assert.Equal("admin@localhost.ru", Helpers.Setting(dir, "AdminEMail"));
                Assert.Equal("admin", Helpers.Setting(dir, "AdminPwd"));
                Assert.True(File.Exists(Path.Combine(dir, "Shop", "backups", Helpers.Setting(dir, "BackupFilename"))));

                run.Send("click toolStripMenuItemShopVersion");
                run.WaitFor("dialog MessageBoxForm: Версия ObtaLia Pro: 3.2.1");

                run.Send("click toolStripMenuItemExit");
                run.WaitFor("exited");
                Assert.True(Helpers.WaitGone(dir));
            }
        }

        [Fact]
        public void TrialExpiredStartsNothingAndTheLastDaysRemind()
        {
            string dir = Helpers.Installed("trial");
            // The expiry message is answered with Yes, which leads to the transfer offer.
            TrialFile(dir, 40);
            using (ManagerRun run = new ManagerRun(dir, "истекло=Yes"))
            {
                run.WaitFor("dialog MessageBoxForm: ObtaLia Pro Test Manager: Время использования пробной версии ObtaLia Pro истекло.");
                // The transfer offered needs the local version from settings.xml, which was never
                // written: one message, no transfer form, and the manager goes on.
                run.WaitFor("dialog MessageBoxForm: Ошибка: Не удается определить версию локального магазина");
                run.Send("enabled toolStripMenuItemOpenCustomerArea");
                run.WaitFor("enabled toolStripMenuItemOpenCustomerArea False");
                Assert.Empty(run.Servers());
                Assert.False(run.Has("TransForm"));
                Assert.False(run.Has("Не найден файл резервной копии"));

                // No server, no version: settings.xml was never written.
                run.Send("click toolStripMenuItemShopVersion");
                run.WaitFor("Версия магазина неизвестна.");
            }

            // Same install, with the clock moved back to 26 days. The reminder appears and the
            // servers still start.
            TrialFile(dir, 26);
            using (ManagerRun run = new ManagerRun(dir))
            {
                run.WaitFor("dialog MessageBoxForm: ObtaLia Test Manager: Осталось дней до окончания пробного периода: 3");
                Assert.True(Helpers.WaitUntil(() => run.Servers().Count == 3), "three servers run");
            }
        }

        [Fact]
        public void NextStartReplacesTheOldBackupAndAskedCredentialsAreSaved()
        {
            string dir = Helpers.Installed("backup");
            TrialFile(dir, 1);
            string old = Path.Combine(dir, "Shop", "backups", "backup_old.zip");
            File.WriteAllText(old, "old");
            // The saved password is correct, so no credentials form is expected on this start.
            WriteSettings(dir, "backup_old.zip", "admin");
            using (ManagerRun run = new ManagerRun(dir))
            {
                // The name must be both written and different from the old one.
                Assert.True(Helpers.WaitUntil(() => !new[] { null, "backup_old.zip" }.Contains(Helpers.Setting(dir, "BackupFilename"))));
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(Path.Combine(dir, "Shop", "backups", Helpers.Setting(dir, "BackupFilename"))));
                Assert.False(run.Has("HelpForm"));
            }

            // A wrong saved password makes the manager ask for the credentials. The scripted
            // answer is OK with the right pair.
            WriteSettings(dir, "backup_old.zip", "wrong");
            using (ManagerRun run = new ManagerRun(dir, "AdminDataForm=OK|admin@localhost.ru|admin"))
            {
                run.WaitFor("dialog AdminDataForm: Данные администратора");
                Assert.True(Helpers.WaitUntil(() => Helpers.Setting(dir, "AdminPwd") == "admin"));
                // When the password is saved, the backup name is still the one written above.
                Assert.Equal("backup_old.zip", Helpers.Setting(dir, "BackupFilename"));
            }
        }

        [Fact]
        public void CheckServersNamesTheServerThatIsDownAndQuitOnThePipeStopsAll()
        {
            string dir = Helpers.Installed("check");
            TrialFile(dir, 1);
            using (ManagerRun run = new ManagerRun(dir))
            {
                Assert.True(Helpers.WaitUntil(() => run.Servers().Count == 3), "three servers run");

                Kill(run, "mysqld");
                run.Send("click toolStripMenuItemOpenAdminArea");
                // These error boxes have an empty title, hence ": " before the text.
                run.WaitFor("dialog MessageBoxForm: : MySQL не запущен.");

                Kill(run, "httpd");
                run.Send("click toolStripMenuItemOpenCustomerArea");
                run.WaitFor("dialog MessageBoxForm: : Apache не запущен.");

                // The message box is answered first: Mono's Application.Exit from the pipe's thread
                // can't end a modal loop.
                System.Threading.Thread.Sleep(1000);
                // The pipe answers "OK" once the quit request is taken.
                Assert.Equal("OK", Helpers.QuitManager());
                run.WaitFor("exited");
                Assert.True(Helpers.WaitGone(dir));
            }
        }

        [Fact]
        public void StorefrontAndAdminAreaOpenInTheBrowserAtTheInstallsPort()
        {
            string dir = Helpers.Installed("browser");
            TrialFile(dir, 1);
            // A script named xdg-open, put first on PATH, appends each URL it gets to a file. The
            // manager inherits PATH because it starts after this line.
            string bin = Path.Combine(dir, "browser");
            string opened = Path.Combine(bin, "opened");
            Directory.CreateDirectory(bin);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" >> \"" + opened + "\"\n");
            Process.Start("chmod", "+x \"" + Path.Combine(bin, "xdg-open") + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));
            // The expected port is whatever the install's httpd.conf listens on.
            string port = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Path.Combine(dir, "Apache2.2/conf/httpd.conf")), @"\nListen (\d+)").Groups[1].Value;
            using (ManagerRun run = new ManagerRun(dir))
            {
                Assert.True(Helpers.WaitUntil(() => run.Servers().Count == 3), "three servers run");
                run.Send("click toolStripMenuItemOpenAdminArea");
                // The second click waits for the first URL, so the file's line order follows the
                // click order.
                Assert.True(Helpers.WaitUntil(() => File.Exists(opened)), "xdg-open is started");
                run.Send("click toolStripMenuItemOpenCustomerArea");
                Assert.True(Helpers.WaitUntil(() => File.ReadAllLines(opened).Length == 2));
                // The admin area ends with a slash and the storefront has no path.
                Assert.Equal(new[] { "http://localhost:" + port + "/admin/", "http://localhost:" + port }, File.ReadAllLines(opened));
                Assert.Equal("OK", Helpers.QuitManager());
                run.WaitFor("exited");
            }
        }

        [Fact]
        public void LeftClickOnTheTrayIconOpensTheMenu()
        {
            string dir = Helpers.Installed("tray");
            TrialFile(dir, 1);
            using (ManagerRun run = new ManagerRun(dir))
            {
                // A left click has to open the menu, not only a right click.
                run.Send("leftclick notifyIcon");
                run.Send("visible contextMenuStrip");
                run.WaitFor("visible contextMenuStrip True");
                run.Send("click toolStripMenuItemHelp");
                run.WaitFor("dialog HelpForm: Справка");
            }
        }

        [Fact]
        public void UninstallRemovesServersFilesAndShortcutOnlyWhenConfirmed()
        {
            string dir = Helpers.Installed("uninstall");
            TrialFile(dir, 1);
            File.WriteAllText(Helpers.Shortcut, "shortcut");
            // The confirmation is answered No, so the servers, the files and the shortcut must all
            // stay.
            using (ManagerRun run = new ManagerRun(dir, "удалить программу?=No"))
            {
                Assert.True(Helpers.WaitUntil(() => run.Servers().Count == 3), "three servers run");
                run.Send("click toolStripMenuItemUninstall");
                run.WaitFor("dialog MessageBoxForm: Удаление: Вы действительно хотите удалить программу?");
                // This gives a declined uninstall time to act wrongly before the checks.
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(3, run.Servers().Count);
                Assert.True(File.Exists(Path.Combine(dir, "Manager.exe")));
                Assert.Equal("OK", Helpers.QuitManager());
                run.WaitFor("exited");
            }

            using (ManagerRun run = new ManagerRun(dir, "удалить программу?=Yes", "UninstallForm=Leave"))
            {
                // Uninstall starts only after the first backup is recorded.
                Assert.True(Helpers.WaitUntil(() => Helpers.Setting(dir, "BackupFilename") != null), "the first backup is made");
                run.Send("click toolStripMenuItemUninstall");
                run.WaitFor("dialog UninstallForm: Удаление");
                run.WaitFor("dialog MessageBoxForm: Удаление: Программа успешно удалена");
                // Uninstall stops the servers and deletes files, so exit gets 20 seconds.
                Assert.True(run.Process.WaitForExit(20000));
                Assert.True(Helpers.WaitGone(dir));
                Assert.False(run.Has("ReviewForm"));
                // The folder is emptied but kept. GetFileSystemEntries would throw if it were
                // gone.
                Assert.Empty(Directory.GetFileSystemEntries(dir));
                Assert.False(File.Exists(Helpers.Shortcut));
            }
        }
    }
}
