/*
 * Wraps the USBXpress driver so the program can list attached bridge devices and exchange raw
 * bytes with one of them through an ordinary Stream. GetAllDevices is the only way to obtain a
 * UsbDevice: it asks the driver for a device count and builds one object per index, with its
 * description and serial strings. Opening a device creates a UsbDeviceStream, whose constructor
 * calls SI_Open and attaches itself to the device. Reads, writes and flushes then go through the
 * handle that stream holds, and closing the stream closes it. Every driver status passes through
 * UsbException.CheckForException, which turns any non-zero code into an exception.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
using System;
using System.Diagnostics;
using System.IO;

namespace USBExpress
{
    /// <summary>
    /// This class wraps the USBXpress DLL for use with .Net.
    /// It does not provide every feature, but supports a simple byte interface over USB
    /// 
    /// http://silabs.com/usbxpress
    /// </summary>
    public class UsbDevice
    {

        #region Class Fields and Properties

        public string DeviceName
        {
            get { return device_name; }
        }
        private string device_name;

        public string DeviceSerial
        {
            get { return device_serial; }
        }
        private string device_serial;

        /// <summary>
        /// Index of the device in the driver's enumeration order when GetAllDevices ran; SI_Open
        /// receives it.
        /// </summary>
        internal uint device_num;

        public bool IsOpen
        {
            // The device counts as open only while a stream object is attached; the
            // UsbDeviceStream constructor sets that field.
            get { return (stream != null); }
        }
        internal UsbDeviceStream stream;

        public UsbDeviceStream Stream
        {
            // Opens on first access, so reading this property can raise a UsbException from
            // SI_Open. Later reads return the same stream.
            get { if (!IsOpen) Open(); return stream; }
        }
        #endregion

        #region Class Constructor

        /// <summary>
        /// private constructor 
        /// </summary>
        private UsbDevice(uint num, String name, String serial)
        {
            device_num = num;
            device_name = name;
            device_serial = serial;
        }
        #endregion

        #region Garbage Collection/Disposal

        /// <summary>
        /// This method releases resources associated with this device
        /// </summary>
        ~UsbDevice()
        {
            // Runs on the finalizer thread when an unreferenced UsbDevice is collected. Errors
            // from closing the stream are swallowed because an exception escaping a finalizer ends
            // the process.
            if (IsOpen)
            {
                try
                {
                    this.stream.Close();
                }
                catch (Exception) { }
            }
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// This function gets all USBXpress devices on the system
        /// </summary>
        /// <returns>zero or more UsbDevice objects</returns>
        public static UsbDevice[] GetAllDevices()
        {
            // This is only the initial capacity; more than ten devices still fit.
            ArrayList devices = new ArrayList(10);

            int num = 0;

            // Both buffers are sized to the driver's 256-character maximum.
            StringBuilder name = new StringBuilder(Driver.F32x_MAX_DEVICE_STRLEN);
            StringBuilder serial = new StringBuilder(Driver.F32x_MAX_DEVICE_STRLEN);

            // The count call's status is stored but not passed to CheckForException. If num stays
            // 0, the loop does not run and an empty array is returned.
            USBXpressDLL.Status = USBXpressDLL.SI_GetNumDevices(ref num);

            try
            {
                // Indices run from 0 to num - 1, and each index becomes that device's device_num.
                // Any non-zero status from a string query throws, so one failing device ends the
                // enumeration with no partial list.
                for (int i = 0; i < num; i++)
                {
                    // Option 1 requests the description and option 0 the serial number, matching
                    // Driver.ProductInfoType.
                    UsbException.CheckForException(USBXpressDLL.SI_GetProductString(i, name, 1));
                    Debug.WriteLine("At Least One Device Found, " + name);
                    UsbException.CheckForException(USBXpressDLL.SI_GetProductString(i, serial, 0));
                    Debug.WriteLine("Serial Number " + serial);
                    devices.Add(new UsbDevice((uint)i, name.ToString(), serial.ToString()));
                }
                // ToArray with the element type builds a typed UsbDevice[] from the untyped list.
                return (UsbDevice[])devices.ToArray(typeof(UsbDevice));
            }
            finally
            {

            }

        }

        /// <summary>
        /// This method sets the timeout values for when the driver
        /// tries to write to, or read from the USB device.  
        /// Set the timeout to 0 and the operations are not blocking
        /// </summary>
        /// <param name="readTimeout">in milliseconds, 0 is non-blocking</param>
        /// <param name="writeTimeout">in milliseconds, 0 is non-blocking</param>
        public static void SetTimeouts(int readTimeout, int writeTimeout) 
        {
            // No device or handle is passed, so this setting is not tied to any one UsbDevice.
            UsbException.CheckForException(USBXpressDLL.SI_SetTimeouts(readTimeout, writeTimeout));
        }

        public static int GetReadTimeout()
        {
            int read = 0, write = 0;
            // Both timeouts are fetched and only the read value is returned; GetWriteTimeout does
            // the same for the write value.
            UsbException.CheckForException(USBXpressDLL.SI_GetTimeouts(ref read, ref write));
            return read;
        }
        public static int GetWriteTimeout()
        {
            int read = 0, write = 0;
            UsbException.CheckForException(USBXpressDLL.SI_GetTimeouts(ref read, ref write));
            return write;
        }

        #endregion

        #region Instance Methods
        public UsbDeviceStream Open()
        {
            // A second Open on the same device throws instead of replacing the existing stream.
            if (this.IsOpen)
            {
                throw new UsbException("UsbDevice already Open!");
            }
            // The new stream attaches itself to this device in its constructor, which is what
            // makes IsOpen true.
            return new UsbDeviceStream(this);
        }

        public void Close()
        {
            // Closing the stream closes its driver handle, and a non-zero SI_Close status throws.
            if (this.IsOpen)
                this.stream.Close();
        }

        public void Release()
        {
        }

        #endregion

    }

    public class UsbException : Exception
    {
        internal UsbException(String message)
            : base(message)
        {
        }

        internal static void CheckForException(int status)
        {
            // Zero means success and returns silently; any other code throws.
            if (status != 0x00)
            {
                // Codes with no case below, for example 0x05, produce "Unknown Error".
                String message = "Unknown Error";
                switch (status)
                {
                    // Example: status 0x02 matches F32x_READ_ERROR and throws "Device Read Error";
                    // 0xFF throws "Device Not Found".
                    case (int)USBExpress.Driver.F32x_Status.F32x_DEVICE_IO_FAILED:
                        message = "Device IO Failed";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_DEVICE_NOT_FOUND:
                        message = "Device Not Found";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_INVALID_HANDLE:
                        message = "Invalid Device Handle";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_INVALID_PARAMETER:
                        message = "Invalid Parameter";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_INVALID_REQUEST_LENGTH:
                        message = "Invalid Request Length";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_READ_ERROR:
                        message = "Device Read Error";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_RX_QUEUE_NOT_READY:
                        message = "Device RX Queue not Ready";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_WRITE_ERROR:
                        message = "Device Write Error";
                        break;
                    case (int)USBExpress.Driver.F32x_Status.F32x_SUCCESS:

                    default:
                        break;
                }
                throw new UsbException(message);
            }
        }

    }
    /// <summary>
    /// Wraps a USB Device, and provides an Interface for IO.  
    /// 
    /// Only one stream can be associated with device at a time, so 
    /// a device cannot be read two places at the same time, for 
    /// example.
    /// 
    /// The USBXpress driver provides the buffer, so you don't
    /// need to set the buffer size.
    /// 
    /// </summary>
    public class UsbDeviceStream : Stream
    {
        //This constructor is internal because a UsbDeviceStream is only constructed
        //From a UsbDevice.
        private UsbDevice device;
        private uint handle;

        /// <summary>
        /// Opens the driver connection by device index and keeps the resulting handle, which this
        /// stream's reads, writes and flushes use. If SI_Open fails, this throws before
        /// device.stream is set, so the device stays closed.
        /// </summary>
        internal UsbDeviceStream(UsbDevice device)
        {
            this.device = device;
            UsbException.CheckForException(USBXpressDLL.SI_Open((int)device.device_num, ref handle));
            device.stream = this;
        }

        /// <summary>
        /// Detaches the stream from its device, so that the device can be opened again, and closes
        /// the driver handle; a non-zero SI_Close status throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (device.stream == this)
            {
                device.stream = null;
                UsbException.CheckForException(USBXpressDLL.SI_Close(handle));
            }
            base.Dispose(disposing);
        }

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// This method flushes the transmit and receive buffers
        /// of the USB port
        /// </summary>
        public override void Flush()
        {
            UsbException.CheckForException(USBXpressDLL.SI_FlushBuffers(handle, 1, 1));
        }

        /// <summary>
        /// This method flushes the receive buffer
        /// of the USB port
        /// </summary>
        public void FlushRead()
        {
            UsbException.CheckForException(USBXpressDLL.SI_FlushBuffers(handle, 0, 1));
        }

        /// <summary>
        /// This method flushes the transmit buffer
        /// of the USB port
        /// </summary>
        public void FlushWrite()
        {
            UsbException.CheckForException(USBXpressDLL.SI_FlushBuffers(handle, 1, 0));
        }

        /// <summary>
        /// Read bytes from the UsbPortStream.  
        /// As many bytes as are available will be read, 
        /// up to count.
        /// The number of bytes actually read is returned.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset">The offset from the start of the buffer where the data should be placed</param>
        /// <param name="count">The maximum number of bytes to read.</param>
        /// <returns></returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                int NumBytesReturned = 0;
                // Each call asks for at most 4096 bytes, and no more than the buffer holds past
                // offset, so larger requests come back in pieces and the caller must loop.
                // Example: a count of 10000 reads at most 4096.
                int sizeToRead = Math.Min(Math.Min(count, buffer.Length - offset),
                        4096);
                // ref buffer[offset] hands the driver a reference to the element at offset. The
                // buffer must therefore hold that element, or the indexing throws before the
                // driver is called.
                UsbException.CheckForException(USBXpressDLL.SI_Read(handle,
                    ref buffer[offset], sizeToRead, ref NumBytesReturned, 0));
                // This may be smaller than the amount asked for, so callers should use it rather
                // than count.
                return NumBytesReturned;
            }
            finally
            {

            }
        }

        /// <summary>
        /// Writes bytes from a buffer out of the USB port.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            // Writes over 4096 bytes are refused before the driver is called, so callers must
            // split larger payloads. For example, 5000 bytes would go out as 4096 and then 904 in
            // two calls.
            if (count > Driver.F32x_MAX_WRITE_SIZE)
            {
                throw new UsbException("Max Write Size is: " + Driver.F32x_MAX_WRITE_SIZE);
            }
            
            try
            {
                int bytesWritten = 0;
                // As in Read, the driver receives a reference to buffer[offset], so an offset
                // outside the buffer throws here.
                UsbException.CheckForException(USBXpressDLL.SI_Write(handle,
                    ref buffer[offset], count, ref bytesWritten, 0));

                // A partial write counts as a failure: the bytes already sent are not retried, and
                // the message reports how many went out.
                if (bytesWritten != count)
                {
                    throw new UsbException("Could not write all bytes, wrote: " + bytesWritten);
                }

            }
            finally
            {

            }

        }

        /// <summary>
        /// Not supported.  This method always throws a NotSupportedException()
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Not supported.  This method always throws a NotSupportedException()
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Not supported.  This method always throws a NotSupportedException()
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.  This method always throws a NotSupportedException()
        /// </summary>
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

    }

    /// <summary>
    /// This class wraps the binary entry points of the USBXpress DLL.
    /// </summary>
    class Driver
    {

        /// <summary>
        /// Status codes returned by the driver; CheckForException maps these values to messages.
        /// </summary>
        public enum F32x_Status
        {
            F32x_SUCCESS = 0x00,
            F32x_DEVICE_NOT_FOUND = 0xFF,
            F32x_INVALID_HANDLE = 0x01,
            F32x_READ_ERROR = 0x02,
            F32x_RX_QUEUE_NOT_READY = 0x03,
            F32x_WRITE_ERROR = 0x04,
            F32x_INVALID_PARAMETER = 0x06,
            F32x_INVALID_REQUEST_LENGTH = 0x07,
            F32x_DEVICE_IO_FAILED = 0x08,
        }
        /// <summary>
        /// Each entry point below binds to SiUSBXp.dll and returns an F32x_Status code.
        /// </summary>
        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_GetNumDevices(ref int NumDevices);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_GetProductString(
            int DeviceNum,
            IntPtr DeviceString,
            ProductInfoType Options);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_Open(
                int DeviceNum,
                ref int Handle);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_Close(int Handle);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_Read(
            int Handle,
            IntPtr Buffer,
            int NumBytesToRead,
            ref int NumBytesReturned);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_Write(
            int Handle,
            IntPtr Buffer,
            int NumBytesToWrite,
            ref int NumBytesWritten);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_FlushBuffers(
            int Handle,
            byte FlushTransmit,
            byte FlushReceive);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_SetTimeouts(
                                    int ReadTimeout,
                                    int WriteTimeout);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_GetTimeouts(
                                    ref int ReadTimeout,
                                    ref int WriteTimeout);

        [DllImport("SiUSBXp.dll")]
        public static extern F32x_Status SI_CheckRXQueue(
                    int Handle, ref int NumBytesInQueue, ref int QueueStatus);



        /// <summary>
        /// Selects which string SI_GetProductString returns: 0 for the serial number, 1 for the
        /// description.
        /// </summary>
        public enum ProductInfoType
        {
            F32x_RETURN_SERIAL_NUMBER = 0x00,
            F32x_RETURN_DESCRIPTION = 0x01,
        }

        /// <summary>
        /// 256 sizes the description buffer in GetAllDevices, and the 4096 below is the write limit
        /// enforced in Write.
        /// </summary>
        public static readonly int F32x_MAX_DEVICE_STRLEN = 256;
        public static readonly int F32x_MAX_READ_SIZE = 65536;
        public static readonly int F32x_MAX_WRITE_SIZE = 4096;

        public static readonly int F32x_RX_NO_OVERRUN = 0x00;
        public static readonly int F32x_RX_OVERRUN = 0x01;
        public static readonly int F32x_RX_READY = 0x02;

    }
}
