/*
 * Runs the program's Main on an STA thread of its own, with a WinForms timer that polls the open
 * forms every 50 ms. Each tick answers at most one message box or connected-users dialog and
 * records what it showed. On the first tick that finds SelectOptions visible, it queues the test's
 * steps onto that window and then closes it. A failure from the steps or from Main is carried back
 * and rethrown on the calling thread after the join. Get, Text, Call, Click and ClickLink read
 * Window, so they work only from inside the steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace AutoUpdate2.Tests
{
    /// <summary>
    /// Starts the program as it starts itself (Program.Main, on a thread of its own), answers its message boxes and
    /// the connected-users dialog, runs a test's steps on the window once it is shown, then closes it.
    /// </summary>
    public class Ui
    {
        /// <summary>
        /// Text of each message box, in the order they were answered.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// A copy of the grid's table for each showing of the dialog, taken before it is answered.
        /// </summary>
        public readonly List<DataTable> ConnectedUsers = new List<DataTable>();

        /// <summary>
        /// The answer to a message box, from its text; by default OK, Yes or Retry.
        /// </summary>
        public Func<string, DialogResult> Answer = text => DialogResult.None;

        /// <summary>
        /// The answers to the connected-users dialog, one a time it is shown; Cancel once they run out.
        /// </summary>
        public readonly Queue<DialogResult> ConnectedUsersAnswers = new Queue<DialogResult>();

        /// <summary>
        /// Null until the timer first sees SelectOptions visible.
        /// </summary>
        public SelectOptions Window { get; private set; }

        public T Get<T>(string field)
        {
            return (T)typeof(SelectOptions).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Window);
        }

        public string Text(string control)
        {
            return Get<Control>(control).Text;
        }

        public object Call(string method, params object[] arguments)
        {
            // Matches by name and parameter count only, so two private overloads with the same
            // count make Single throw. Exceptions from the method arrive wrapped in
            // TargetInvocationException.
            return typeof(SelectOptions).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
                .Single(m => m.Name == method && m.GetParameters().Length == arguments.Length).Invoke(Window, arguments);
        }

        public void Click(string button)
        {
            Get<Button>(button).PerformClick();
        }

        public void ClickLink(string link)
        {
            LinkLabel label = Get<LinkLabel>(link);
            // Raises the protected event with the first link, or with a null link when the label
            // has none.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links.Count > 0 ? label.Links[0] : null) });
        }

        public void Run(Action steps)
        {
            // Main's named mutex goes away with its finalizer once the thread that owned it has ended.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                bool started = false;
                // This timer ticks on the message loop that Main runs on this thread, so it works
                // only once Main is pumping.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        // A form that already has a DialogResult is still closing, and skipping it
                        // keeps it from being answered twice.
                        if (!form.Visible || form.DialogResult != DialogResult.None)
                            continue;
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            string text = (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            MessageBoxButtons buttons = (MessageBoxButtons)form.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            Messages.Add(text);
                            DialogResult answer = Answer(text);
                            // A YesNo box whose Answer returns None gets Yes, and a RetryCancel
                            // box gets Retry.
                            form.DialogResult = answer != DialogResult.None ? answer
                                : buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes
                                : buttons == MessageBoxButtons.RetryCancel ? DialogResult.Retry : DialogResult.OK;
                            // Returning handles one dialog per tick. Any other open dialog is
                            // answered on a later tick.
                            return;
                        }
                        if (form is DisplayConnectedUser)
                        {
                            DataGridView grid = form.Controls.OfType<DataGridView>().First();
                            ConnectedUsers.Add(((DataTable)grid.DataSource).Copy());
                            // With two queued answers, the third showing of the dialog gets
                            // Cancel.
                            form.DialogResult = ConnectedUsersAnswers.Count > 0 ? ConnectedUsersAnswers.Dequeue() : DialogResult.Cancel;
                            return;
                        }
                    }
                    SelectOptions window = Application.OpenForms.OfType<SelectOptions>().FirstOrDefault();
                    if (window != null && window.Visible && !started)
                    {
                        // Set before the steps are queued, so a later tick never queues them a
                        // second time.
                        started = true;
                        Window = window;
                        // Mono fires no timer while its own Tick runs: the steps run outside it, so their message boxes are answered.
                        window.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                steps();
                            }
                            catch (Exception ex)
                            {
                                // Reflection calls made through Call wrap the real exception, so
                                // the inner one is kept.
                                failure = ex is TargetInvocationException ? ex.InnerException : ex;
                            }
                            // Runs even after a failure, which lets Main's loop end so the thread
                            // can finish.
                            window.Close();
                        }));
                    }
                };
                timer.Start();
                try
                {
                    typeof(SelectOptions).Assembly.GetType("AutoUpdate2.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                        .Invoke(null, new object[] { new string[0] });
                }
                catch (TargetInvocationException ex)
                {
                    // A failure from the steps takes precedence over one from Main.
                    failure = failure ?? ex.InnerException;
                }
                timer.Dispose();
            });
            // WinForms needs a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(TimeSpan.FromMinutes(5)))
                throw new TimeoutException("The program did not close.");
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }
}
