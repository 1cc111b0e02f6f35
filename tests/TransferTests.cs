using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The remote side of a transfer on 127.0.0.1: the httpd stand-in serving a shop of its own,
    /// with its own admin password, and pyftpdlib whose user's home holds that shop at www/shop.
    /// </summary>
    class RemoteShop : IDisposable
    {
        public readonly string Dir;
        public readonly string Shop;
        /// <summary>
        /// Each remote gets its own ports, so remotes can run side by side.
        /// </summary>
        public readonly int HttpPort = FreePort();
        public readonly int FtpPort = FreePort();
        private readonly Process httpd;
        private readonly Process ftpd;

        public RemoteShop(string template)
        {
            this.Dir = Helpers.NewDir("remote");
            string home = Path.Combine(this.Dir, "home");
            this.Shop = Path.Combine(home, "www", "shop");
            // The shop sits at www/shop inside the FTP user's home, the path the transfer uploads
            // to.
            Helpers.Copy(Path.Combine(template, "Shop"), this.Shop);
            Directory.CreateDirectory(Path.Combine(this.Dir, "Apache2.2", "conf"));
            Helpers.Copy(Path.Combine(template, "Apache2.2", "bin"), Path.Combine(this.Dir, "Apache2.2", "bin"));
            File.WriteAllText(Path.Combine(this.Dir, "Apache2.2", "conf", "httpd.conf"), "Listen " + this.HttpPort + "\nDocumentRoot \"" + this.Shop + "\"\n");
            // The remote admin password differs from the local one. This lets a test tell which
            // password was checked.
            this.Define("ADMIN_PWD", "remote");
            // Known contents show whether a transfer replaced the remote data.
            File.WriteAllText(this.Data, "remote data\n");

            this.httpd = Process.Start(Path.Combine(this.Dir, "Apache2.2", "bin", "httpd.exe"));
            // -w gives the FTP user write access. Stderr is read continuously so a full pipe
            // cannot block the server.
            this.ftpd = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p " + this.FtpPort + " -d \"" + home + "\" -u user -P pass -w") { UseShellExecute = false, RedirectStandardError = true });
            this.ftpd.BeginErrorReadLine();
            Assert.True(Helpers.WaitUntil(() => Open(this.HttpPort) && Open(this.FtpPort)), "the remote servers listen");
        }

        public string Data { get { return Path.Combine(this.Shop, "data", "shop.sql"); } }

        /// <summary>
        /// Rewrites the value of define('name', '...') in defs.php. The value cannot contain a
        /// single quote, and a missing define is left unchanged.
        /// </summary>
        public void Define(string name, string value)
        {
            string defs = Path.Combine(this.Shop, "includes", "defs.php");
            File.WriteAllText(defs, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(defs), "define\\('" + name + "', '[^']*'\\)", "define('" + name + "', '" + value + "')"));
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose a free loopback port. The listener is stopped so a
            // server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// True once the port accepts a connection.
        /// </summary>
        private static bool Open(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                    return true;
            }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            // Either process may already have exited, so a failed Kill is ignored.
            try { this.httpd.Kill(); } catch { }
            try { this.ftpd.Kill(); } catch { }
        }
    }

    public class TransferTests
    {
        /// <summary>A manager running in an installed folder whose first backup is made, with the transfer opened from its menu.</summary>
        private static ManagerRun OpenTransfer(string name)
        {
            string dir = Helpers.Installed(name);
            string time = Path.Combine(dir, "MySQL5\\time");
            // A fresh time file puts the trial on day 0.
            File.Create(time).Dispose();
            ManagerRun run = new ManagerRun(dir, "TransForm=Leave", "Продолжить?=Yes");
            // The transfer sends the local backup, so it must exist first.
            Assert.True(Helpers.WaitUntil(() => Helpers.Setting(dir, "BackupFilename") != null), "the first backup is made");
            run.Send("click toolStripMenuItemTransfer");
            run.WaitFor("dialog TransForm");
            return run;
        }

        /// <summary>
        /// ftpPort 0 means the FTP server field is left empty and the port is set to 21.
        /// </summary>
        private static void Fill(ManagerRun run, string address, string email, string password, int ftpPort, string login, string ftpPassword, bool passive)
        {
            run.Send("set TransForm textBoxRemoteShopAddress " + address);
            run.Send("set TransForm textBoxAdminEMail " + email);
            run.Send("set TransForm textBoxAdminPwd " + password);
            run.Send("set TransForm textBoxFTPServer " + (ftpPort == 0 ? "" : "127.0.0.1"));
            run.Send("set TransForm numericUpDownFTPPort " + (ftpPort == 0 ? 21 : ftpPort));
            run.Send("set TransForm textBoxFTPLogin " + login);
            run.Send("set TransForm textBoxFTPPwd " + ftpPassword);
            run.Send("set TransForm checkBoxFTPPassive " + passive);
        }

        [Fact]
        public void TransferPutsTheLocalBackupAndDataOnTheRemoteShop()
        {
            using (ManagerRun run = OpenTransfer("transfer"))
            using (RemoteShop remote = new RemoteShop(run.Dir))
            {
                string backup = Helpers.Setting(run.Dir, "BackupFilename");
                // The address is given without a scheme and with a trailing slash.
                Fill(run, "127.0.0.1:" + remote.HttpPort + "/", "admin@localhost.ru", "remote", remote.FtpPort, "user", "pass", false);
                run.Send("press TransForm buttonTransfer");

                run.WaitFor("dialog MessageBoxForm: Перенос завершен: Перенос данных успешно завершен!", 60);
                Assert.Equal(File.ReadAllBytes(Path.Combine(run.Dir, "Shop", "backups", backup)), File.ReadAllBytes(Path.Combine(remote.Shop, "backups", backup)));
                // The remote data is overwritten with the local data.
                Assert.Equal(File.ReadAllText(Path.Combine(run.Dir, "Shop", "data", "shop.sql")), File.ReadAllText(remote.Data));
                Assert.False(run.Has("Ошибки"));
                Assert.DoesNotContain(run.Lines, l => l.Contains("off its"));
            }
        }

        [Fact]
        public void EachFailedCheckGivesItsOwnMessageAndTheFormStaysUsable()
        {
            using (ManagerRun run = OpenTransfer("transfer-errors"))
            using (RemoteShop remote = new RemoteShop(run.Dir))
            {
                string address = "http://127.0.0.1:" + remote.HttpPort;
                // Counts the error boxes already seen. Each attempt waits for one more, then
                // returns the newest. Lines is locked because the output reader keeps adding to
                // it.
                int seen = 0;
                Func<string> attempt = () =>
                {
                    run.Send("press TransForm buttonTransfer");
                    Assert.True(Helpers.WaitUntil(() => { lock (run.Lines) return run.Lines.FindAll(l => l.Contains("dialog MessageBoxForm: Ошибки: ")).Count > seen; }), "an error message");
                    seen++;
                    lock (run.Lines)
                        return run.Lines.FindLast(l => l.Contains("dialog MessageBoxForm: Ошибки: "));
                };

                // With every field empty, one message lists all six missing fields.
                Fill(run, "", "", "", 0, "", "", true);
                string empty = attempt();
                foreach (string field in new[] { "адрес удаленного магазина", "E-Mail администратора", "пароль администратора", "адрес FTP сервера", "логин для входа на FTP", "пароль для входа на FTP" })
                    Assert.Contains("Необходимо задать " + field, empty);

                Fill(run, address, "admin@localhost.ru", "remote", remote.FtpPort, "user", "wrong", true);
                Assert.EndsWith("Ошибки: Не удается подключиться к FTP", attempt());

                run.Send("set TransForm textBoxFTPPwd pass");
                // An https address is asked over https: a TLS handshake record comes first.
                TcpListener tls = new TcpListener(IPAddress.Loopback, 0);
                tls.Start();
                // Stays -1 if nothing connects.
                int first = -1;
                System.Threading.Thread peer = new System.Threading.Thread(() => { using (TcpClient client = tls.AcceptTcpClient()) first = client.GetStream().ReadByte(); }) { IsBackground = true };
                peer.Start();
                run.Send("set TransForm textBoxRemoteShopAddress https://127.0.0.1:" + ((IPEndPoint)tls.LocalEndpoint).Port);
                Assert.Contains("Не удается определить версию удаленного магазина.", attempt());
                Assert.True(peer.Join(5000), "the https address is asked");
                tls.Stop();
                Assert.Equal(0x16, first);

                run.Send("set TransForm textBoxRemoteShopAddress " + address);
                run.Send("set TransForm textBoxAdminPwd admin");
                // The local admin password is rejected by the remote.
                Assert.EndsWith("Ошибки: Данные администратора удаленного магазина введены неверно.", attempt());

                run.Send("set TransForm textBoxAdminPwd remote");
                remote.Define("SHOP_VERSION", "3.3.0");
                Assert.Contains("Версии локального (3.2.1) и удаленного (3.3.0) магазинов не совпадают.", attempt());

                remote.Define("SHOP_VERSION", "3.2.1");
                // A plain file named images takes the place of the folder, so nothing can be
                // written there.
                Directory.Delete(Path.Combine(remote.Shop, "images"), true);
                File.WriteAllText(Path.Combine(remote.Shop, "images"), "");
                Assert.EndsWith("Ошибки: Директория images удаленного магазина не имеет прав на запись.", attempt());

                // None of the failed attempts touched the remote data.
                Assert.Equal("remote data\n", File.ReadAllText(remote.Data));
            }
        }
    }
}
