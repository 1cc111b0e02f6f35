using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Copied into an install folder and started there as "mono ManagerHost.exe [rules]", it runs
    /// Manager.exe's own entry point, so that Application.StartupPath is that folder, and answers the
    /// manager's dialogs by the rules (see Dialogs), printing each as "dialog ...". Lines on standard
    /// input act on the manager's forms: "click field" clicks a menu item of MainForm, "enabled field"
    /// prints whether it is enabled, "leftclick notifyIcon" raises the icon's MouseUp with the left
    /// button as Mono's tray window does, "visible field" prints whether a control is shown, "set Form
    /// field value" fills a field of an open form and "press Form button" clicks its button once it
    /// is enabled.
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
                    string[] command = line.Split(new[] { ' ' }, 4);
                    if (command[0] == "set" || command[0] == "press")
                    {
                        Form owner;
                        while ((owner = Dialogs.Find(command[1])) == null)
                            Thread.Sleep(100);
                        Control control = (Control)Dialogs.Field(owner, command[2]);
                        while (command[0] == "press" && !control.Enabled)
                            Thread.Sleep(100);
                        owner.BeginInvoke((MethodInvoker)delegate
                        {
                            if (command[0] == "press")
                                ((Button)control).PerformClick();
                            else if (control is CheckBox)
                                ((CheckBox)control).Checked = bool.Parse(command[3]);
                            else if (control is NumericUpDown)
                                ((NumericUpDown)control).Value = int.Parse(command[3]);
                            else
                                control.Text = command.Length > 3 ? command[3] : "";
                        });
                        continue;
                    }
                    Form form;
                    while ((form = Dialogs.Find("MainForm")) == null)
                        Thread.Sleep(100);
                    object item = Dialogs.Field(form, command[1]);
                    if (command[0] == "click")
                        form.BeginInvoke((MethodInvoker)((ToolStripMenuItem)item).PerformClick);
                    else if (command[0] == "leftclick")
                        form.BeginInvoke((MethodInvoker)(() => typeof(NotifyIcon).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) })));
                    else if (command[0] == "visible")
                        form.BeginInvoke((MethodInvoker)(() => Print("visible " + command[1] + " " + ((Control)item).Visible)));
                    else
                        Print("enabled " + command[1] + " " + ((ToolStripItem)item).Enabled);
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
                Console.WriteLine(line.Replace("\r\n", " | "));
                Console.Out.Flush();
            }
        }
    }
}
