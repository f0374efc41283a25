/*
 * These tests drive the whole program through the Ui helpers. Reset sets the adapter version, the
 * database and the update question, Answer scripts the replies to message boxes, and Run starts
 * the program, optionally with a chain of wait conditions and Do steps that act on open forms.
 * Afterwards the tests check the messages that Shown recorded, label texts or database rows. Each
 * test calls Reset first.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using NUnit.Framework;
using SelnoMex.Servo;
using static SelnoMex.Tests.Ui;

namespace SelnoMex.Tests
{
    /// <summary>
    /// The firmware database and what rests on it: the adapter's firmware updates and the
    /// question about updates at start.
    /// </summary>
    public class UpdateTests
    {
        [TestCase("2005", "Updated to 2010")]
        [TestCase("3005", "Updated to 3010")]
        public void AnOlderAdapterIsUpdatedToTheDatabaseImage(string version, string updated)
        {
            Reset(version: version);
            string label = null;
            // Every box is answered with true. label2 is read while the Congratulations box is
            // being answered, so the test sees what the main form shows at that moment; for
            // example, 2005 leads to "Updated to 2010".
            Answer = text => { if (text.StartsWith("Congratulations")) label = Text(Main, "label2"); return true; };
            Run();
            Assert.That(Shown("New HotWire software is available"));
            Assert.That(label, Is.EqualTo(updated));
        }

        [Test]
        public void AnAdapterAt2002IsLeftAlone()
        {
            Reset(version: "2002");
            // Run waits until the main form is visible and reports firmware 2002, then the test
            // checks that no update was offered.
            Run(f => Text(f, "label2") == "Current Firmware: 2002" && f.Visible);
            Assert.That(Shown("New HotWire software"), Is.False);
        }

        [Test]
        public void AnUpdateWhoseVersionDoesNotCheckShutsDown()
        {
            Reset(version: "2005");
            // Writes 2011 as usbversion for key 1, so the stored version no longer agrees with
            // what the update expects, and the program should stop before congratulating.
            Execute("UPDATE Hotwire SET usbversion = @value WHERE key = 1", 2011);
            Run();
            Assert.That(Shown("Shutting down."));
            Assert.That(Shown("Congratulations"), Is.False);
        }

        // Late: the adapter is still away at the first poll after the flash and back by the next.
        [TestCase(false)]
        [TestCase(true)]
        public void TheServoWindowUpdatesAndRollsBackTheAdapter(bool late)
        {
            Reset(version: "2010");
            // The steps run in order: wait for Adopted, click the servo button, wait until a
            // FormServoTest is open, then work in it.
            Run(Adopted,
                Do(f => Click(f, "buttonServoGUI")),
                f => Open<FormServoTest>() != null,
                Do(f =>
                {
                    FormServoTest servo = Open<FormServoTest>();
                    KeepProcessOnClose(servo);
                    // When late is set, a background thread waits for the update message. After
                    // 2.5 s it sets HOTWIRE_COUNT to 0, and 5 s later it sets it back to 1.
                    if (late)
                        new Thread(() =>
                        {
                            while (!Shown("Performing HotWire Update"))
                                Thread.Sleep(50);
                            Thread.Sleep(2500);
                            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "0");
                            Thread.Sleep(5000);
                            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "1");
                        }).Start();
                    Click(servo, "buttonUpdate");
                    Assert.That(Text(servo, "labelUpdateInfo"), Is.EqualTo("Updated to 3010"));
                    // Rollback is tried only after the update reached 3010, and it must bring the
                    // adapter back to 2010.
                    Click(servo, "buttonRollback");
                    Assert.That(Text(servo, "labelUpdateInfo"), Is.EqualTo("Updated to 2010"));
                    CloseServoForm(servo);
                }));
        }

        [Test]
        public void RollbackWithoutAnAdapterSaysSoAndKeepsTheWindow()
        {
            Reset();
            // The StateManager gets null, so the window has no adapter to work with.
            FormServoTest servo = new FormServoTest(new StateManager(null));
            servo.Show();
            KeepProcessOnClose(servo);
            Click(servo, "buttonRollback");
            Assert.That(Shown("HotWire updated, shutting down."), Is.False);
            Assert.That(Text(servo, "textBoxDataReceived"), Is.EqualTo("Cannot Update, unable to find HotWire!"));
            CloseServoForm(servo);
        }

        [Test]
        public void AnsweringNoClearsTheUpdateFlagAndTheQuestionIsNotAskedAgain()
        {
            const string question = "Do you want to check for HotWire/ESC updates?";
            Reset(askForUpdates: true);
            // Only the update question is answered no; every other box gets yes.
            Answer = text => !text.StartsWith(question);
            Run(Adopted);
            Assert.That(Shown(question));
            Assert.That(Query("SELECT updateflag FROM Hotwire WHERE key = 3"), Is.EqualTo(false));
            // Clearing Boxes makes the second Run's Shown check see only boxes raised during that
            // run.
            Boxes.Clear();
            Run(Adopted);
            Assert.That(Shown(question), Is.False);
        }

        [Test]
        public void WithoutTheDatabaseTheProgramWarnsAndGoesOnPolling()
        {
            Reset(database: false);
            Run(Adopted);
            Assert.That(Shown("This computer will NOT support updating your speed control software"));
        }
    
        // The site stand-in answers through http_proxy and the browser stand-in is on PATH (.ci/run).
        [Test]
        public void ANewerVersionOnTheSiteIsOfferedAndItsDownloadOpened()
        {
            Reset(askForUpdates: true);
            // The temporary file's path is passed through BROWSER_LOG, and the assertion reads the
            // address that was opened from it.
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("BROWSER_LOG", log);
            Run(Adopted);
            Assert.That(Shown("A new version of software is \navailable!"));
            Assert.That(File.ReadAllText(log), Does.Contain("http://www.escvendor.example/hotwire/downloads/latest/LanravanHotWire.zip"));
        }

        [Test]
        public void ASiteThatDoesNotAnswerIsReported()
        {
            Reset(askForUpdates: true);
            IWebProxy site = WebRequest.DefaultWebProxy;
            // The proxy points at a loopback port so the request gets no answer. The finally block
            // restores the previous proxy even if Run throws.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:9");
            try
            {
                Run(Adopted);
            }
            finally
            {
                WebRequest.DefaultWebProxy = site;
            }
            Assert.That(Shown("Unable to connect to website, try again later."));
        }
    }
}
