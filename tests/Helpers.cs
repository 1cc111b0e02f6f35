using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Helpers
    {
        public const string PipeName = "ObtaLia Pro test manager";
        public static readonly string Shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "ObtaLia Pro - локальная пробная версия.lnk");

        /// <summary>A new folder for one test; the installer's cwd, where it puts "C:\Tmp", is the work root.</summary>
        public static string NewDir(string name)
        {
            string root = Path.Combine(Path.GetTempPath(), "obtalia-tests");
            Directory.CreateDirectory(root);
            // On Unix "C:\Tmp" is a relative name, so it ends up under this root. A relative
            // folder name given to the installer resolves here too.
            Directory.SetCurrentDirectory(root);
            // The folder itself is not created. Example: "install" gives
            // ".../obtalia-tests/install-3f9a1c".
            string dir = Path.Combine(root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            return dir;
        }

        /// <summary>
        /// Runs the installer's MainForm as its Program.cs does, with the folder typed in, double-clicks
        /// "Установить" once the form is shown, and waits until the install ends: the form closed, or usable again.
        /// </summary>
        public static Dialogs RunInstaller(string dir, Action<string> duringInstall, params string[] rules)
        {
            Dialogs dialogs = new Dialogs(rules);
            JalvaTra.MainForm form = null;
            bool closed = false;
            Thread ui = new Thread(() =>
            {
                form = new JalvaTra.MainForm();
                ((TextBox)Dialogs.Field(form, "textBoxInstallDir")).Text = dir;
                dialogs.WatchThreads(form);
                Button button = (Button)Dialogs.Field(form, "buttonInstall");
                // Both clicks run in one queued call, one straight after the other, before the
                // form handles any other message.
                form.Shown += (s, e) => form.BeginInvoke((MethodInvoker)delegate { button.PerformClick(); button.PerformClick(); });
                Application.Run(form);
                form.Dispose();
                closed = true;
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            Button install = null;
            DateTime until = DateTime.Now.AddSeconds(120);
            bool started = false;
            // Polls every 5 ms. started is set once the button is disabled, and the loop ends when
            // it is enabled again. duringInstall is called on every poll once the button is found,
            // before the install starts as well.
            while (!closed && DateTime.Now < until)
            {
                Thread.Sleep(5);
                install = install ?? (form == null ? null : (Button)Dialogs.Field(form, "buttonInstall"));
                if (install == null)
                    continue;
                if (!install.Enabled)
                    started = true;
                else if (started)
                    break;
                if (duringInstall != null)
                    duringInstall(dir);
            }
            // A successful install closes the form itself just after it re-enables the button.
            ui.Join(1000);
            if (!closed)
            {
                // Reached when the form stayed open, which here must mean a failed install that
                // left the button usable.
                Assert.True(started && install.Enabled, "the form is usable again");
                form.Invoke((MethodInvoker)form.Close);
                ui.Join(10000);
            }
            dialogs.Dispose();
            return dialogs;
        }

        /// <summary>Installs into the folder, quits the manager the installer started, and leaves the folder as the installer made it.</summary>
        public static void Install(string dir)
        {
            RunInstaller(dir, null);
            QuitManager();
            WaitGone(dir);
            // The manager writes these two when it runs; the installer does not.
            File.Delete(Path.Combine(dir, "MySQL5\\time"));
            File.Delete(Path.Combine(dir, "settings.xml"));
        }

        private static string template;

        /// <summary>
        /// A folder laid out by the installer: one install per run, copied for each test with the
        /// paths that the installer wrote into the configs pointed at the copy.
        /// </summary>
        public static string Installed(string name)
        {
            // One real install per test run; every later call copies it.
            if (template == null)
            {
                template = NewDir("template");
                Install(template);
            }
            string dir = NewDir(name);
            Copy(template, dir);
            foreach (string conf in new[] { "Apache2.2/conf/httpd.conf", "php5/php.ini", "MySQL5/my.ini" })
                File.WriteAllText(Path.Combine(dir, conf), File.ReadAllText(Path.Combine(dir, conf)).Replace(template, dir));
            return dir;
        }

        public static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string sub in Directory.GetDirectories(from))
                Copy(sub, Path.Combine(to, Path.GetFileName(sub)));
        }

        /// <summary>Sends "Quit" over the manager's pipe, as the installer does, and gives the answer.</summary>
        public static string QuitManager()
        {
            using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut))
            {
                // Throws when no manager takes the pipe within 10 s. The manager's answer is one
                // line.
                pipe.Connect(10000);
                byte[] quit = System.Text.Encoding.UTF8.GetBytes("Quit\n");
                pipe.Write(quit, 0, quit.Length);
                pipe.Flush();
                return new StreamReader(pipe).ReadLine();
            }
        }

        /// <summary>Ids of the processes whose command line names a file in the folder.</summary>
        public static List<int> ProcessesIn(string dir)
        {
            List<int> ids = new List<int>();
            foreach (string proc in Directory.GetDirectories("/proc"))
            {
                int id;
                if (!int.TryParse(Path.GetFileName(proc), out id) || id == Process.GetCurrentProcess().Id)
                    continue;
                try
                {
                    // cmdline holds the arguments separated by NULs. The trailing "/" keeps a
                    // sibling such as "install-abcd" from matching "install-abc".
                    if (File.ReadAllText(Path.Combine(proc, "cmdline")).Contains(dir + "/"))
                        ids.Add(id);
                }
                catch { }
            }
            return ids;
        }

        public static bool WaitGone(string dir, int seconds = 20)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (ProcessesIn(dir).Count > 0)
            {
                // Gives false on timeout instead of throwing, so callers decide whether that fails
                // the test.
                if (DateTime.Now > until)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        public static void KillIn(string dir)
        {
            foreach (int id in ProcessesIn(dir))
            {
                // The process may already be gone.
                try { Process.GetProcessById(id).Kill(); } catch { }
            }
            WaitGone(dir);
        }

        public static bool WaitUntil(Func<bool> condition, int seconds = 30)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until)
                    return false;
                Thread.Sleep(200);
            }
            return true;
        }

        public static string Setting(string dir, string name)
        {
            try
            {
                var element = System.Xml.Linq.XDocument.Load(Path.Combine(dir, "settings.xml")).Root.Element(name);
                return element == null ? null : element.Value;
            }
            catch (IOException) { return null; }
            catch (System.Xml.XmlException) { return null; }
        }
    }

    /// <summary>Manager.exe started in an install folder through the test host (Host.cs).</summary>
    class ManagerRun : IDisposable
    {
        public readonly string Dir;
        public readonly Process Process;
        public readonly List<string> Lines = new List<string>();

        public ManagerRun(string dir, params string[] rules)
        {
            this.Dir = dir;
            string host = Path.Combine(dir, "ManagerHost.exe");
            // Run from the install folder, so Application.StartupPath is that folder. The host
            // gets Manager.exe's config because the runtime reads the config named after the
            // running executable.
            File.Copy(typeof(Host).Assembly.Location, host, true);
            File.Copy(Path.Combine(dir, "Manager.exe.config"), host + ".config", true);
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + host + "\" " + string.Join(" ", rules.Select(r => "\"" + r + "\"")));
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            this.Process = Process.Start(psi);
            // Lines arrive on a thread-pool thread; readers lock the list too.
            this.Process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (this.Lines) this.Lines.Add(e.Data); };
            this.Process.BeginOutputReadLine();
        }

        public void Send(string command)
        {
            this.Process.StandardInput.WriteLine(command);
            this.Process.StandardInput.Flush();
        }

        public string WaitFor(string text, int seconds = 30)
        {
            string found = null;
            Helpers.WaitUntil(() => { lock (this.Lines) found = this.Lines.FirstOrDefault(l => l.Contains(text)); return found != null; }, seconds);
            lock (this.Lines)
                Assert.True(found != null, "No line with '" + text + "'; seen: " + string.Join(" / ", this.Lines));
            return found;
        }

        public bool Has(string text)
        {
            lock (this.Lines)
                return this.Lines.Any(l => l.Contains(text));
        }

        /// <summary>The stand-in servers of this install that run, by name.</summary>
        public List<string> Servers()
        {
            // The host and the manager run under mono and are dropped, leaving the native server
            // executables. An empty name marks a process that exited meanwhile.
            return Helpers.ProcessesIn(this.Dir).Select(id => { try { return Process.GetProcessById(id).ProcessName; } catch { return ""; } }).Where(n => n != "mono-sgen" && n != "mono" && n != "").ToList();
        }

        public void Dispose()
        {
            // The host's command line names a file in the folder, so it is killed along with the
            // servers.
            Helpers.KillIn(this.Dir);
        }
    }
}
