/*
 * Declares the stdcall delegate types that describe the native FTDI driver entry points, one
 * signature per function. All of them return FT_STATUS. Most take an IntPtr device handle as their
 * first argument, and that handle is the one written back through the ref parameter of the open
 * functions. The functions that work without an open handle are tFT_Open, tFT_OpenEx,
 * tFT_OpenExLoc, tFT_Reload, tFT_Rescan, tFT_CreateDeviceInfoList and tFT_GetDeviceInfoDetail, so
 * the handle-less enumeration calls come before any open, and the handle-based calls come after
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace FTD2XX_NET
{
  public partial class FTDI
  {
    /// <summary>
    /// Opens a device by its zero-based index and writes the new handle through ftHandle, which is
    /// left unchanged when the call fails.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Open(uint index, ref IntPtr ftHandle);

    /// <summary>
    /// Opens a device by a string such as a serial number or description, with dwFlags telling the
    /// driver which kind of string devstring is.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_OpenEx(string devstring, uint dwFlags, ref IntPtr ftHandle);

    /// <summary>
    /// Opens a device by its numeric location ID, which is the LocId value reported for each device
    /// during enumeration.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_OpenExLoc(uint devloc, uint dwFlags, ref IntPtr ftHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Purge(IntPtr ftHandle, uint dwMask);

    /// <summary>
    /// lpBuffer is filled with up to dwBytesToRead bytes, and lpdwBytesReturned gives the real
    /// count, which can be smaller when the read timeout expires first.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Read(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToRead, ref uint lpdwBytesReturned);

    /// <summary>
    /// Reads one 16-bit word from the device EEPROM, where dwWordOffset counts in words and not in
    /// bytes.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_ReadEE(IntPtr ftHandle, uint dwWordOffset, ref ushort lpwValue);

    /// <summary>
    /// Takes a vendor ID and product ID pair and needs no open handle.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Reload(ushort wVID, ushort wPID);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Rescan();

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_ResetDevice(IntPtr ftHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_ResetPort(IntPtr ftHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_RestartInTask(IntPtr ftHandle);

    /// <summary>
    /// The rate is passed as a plain number of bits per second, for example 9600 or 115200.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetBaudRate(IntPtr ftHandle, uint dwBaudRate);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetBitMode(IntPtr ftHandle, byte ucMask, byte ucMode);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetBreakOff(IntPtr ftHandle);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetBreakOn(IntPtr ftHandle);

    /// <summary>
    /// Each special character has its own enable byte; a character whose enable byte is zero is
    /// ignored by the driver.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetChars(IntPtr ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);

    /// <summary>
    /// Word length, stop bits and parity are each passed as one byte code rather than as an enum.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetDataCharacteristics(IntPtr ftHandle, byte uWordLength, byte uStopBits, byte uParity);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetDeadmanTimeout(IntPtr ftHandle, uint dwDeadmanTimeout);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetDtr(IntPtr ftHandle);

    /// <summary>
    /// The SafeHandle is marshalled as the underlying OS event handle, which is signalled for the
    /// events selected in dwEventMask.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetEventNotification(IntPtr ftHandle, uint dwEventMask, SafeHandle hEvent);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetFlowControl(IntPtr ftHandle, ushort usFlowControl, byte uXon, byte uXoff);

    /// <summary>
    /// The latency is one byte, so it is limited to the range 0–255 milliseconds.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetLatencyTimer(IntPtr ftHandle, byte ucLatency);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetResetPipeRetryCount(IntPtr ftHandle, uint dwCount);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetRts(IntPtr ftHandle);

    /// <summary>
    /// Both timeouts are in milliseconds.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetTimeouts(IntPtr ftHandle, uint dwReadTimeout, uint dwWriteTimeout);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_SetUSBParameters(IntPtr ftHandle, uint dwInTransferSize, uint dwOutTransferSize);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_StopInTask(IntPtr ftHandle);

    /// <summary>
    /// Sends the first dwBytesToWrite bytes of lpBuffer, and lpdwBytesWritten reports how many were
    /// actually accepted.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Write(IntPtr ftHandle, byte[] lpBuffer, uint dwBytesToWrite, ref uint lpdwBytesWritten);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_WriteEE(IntPtr ftHandle, uint dwWordOffset, ushort wValue);

    /// <summary>
    /// Builds the driver's internal device list and returns the device count, which sets the valid
    /// index range for tFT_GetDeviceInfoDetail.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_CreateDeviceInfoList(ref uint numdevs);

    /// <summary>
    /// serialnumber must hold 16 bytes and description 64; both come back as NUL-ended text.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_GetDeviceInfoDetail(uint index, ref uint flags, ref uint chiptype, ref uint id, ref uint locid, byte[] serialnumber, byte[] description, ref IntPtr ftHandle);

    /// <summary>
    /// Reports how many received bytes are waiting in the receive queue without reading them.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_GetQueueStatus(IntPtr ftHandle, ref uint lpdwAmountInRxQueue);

    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    private delegate FT_STATUS tFT_Close(IntPtr ftHandle);
  }
}
