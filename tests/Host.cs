using System;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Copied into an install folder and started there as "mono ManagerHost.exe host [rules]", it runs
    /// Manager.exe's own entry point, so that Application.StartupPath is that folder, and answers the
    /// manager's dialogs by the rules (see Dialogs), printing each as "dialog ...". Lines on standard
    /// input act on the manager's form: "click field" clicks a menu item, "enabled field" prints it.
    /// </summary>
    static class Host
    {
        [STAThread]
        static void Main(string[] args)
        {
            Dialogs dialogs = new Dialogs(args);
            dialogs.Shown += record => Print("dialog " + record);

            Thread input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    string[] command = line.Split(' ');
                    Form form;
                    while ((form = Dialogs.Find("MainForm")) == null)
                        Thread.Sleep(100);
                    ToolStripMenuItem item = (ToolStripMenuItem)Dialogs.Field(form, command[1]);
                    if (command[0] == "click")
                        form.BeginInvoke((MethodInvoker)item.PerformClick);
                    else
                        Print("enabled " + command[1] + " " + item.Enabled);
                }
            });
            input.IsBackground = true;
            input.Start();

            typeof(Manager.MainForm).Assembly.EntryPoint.Invoke(null, null);
            Print("exited");
        }

        private static void Print(string line)
        {
            lock (typeof(Host))
            {
                Console.WriteLine(line);
                Console.Out.Flush();
            }
        }
    }
}
