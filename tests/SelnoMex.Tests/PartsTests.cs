/*
 * Checks the lower layers one at a time: the number helper, the USB devices as HOTWIRE_COUNT sets
 * them, hex records, the XOR coding of the flash image, both temperature conversions and dragging
 * on the graph editor. Only the flash test runs the main window, through Reset and Run; the drag
 * test calls the canvas's mouse handlers directly.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GraphLib;
using NUnit.Framework;
using SelnoMex.Data;
using USBExpress;
using static SelnoMex.Tests.Ui;

namespace SelnoMex.Tests
{
    /// <summary>
    /// The parts the jobs rest on: the libraries, the firmware records, the temperature
    /// conversion and the graph canvas.
    /// </summary>
    public class PartsTests
    {
        [Test]
        public void MostSignificantDigitKeepsThePowerOfTenAndTheSign()
        {
            // The result is the power of ten of the leading digit, not the digit itself, and it
            // keeps the sign: -0.5 gives -0.1.
            Assert.That(Utilities.MostSignificantDigit(235), Is.EqualTo(100));
            Assert.That(Utilities.MostSignificantDigit(0.05f), Is.EqualTo(0.01f).Within(1e-6));
            Assert.That(Utilities.MostSignificantDigit(-0.5f), Is.EqualTo(-0.1f).Within(1e-6));
        }

        [Test]
        public void UsbDeviceMapsDriverErrorsAndRefusesLongWrites()
        {
            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "1");
            // HOTWIRE_COUNT sets how many devices GetAllDevices reports; device is opened through
            // its Stream below, while unopened never is.
            UsbDevice device = UsbDevice.GetAllDevices()[0], unopened = UsbDevice.GetAllDevices()[0];
            Assert.That(device.DeviceName, Is.EqualTo("HotWire"));
            Assert.That(() => device.Stream.Write(new byte[4097], 0, 4097), Throws.TypeOf<UsbException>().With.Message.EqualTo("Max Write Size is: 4096"));
            // Once the count drops to zero, the handle that is already open stops answering, and a
            // fresh Open finds nothing.
            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "0");
            Assert.That(() => device.Stream.Write(new byte[3], 0, 3), Throws.TypeOf<UsbException>().With.Message.EqualTo("Invalid Device Handle"));
            Assert.That(() => unopened.Open(), Throws.TypeOf<UsbException>().With.Message.EqualTo("Device Not Found"));
        }

        [Test]
        public void EachStreamKeepsItsOwnHandleAndOffsetsAndClosingLetsTheDeviceOpenAgain()
        {
            Environment.SetEnvironmentVariable("HOTWIRE_COUNT", "2");
            UsbDevice[] devices = UsbDevice.GetAllDevices();
            Stream first = devices[0].Stream, second = devices[1].Stream;
            // A VERSION packet written from offset 2; its answer read in at offset 1.
            first.Write(new byte[] { 9, 9, 1, 0, 0 }, 2, 3);
            byte[] answer = { 0xAA, 0, 0, 0, 0, 0 };
            // The second device was sent nothing, so it reads 0 bytes. The first reads from offset
            // 1, so answer[0] keeps 0xAA and answer[1] takes the reply's first byte, 1.
            Assert.That(second.Read(answer, 1, 5), Is.EqualTo(0));
            Assert.That(first.Read(answer, 1, 5), Is.GreaterThanOrEqualTo(3));
            Assert.That(new[] { answer[0], answer[1] }, Is.EqualTo(new byte[] { 0xAA, 1 }));
            // Disposing the stream closes its device, so the same stream's next write fails.
            first.Dispose();
            Assert.That(devices[0].IsOpen, Is.False);
            Assert.That(() => first.Write(new byte[] { 1, 0, 0 }, 0, 3), Throws.TypeOf<UsbException>().With.Message.EqualTo("Invalid Device Handle"));
            // Taking Stream after Close opens the device again; the last Close leaves it closed
            // for the next test.
            devices[1].Close();
            devices[1].Stream.Write(new byte[] { 1, 0, 0 }, 0, 3);
            devices[1].Close();
        }

        [Test]
        public void HexRecordsParseAndABadLineThrows()
        {
            // Here the checksum 1B is 0x100 minus 0xE5, the low byte of 03+00+00+00+07+DA+01.
            HexRecord[] records = HexRecord.CreateHexRecords(":0300000007DA011B\n:00000001FF\n");
            Assert.That(records[0].Data, Is.EqualTo(new byte[] { 7, 0xDA, 1 }));
            Assert.That(records[1].Type, Is.EqualTo(1));
            // These three lines differ from the good one by their checksum, by non-hex digits and
            // by a missing colon.
            Assert.That(() => HexRecord.CreateHexRecords(":0300000007DA011C"), Throws.TypeOf<FormatException>());
            Assert.That(() => HexRecord.CreateHexRecords(":03000000GGDA011B"), Throws.TypeOf<FormatException>());
            Assert.That(() => HexRecord.CreateHexRecords("0300000007DA011B"), Throws.TypeOf<FormatException>());
        }

        [Test]
        public void GetFlashChainsTheXorKeyOverTheDataRecords()
        {
            Reset();
            Run(Do(f =>
            {
                HexRecord[] plain = f.GetFlashNoXorKey(), coded = f.GetFlash(false);
                // The key starts at 7 and gains 0x0D per byte of type-0 records only, wrapping as
                // a byte, so the third data byte is XORed with 33.
                byte key = 7;
                for (int r = 0; r < plain.Length; r++)
                    for (int i = 0; i < plain[r].Data.Length && plain[r].Type == 0; i++, key += 0x0D)
                        Assert.That(coded[r].Data[i], Is.EqualTo(plain[r].Data[i] ^ key));
                Assert.That(plain[plain.Length - 1].Type, Is.EqualTo(1));
            }));
        }

        [Test]
        public void EscTemperaturesConvertInThreeBands()
        {
            ConvertTemps convert = new ConvertTemps();
            Assert.That(convert.convertEscTemps(new ArrayList { 20.0, 50.0, 100.0 }, false), Is.EqualTo(new[] { 68, 111, 162 }).Within(0.01));
            Assert.That(convert.getMaxValue(), Is.EqualTo(162).Within(0.01));
            // Each flagged result is the unflagged one passed through (x − 32) / 1.8, e.g. (111 −
            // 32) / 1.8 = 43.89.
            Assert.That(convert.convertEscTemps(new ArrayList { 20.0, 50.0, 100.0 }, true), Is.EqualTo(new[] { 20, 43.89, 72.22 }).Within(0.01));
            Assert.That(convert.convertEscTempDatapoint(50, false), Is.EqualTo(111).Within(0.01));
            Assert.That(convert.convertEscTempDatapoint(100, true), Is.EqualTo(72.22).Within(0.01));
        }

        [Test]
        public void MotorTemperaturesConvertInThreeBands()
        {
            ConvertTemps convert = new ConvertTemps();
            // Motor bands differ from ESC ones: 50 gives 115.41, and (182 − 32) / 1.8 = 83.33.
            Assert.That(convert.convertMotorTemps(new ArrayList { 20.0, 50.0, 100.0 }, false), Is.EqualTo(new[] { 68, 115.41, 182 }).Within(0.01));
            Assert.That(convert.getMaxValue(), Is.EqualTo(182).Within(0.01));
            Assert.That(convert.convertMotorTemps(new ArrayList { 20.0, 50.0, 100.0 }, true), Is.EqualTo(new[] { 20, 46.34, 83.33 }).Within(0.01));
            Assert.That(convert.convertMotorTempDatapoint(50, false), Is.EqualTo(115.41).Within(0.01));
            Assert.That(convert.convertMotorTempDatapoint(100, true), Is.EqualTo(83.33).Within(0.01));
        }

        [Test]
        public void ATemperatureListHoldingANonDoubleComesBackAsItWas()
        {
            // The 50 is a boxed int, so both conversions hand back the very list they got.
            ArrayList temps = new ArrayList { 20.0, 50 };
            Assert.That(new ConvertTemps().convertEscTemps(temps, false), Is.SameAs(temps));
            Assert.That(new ConvertTemps().convertMotorTemps(temps, true), Is.SameAs(temps));
        }

        [Test]
        public void DraggingANodeMovesItAndItsEdgesFollow()
        {
            using (Form form = new Form())
            {
                GraphEditor editor = new GraphEditor();
                form.Controls.Add(editor);
                form.Show();
                // Hovering with no button sends Enter to the node at (160, 60), which turns
                // Layer[3] red.
                Mouse(editor, "OnMouseMove", MouseButtons.None, 160, 60);
                Assert.That(editor.Layer[3].Brush, Is.EqualTo(Brushes.Red));
                // A single move carries the node the whole way from the press point to (260, 250).
                Mouse(editor, "OnMouseDown", MouseButtons.Left, 160, 60);
                Mouse(editor, "OnMouseMove", MouseButtons.Left, 260, 250);
                Mouse(editor, "OnMouseUp", MouseButtons.Left, 260, 250);
                // MoveToFront put the dragged node last among the nodes.
                RectangleF node = editor.Layer[9].FullBounds;
                Assert.That(node.Location, Is.EqualTo(new PointF(250, 242.5f)));
                // Each edge in the node's Tag list now ends at the release point.
                foreach (UMD.HCIL.Piccolo.Nodes.PPath edge in (ArrayList)editor.Layer[9].Tag)
                {
                    RectangleF line = edge.FullBounds;
                    Assert.That(new[] { line.Left, line.Right }, Has.Member(260f));
                    Assert.That(new[] { line.Top, line.Bottom }, Has.Member(250f));
                }
            }
        }

        /// <summary>
        /// The handlers are protected, so they are invoked by name through reflection, without any
        /// Windows message.
        /// </summary>
        static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }
    }
}
