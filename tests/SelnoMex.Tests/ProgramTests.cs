/*
 * Tests the main window end to end. Reset lays a fresh database and sets the adapter variables,
 * and then Run spins FormHW's message loop, polling the steps in order every 100 ms until every
 * step has passed or the window closes by itself. Message boxes are answered in the background,
 * and Shown checks their texts afterwards.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using SelnoMex.Servo;
using static SelnoMex.Tests.Ui;

namespace SelnoMex.Tests
{
    /// <summary>
    /// The main window's jobs, run through FormHW with the adapter stand-in behind it.
    /// </summary>
    public class ProgramTests
    {
        [Test]
        public void MainWindowOpensWithItsButtonsAndLabels()
        {
            Reset();
            // The first step waits for the window to show; the second checks it once.
            Run(f => f.Visible && Find<Button>(f, "buttonDataLogs").Visible,
                Do(f =>
                {
                    Assert.That(f.Text, Is.EqualTo("Lanravan HotWire"));
                    Assert.That(Text(f, "label1"), Does.StartWith("Copyright"));
                    // The help picture from skf/Hotwirehelp.gif (1 by 1) took the designer's place.
                    Assert.That(Find<PictureBox>(f, "pictureBox1").Image.Size, Is.EqualTo(new System.Drawing.Size(1, 1)));
                    foreach (string button in new[] { "buttonServoGUI", "buttonHelp", "buttonQuit" })
                        Assert.That(Find<Button>(f, button).Visible, button);
                }));
        }

        [Test]
        public void HelpShowsTheVersionFromTheDatabase()
        {
            Reset();
            Run(Do(f => Click(f, "buttonHelp")));
            // The version text comes from the database that Reset laid.
            Assert.That(Shown("Lanravan HotWire Version 11.3.101"));
        }

        [Test]
        public void ExitClosesTheProgram()
        {
            Reset();
            bool closed = false;
            // closed is read inside the step because Run closes the window afterwards anyway.
            Run(Do(f => { Click(f, "buttonQuit"); closed = f.IsDisposed || !f.Visible; }));
            Assert.That(closed);
        }

        [Test]
        public void OneAdapterIsAdoptedAndItsFirmwareShown()
        {
            Reset(version: "2010");
            Run(Adopted, Do(f => Assert.That(Text(f, "label2"), Is.EqualTo("Current Firmware: 2010"))));
        }

        [TestCase("0", "Unable to find the HotWire!")]
        [TestCase("2", "Found too many USB devices")]
        public void NoAdapterOrSeveralCloseTheProgram(string adapters, string message)
        {
            Reset(adapters: adapters);
            // With no steps, Run returns only when the program closes itself after its message.
            Run();
            Assert.That(Shown(message));
        }

        [Test]
        public void AnAdapterThatGoesAwayIsDroppedAndSearchedFor()
        {
            Reset();
            // ClosesItself never passes, so Run waits for the program to end and does not count
            // that step.
            Run(Adopted, Do(f => Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "0")), ClosesItself);
            Assert.That(Shown("Unable to find the HotWire!"));
        }

        [TestCase("80TM123", typeof(FormR1))]
        [TestCase("B1R0abc", typeof(Form2))]
        [TestCase("FXF0abc", typeof(FormFX))]
        [TestCase("25S2abc", typeof(FormMR))]
        public void TheEscOpensItsSettingsFormAndClosingItBringsTheMainWindowBack(string bootloader, Type settings)
        {
            Reset(esc: bootloader);
            // Open<FormR1> finds each of the four types, because each is a FormR1; the state
            // manager files the form under the first four characters.
            Run(f => Open<FormR1>() != null,
                Do(f =>
                {
                    FormR1 opened = Open<FormR1>();
                    Assert.That(f.Visible, Is.False);
                    Assert.That(opened.GetType(), Is.EqualTo(settings));
                    Assert.That(Text(opened, "labelController"), Does.EndWith(bootloader));
                    StateManager manager = (StateManager)typeof(FormHW).GetField("_statemgr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    Assert.That(manager.GetFormReference(bootloader.Substring(0, 4)), Is.SameAs(opened));
                    // With the ESC cleared, the next poll finds none, so the last step sees the
                    // main window again.
                    Environment.SetEnvironmentVariable("HOTWIRE_ESC", null);
                    opened.Close();
                }),
                f => f.Visible);
        }

        [Test]
        public void AnUnknownEscKeepsThePollingGoing()
        {
            Reset(esc: "ZZZZ123");
            DateTime later = DateTime.Now.AddSeconds(3);
            // For three seconds no form opens; then a known ESC opens one, which shows that
            // polling went on.
            Run(f => DateTime.Now > later,
                Do(f =>
                {
                    Assert.That(Open<FormR1>(), Is.Null);
                    Environment.SetEnvironmentVariable("HOTWIRE_ESC", "8YTM001");
                }),
                f => Open<FormR1>() != null,
                Do(f => { Environment.SetEnvironmentVariable("HOTWIRE_ESC", null); Open<FormR1>().Close(); }));
        }

        [Test]
        public void DataLogsShowsTheGraphAndClosingItBringsTheMainWindowBack()
        {
            Reset();
            Run(Adopted,
                Do(f => Click(f, "buttonDataLogs")),
                f => Open<FormGraphMain>() != null,
                Do(f =>
                {
                    GraphEditor editor = (GraphEditor)Open<FormGraphMain>().Controls[0];
                    Assert.That(editor.Layer[9].Tag, Has.Count.EqualTo(1));
                    Open<FormGraphMain>().Close();
                }),
                f => f.Visible);
        }

        [Test]
        public void ServoGuiOpensTheServoWindowWhichSendsAndGetsBytes()
        {
            Reset();
            Run(Adopted,
                Do(f => Click(f, "buttonServoGUI")),
                f => Open<FormServoTest>() != null,
                Do(f =>
                {
                    FormServoTest servo = Open<FormServoTest>();
                    Assert.That(Text(servo, "labelExplainer"), Does.Contain("servo"));
                    Assert.That(Text(servo, "labelUpdateInfo"), Is.EqualTo("Current Firmware: 2010"));
                    Find<TextBox>(servo, "textBoxDataToSend").Text = "42";
                    Click(servo, "buttonSendData");
                    Click(servo, "buttonGetData");
                    // A sent number is read back; a non-number is refused with a message.
                    Assert.That(Text(servo, "textBoxDataReceived"), Is.EqualTo("Value read was: 42"));
                    Find<TextBox>(servo, "textBoxDataToSend").Text = "abc";
                    Click(servo, "buttonSendData");
                    Assert.That(Text(servo, "labelConnect"), Is.EqualTo("Data was not valid"));
                    // This close removes the handler that would end the whole test process.
                    CloseServoForm(servo);
                }));
        }

        [Test]
        public void AGeneration3AdapterEndsTheProgramFromTheServoWindow()
        {
            Reset(version: "3010");
            Run(Adopted, Do(f => Click(f, "buttonServoGUI")), ClosesItself);
            Assert.That(Shown("Gen3 HotWire is incompatible!"));
            // The servo window outlives Run, so it is closed here in the same way.
            CloseServoForm(Open<FormServoTest>());
        }
    }
}
