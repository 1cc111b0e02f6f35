using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Answers the dialogs that the program under test shows in this process and records each as
    /// "Type: caption: text". A rule maps a part of that record to an answer: a DialogResult name,
    /// optionally followed by "|value" for each visible text box in tab order, or "Leave" to record
    /// the dialog and let the program close it. Unmatched dialogs are answered OK. A change of a
    /// watched form's controls, or its closing, from another thread than the form's is recorded too.
    /// </summary>
    public class Dialogs : IDisposable
    {
        public readonly List<string> Seen = new List<string>();
        public event Action<string> Shown;
        private readonly string[] rules;
        /// <summary>
        /// Never cleared, so each form is recorded and answered only once, even if it stays visible
        /// for several polls.
        /// </summary>
        private readonly HashSet<Form> handled = new HashSet<Form>();
        private volatile bool stopped;

        public Dialogs(params string[] rules)
        {
            this.rules = rules;
            Thread thread = new Thread(this.Watch);
            thread.IsBackground = true;
            thread.Start();
        }

        public static Form Find(string typeName)
        {
            foreach (Form form in OpenForms())
                if (form.GetType().Name == typeName)
                    return form;
            return null;
        }

        public static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private static List<Form> OpenForms()
        {
            while (true)
            {
                try
                {
                    // The UI thread may open or close a form while this copy is taken, which makes
                    // the enumeration throw; it is retried until one copy succeeds.
                    return new List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms));
                }
                catch (InvalidOperationException) { }
            }
        }

        private void Watch()
        {
            while (!this.stopped)
            {
                Thread.Sleep(100);
                foreach (Form form in OpenForms())
                {
                    // The main form is the program under test, not a dialog, so it is neither
                    // recorded nor answered.
                    if (this.stopped || !form.Visible || this.handled.Contains(form) || form.GetType().Name == "MainForm")
                        continue;
                    this.handled.Add(form);
                    string record = form.GetType().Name + ": " + form.Text;
                    if (form.GetType().Name == "MessageBoxForm")
                        record += ": " + Field(form, "msgbox_text");
                    this.Record(record);
                    this.WatchThreads(form);

                    string answer = "OK";
                    foreach (string rule in this.rules)
                    {
                        // The last '=' splits the rule, so the matched part may itself hold '='.
                        // Every rule is tried, so the last matching rule wins.
                        int eq = rule.LastIndexOf('=');
                        if (record.Contains(rule.Substring(0, eq)))
                            answer = rule.Substring(eq + 1);
                    }
                    if (answer != "Leave")
                        this.Answer(form, answer.Split('|'));
                }
            }
        }

        private void Answer(Form form, string[] answer)
        {
            // The boxes and DialogResult belong to the form's thread. Setting DialogResult on a
            // modal dialog closes it.
            form.BeginInvoke((MethodInvoker)delegate
            {
                List<TextBox> boxes = new List<TextBox>();
                Collect(form, boxes);
                boxes.Sort((a, b) => a.TabIndex.CompareTo(b.TabIndex));
                for (int i = 1; i < answer.Length; i++)
                    boxes[i - 1].Text = answer[i];
                form.DialogResult = (DialogResult)Enum.Parse(typeof(DialogResult), answer[0]);
            });
        }

        private static void Collect(Control parent, List<TextBox> boxes)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is TextBox)
                    boxes.Add((TextBox)control);
                Collect(control, boxes);
            }
        }

        private void Record(string record)
        {
            // WaitFor reads Seen from other threads. Shown is raised outside the lock, on this
            // watcher thread.
            lock (this.Seen)
                this.Seen.Add(record);
            if (this.Shown != null)
                this.Shown(record);
        }

        public void WatchThreads(Control control)
        {
            // The handlers run on the thread that made the change, so InvokeRequired here means a
            // thread other than the control's.
            EventHandler check = (s, e) =>
            {
                if (control.InvokeRequired)
                    this.Record("changed off its form's thread: " + control.Name);
            };
            control.TextChanged += check;
            control.EnabledChanged += check;
            if (control is Form)
                ((Form)control).FormClosing += (s, e) => check(s, e);
            foreach (Control child in control.Controls)
                this.WatchThreads(child);
        }

        /// <summary>Waits until a dialog whose record holds the text has been seen.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                lock (this.Seen)
                    foreach (string record in this.Seen)
                        if (record.Contains(text))
                            return record;
                Thread.Sleep(100);
            }
            lock (this.Seen)
                throw new TimeoutException("No dialog with '" + text + "'; seen: " + string.Join(" / ", this.Seen));
        }

        public void Dispose()
        {
            // The watcher stops after its current pass, up to about 100 ms later; dialogs still
            // open are left as they are.
            this.stopped = true;
        }
    }
}
