/*
 * Runs test bodies that open forms on one dedicated STA thread and answers the dialogs those forms
 * show. Run queues the body onto that thread and starts a WinForms timer that looks at the topmost
 * visible form every 100 ms. Message boxes are recorded in Messages and closed, and a form named
 * by the next step gets that step's action. Any other form is closed once 60 seconds have passed.
 * The caller waits up to three minutes, then rethrows the first captured error. Parallel runs are
 * turned off because all tests share the thread, Messages and the open forms.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELRERIX.Tests
{
    /// <summary>
    /// Runs every test's forms on one UI thread, and answers the dialogs they show: each step acts
    /// on the dialog it names once that dialog is on top; message boxes are noted and closed.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Never marked complete, so the consumer loop lasts for the life of the process; the
        /// thread is a background thread so it does not keep the process alive.
        /// </summary>
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static readonly List<string> Messages = new List<string>();

        static Ui()
        {
            Thread thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
            // WinForms dialogs need a single-threaded apartment, and the state has to be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
        }

        public static void Run(Action body, params (string form, Action<Form> act)[] steps)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                // Each run takes its own copy of the steps, and they are used strictly in order; a
                // form matches when either its Name or its type name equals the step's name.
                Queue<(string form, Action<Form> act)> queue = new Queue<(string, Action<Form>)>(steps);
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
                DateTime giveUp = DateTime.Now.AddSeconds(60);
                timer.Tick += (s, e) =>
                {
                    // The last visible entry in OpenForms is taken as the form on top.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null) return;
                    try
                    {
                        if (top.GetType().Name.Contains("MessageBox"))
                        {
                            Messages.Add(MessageText(top));
                            top.Close();
                        }
                        else if (queue.Count > 0 && (queue.Peek().form == top.Name || queue.Peek().form == top.GetType().Name))
                        {
                            // Posted, so a dialog that the step opens does not stop this timer
                            Action<Form> act = queue.Dequeue().act;
                            top.BeginInvoke((Action)(() =>
                            {
                                // A failing step records its exception and closes its dialog, so
                                // the body is not left waiting on a modal window.
                                try { act(top); }
                                catch (Exception ex) { error = error ?? ex; top.Close(); }
                            }));
                        }
                        else if (DateTime.Now > giveUp)
                        {
                            // After 60 seconds an unmatched dialog is closed, which lets a stuck
                            // ShowDialog return.
                            top.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        error = error ?? ex;
                        top.Close();
                    }
                };
                // Messages is cleared before the body runs, so afterwards it holds only this run's
                // message boxes.
                Messages.Clear();
                timer.Start();
                try
                {
                    // A modal dialog opened by the body runs its own message loop, so the timer
                    // keeps ticking while the dialog is shown.
                    body();
                    Assert.True(queue.Count == 0, "Dialog never shown: " + (queue.Count > 0 ? queue.Peek().form : ""));
                }
                catch (Exception ex)
                {
                    // error ?? ex keeps the first failure, so a step's exception is reported ahead
                    // of the assertion failures it causes later.
                    error = error ?? ex;
                }
                finally
                {
                    timer.Dispose();
                    // ToList takes a snapshot, because disposing a form removes it from OpenForms
                    // during the loop.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
                    done.Set();
                }
            });
            Assert.True(done.Wait(TimeSpan.FromMinutes(3)), "The UI thread did not finish");
            // Capture keeps the exception's original stack trace when it is rethrown on the test
            // thread.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        static string MessageText(Form box)
        {
            // Reads the box's private string field whose name contains "text", and falls back to
            // the window caption when there is none.
            FieldInfo field = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.FieldType == typeof(string) && f.Name.Contains("text"));
            return field == null ? box.Text : (string)field.GetValue(box);
        }

        // Lets the program's own events run until the condition holds
        public static void PumpUntil(Func<bool> condition)
        {
            DateTime giveUp = DateTime.Now.AddSeconds(60);
            while (!condition())
            {
                Assert.True(DateTime.Now < giveUp, "Timed out waiting");
                // DoEvents works on the calling thread's messages, so this is meant to be called
                // from inside a Run body.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        public static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all nested controls and throws unless exactly one control has that name.
            return (T)root.Controls.Find(name, true).Single();
        }

        public static void Click(Control root, string name)
        {
            Find<Button>(root, name).PerformClick();
        }

        // The button whose caption is given, for the forms built from a layout
        public static void ClickText(Control root, string text)
        {
            // Clicks the first match in depth-first order, parent before children.
            All(root).OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control inner in All(c)) yield return inner;
            }
        }

        // Answers Mono's file dialog with the given file
        public static (string, Action<Form>) ChooseFile(string path)
        {
            return ("DialogForm", f =>
            {
                // The visible editable drop-down is taken to be the file name box.
                All(f).OfType<ComboBox>().First(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ClickText(f, "Open");
            });
        }

        public static T Field<T>(object target, string name)
        {
            // An unknown field name gives null from GetField, and the call then throws
            // NullReferenceException.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).GetValue(target);
        }

        // A new name for each run, since the stand-in server keeps its data
        public static string Unique(string prefix)
        {
            // Appends the first 8 hex digits of a new GUID, so "acct" becomes a 12-character name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
