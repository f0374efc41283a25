/*
 * DllImport binding of the USBXpress driver (SiUSBXp.dll) in the forms UsbDevice calls. Every
 * entry point returns the driver's status code, which UsbException.CheckForException maps. The
 * status of the last device count is kept in Status.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace USBExpress
{
    class USBXpressDLL
    {
        public static int Status;

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_GetNumDevices(ref int NumDevices);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_GetProductString(int DeviceNum, StringBuilder DeviceString, int Options);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_Open(int DeviceNum, ref uint Handle);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_Close(uint Handle);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_Read(uint Handle, ref byte Buffer, int NumBytesToRead, ref int NumBytesReturned, int Overlapped);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_Write(uint Handle, ref byte Buffer, int NumBytesToWrite, ref int NumBytesWritten, int Overlapped);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_FlushBuffers(uint Handle, byte FlushTransmit, byte FlushReceive);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_SetTimeouts(int ReadTimeout, int WriteTimeout);

        [DllImport("SiUSBXp.dll")]
        public static extern int SI_GetTimeouts(ref int ReadTimeout, ref int WriteTimeout);
    }
}
