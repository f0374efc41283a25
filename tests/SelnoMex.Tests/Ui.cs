/*
 * Runs the program's windows inside the tests as a user would: the main window's message loop
 * runs until the test's steps are done, and every message box it shows (MyMessageBox or
 * MessageBox) is answered from the test and its text recorded. The database beside the program
 * is laid fresh for each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CustomMessageBox;
using Mono.Data.Sqlite;
using NUnit.Framework;

namespace SelnoMex.Tests
{
    static class Ui
    {
        /// <summary>Texts of the boxes answered so far.</summary>
        public static readonly List<string> Boxes = new List<string>();

        /// <summary>Given a box's text, true presses OK or Yes, false Cancel or No.</summary>
        public static Func<string, bool> Answer = text => true;

        static readonly string Database = Path.Combine(Application.StartupPath, "lanravan2.esc");
        static readonly string Pristine = Path.Combine(Path.GetTempPath(), "lanravan2-pristine.esc");
        static readonly HashSet<Form> answered = new HashSet<Form>();

        static Ui()
        {
            File.Copy(Database, Pristine, true);
            Thread answerer = new Thread(AnswerBoxes);
            answerer.IsBackground = true;
            answerer.Start();
        }

        /// <summary>
        /// Lays a fresh database (or none), sets the adapter stand-in, and clears the boxes.
        /// </summary>
        public static void Reset(bool database = true, bool askForUpdates = false, string adapters = "1", string version = "2010", string esc = null)
        {
            foreach (Form left in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (left is Servo.FormServoTest)
                    CloseServoForm(left);
                else
                    left.Close();
            }
            File.Delete(Database);
            if (database)
            {
                File.Copy(Pristine, Database);
                Execute("UPDATE Hotwire SET updateflag = @value", askForUpdates);
            }
            // Another adapter is plugged in: the stand-in takes the version from a changed text.
            Environment.SetEnvironmentVariable("HOTWIRE_VERSION", "none");
            USBExpress.UsbDevice.GetAllDevices();
            Environment.SetEnvironmentVariable("HOTWIRE_VERSION", version);
            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", adapters);
            Environment.SetEnvironmentVariable("HOTWIRE_ESC", esc);
            lock (Boxes)
                Boxes.Clear();
            Answer = text => true;
        }

        public static bool Shown(string text)
        {
            lock (Boxes)
                return Boxes.Any(b => b.Contains(text));
        }

        public static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().FirstOrDefault();
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Runs the main window until it closes by itself or until each step, polled in turn on
        /// its message loop, has returned true; then closes it. Returns the closed window.
        /// </summary>
        public static FormHW Run(params Func<FormHW, bool>[] steps)
        {
            FormHW form = Main = new FormHW();
            int done = 0;
            bool busy = false;
            DateTime deadline = DateTime.Now.AddSeconds(90);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                if (busy)
                    return;
                busy = true;
                if (done < steps.Length && steps[done](form))
                    done++;
                busy = false;
                if (done == steps.Length && steps.Length > 0 || DateTime.Now > deadline)
                {
                    timer.Stop();
                    if (!form.IsDisposed)
                        form.Close();
                }
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            // The process would end here; a window closed after an update has restarted its
            // adapter timer, which must not go on into the next test.
            ((System.Windows.Forms.Timer)typeof(FormHW).GetField("tmrLookForHotWire", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Enabled = false;
            int needed = steps.Length > 0 && steps[steps.Length - 1] == ClosesItself ? steps.Length - 1 : steps.Length;
            Assert.That(done, Is.EqualTo(needed), "The program stopped before the test's steps were done");
            Assert.That(DateTime.Now, Is.LessThan(deadline), "The program did not finish in time");
            return form;
        }

        /// <summary>A step: the main window has adopted an adapter and shows its firmware.</summary>
        public static bool Adopted(FormHW f)
        {
            return Text(f, "label2").StartsWith("Current Firmware: ");
        }

        /// <summary>The last step of a run that the program ends by itself.</summary>
        public static readonly Func<FormHW, bool> ClosesItself = f => false;

        /// <summary>A step that does something once.</summary>
        public static Func<FormHW, bool> Do(Action<FormHW> action)
        {
            return f => { action(f); return true; };
        }

        /// <summary>The main window of the current run.</summary>
        public static FormHW Main;

        public static string Text(Control form, string name)
        {
            return Find<Control>(form, name).Text;
        }

        public static void Click(Control form, string name)
        {
            Find<Button>(form, name).PerformClick();
        }

        public static void Execute(string sql, object value)
        {
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Database))
            using (SqliteCommand command = new SqliteCommand(sql, db))
            {
                db.Open();
                command.Parameters.AddWithValue("@value", value);
                command.ExecuteNonQuery();
            }
        }

        public static object Query(string sql)
        {
            using (SqliteConnection db = new SqliteConnection("Data Source=" + Database))
            using (SqliteCommand command = new SqliteCommand(sql, db))
            {
                db.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Takes from the servo test window its handler that ends the whole process on closing.
        /// </summary>
        public static void KeepProcessOnClose(Form servo)
        {
            Delegate exit = Delegate.CreateDelegate(typeof(System.ComponentModel.CancelEventHandler), servo, "FormServoTest_Closing");
            servo.Closing -= (System.ComponentModel.CancelEventHandler)exit;
        }

        /// <summary>
        /// Closes the servo test window without its handler that ends the whole process.
        /// </summary>
        public static void CloseServoForm(Form servo)
        {
            KeepProcessOnClose(servo);
            servo.Close();
        }

        static void AnswerBoxes()
        {
            while (true)
            {
                Thread.Sleep(50);
                try
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (!(box is MyMessageBox || box.GetType().Name == "MessageBoxForm") || !box.IsHandleCreated || !box.Visible || answered.Contains(box))
                            continue;
                        box.BeginInvoke((MethodInvoker)(() => Press(box)));
                        answered.Add(box);
                    }
                }
                catch (Exception)
                {
                    // The forms changed while they were looked at: look again.
                }
            }
        }

        static void Press(Form box)
        {
            string text = box is MyMessageBox
                ? box.Controls.OfType<Label>().First().Text
                : (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            lock (Boxes)
                Boxes.Add(text);
            string[] wanted = Answer(text) ? new[] { "OK", "Yes" } : new[] { "Cancel", "No" };
            Button[] buttons = box.Controls.OfType<Button>().ToArray();
            (buttons.FirstOrDefault(b => wanted.Contains(b.Text.Replace("&", ""))) ?? buttons[0]).PerformClick();
        }
    }
}
