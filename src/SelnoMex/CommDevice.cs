/*
 * One HotWire adapter, reached through a USBExpress.UsbDevice and the stream it opens. Every call
 * is one exchange: the program writes a request packet and reads the adapter's answer packet.
 * Device failures come out as CommException.
 *
 * Packet protocol (both directions): byte 0 is the command, bytes 1-2 the payload length
 * (big-endian), then the payload. The adapter answers every request with one packet of the same
 * command; an unknown command is answered with command 0xEE and no payload.
 *   0x01 VERSION      -> 2 bytes, the running firmware version (big-endian); none when it has none
 *   0x02 ERASE        -> empty; clears the new image (all 0xFF) and restarts the xor chain at key 7
 *   0x03 RECORD       address (2, big-endian), type (1), data -> empty; a type-0 record's data is
 *                     decoded with the chain (each byte xor key, then key += 0x0D, carried from
 *                     record to record, as HexRecord.xor encodes it) and stored at its address
 *   0x04 INSTALL      -> empty; the new version is the image's bytes 0x0000-0x0001 (big-endian),
 *                     then the adapter resets: open handles die, and the next enumeration finds it
 *   0x05 ESC          port (1) -> 1 byte, 1 when an ESC answers behind the adapter, else 0
 *   0x06 BOOTLOADER   -> the connected ESC's bootloader string (ASCII), empty when none answers
 *   0x07 LEDS         sleep (1), mode (1), LED bytes -> empty
 *   0x08 SERVO TEST   servo (1) -> 1 byte, the byte the servo holds (0xFF when none)
 *   0x09 SERVO WRITE  8 bytes -> empty; the servo keeps byte 0
 *   0x0A SERVO READ   -> 8 bytes; byte 0 is the byte the servo holds, 0xFF when none
 */
using System;
using System.IO;
using System.Text;
using USBExpress;

namespace SelnoMex
{
    public class CommDevice
    {
        private UsbDevice _usb;

        private CommDevice(UsbDevice usb)
        {
            _usb = usb;
        }

        public static CommDevice[] GetDevices()
        {
            UsbDevice[] all = Wrap(() => UsbDevice.GetAllDevices());
            CommDevice[] devices = new CommDevice[all.Length];
            for (int i = 0; i < all.Length; i++)
                devices[i] = new CommDevice(all[i]);
            return devices;
        }

        public string GetName()
        {
            return _usb.DeviceName;
        }

        public int USBGetVersion()
        {
            byte[] v = Exchange(0x01);
            return v.Length < 2 ? -1 : (v[0] << 8) | v[1];
        }

        public void USBEraseFlash()
        {
            Exchange(0x02);
        }

        public void USBUploadHexRecords(HexRecord[] records)
        {
            foreach (HexRecord r in records)
            {
                byte[] p = new byte[3 + r.Data.Length];
                p[0] = (byte)(r.Address >> 8);
                p[1] = (byte)r.Address;
                p[2] = r.Type;
                r.Data.CopyTo(p, 3);
                Exchange(0x03, p);
            }
        }

        public void USBInstallFlash()
        {
            Exchange(0x04);
        }

        public void Close()
        {
            Wrap(() => { _usb.Close(); return 0; });
        }

        public bool IsValid()
        {
            try
            {
                Exchange(0x01);
                return true;
            }
            catch (CommException)
            {
                return false;
            }
        }

        public bool IsConnected(int port)
        {
            return Exchange(0x05, (byte)port)[0] == 1;
        }

        public string GetBootloaderVersion()
        {
            byte[] id = Exchange(0x06);
            return id.Length == 0 ? null : Encoding.ASCII.GetString(id);
        }

        public void SetLEDDisplay(int sleep, byte[] leds, int mode)
        {
            byte[] p = new byte[2 + leds.Length];
            p[0] = (byte)sleep;
            p[1] = (byte)mode;
            leds.CopyTo(p, 2);
            Exchange(0x07, p);
        }

        public byte[] TestServo(int servo)
        {
            return Exchange(0x08, (byte)servo);
        }

        public void SendPacketToServo(byte[] packet)
        {
            Exchange(0x09, packet);
        }

        public byte[] ReadPacketFromServo()
        {
            return Exchange(0x0A);
        }

        /// <summary>
        /// Writes one request packet and reads the answer, returning its payload.
        /// </summary>
        private byte[] Exchange(byte command, params byte[] payload)
        {
            return Wrap(() =>
            {
                Stream s = _usb.Stream;
                byte[] packet = new byte[3 + payload.Length];
                packet[0] = command;
                packet[1] = (byte)(payload.Length >> 8);
                packet[2] = (byte)payload.Length;
                payload.CopyTo(packet, 3);
                s.Write(packet, 0, packet.Length);

                MemoryStream answer = new MemoryStream();
                byte[] buffer = new byte[4096];
                for (int tries = 0; tries < 10; tries++)
                {
                    byte[] a = answer.ToArray();
                    if (a.Length >= 3 && a.Length >= 3 + ((a[1] << 8) | a[2]))
                    {
                        if (a[0] != command)
                            throw new CommException("The HotWire refused command " + command);
                        byte[] result = new byte[(a[1] << 8) | a[2]];
                        Array.Copy(a, 3, result, 0, result.Length);
                        return result;
                    }
                    answer.Write(buffer, 0, s.Read(buffer, 0, buffer.Length));
                }
                throw new CommException("No answer from the HotWire");
            });
        }

        private static T Wrap<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (UsbException ex)
            {
                throw new CommException(ex.Message);
            }
        }
    }

    public class CommException : Exception
    {
        public CommException(string message)
            : base(message)
        {
        }
    }
}
