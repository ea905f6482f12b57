using System;
using System.Runtime.InteropServices;
using System.Text;

namespace FTD2XX_NET
{
  /// <summary>
  /// Opens and talks to one FTDI unit through the native D2XX library: FTD2XX.DLL on Windows,
  /// libftd2xx.so elsewhere, found by the system's library search. Without the library, or an
  /// export, every call returns FT_OTHER_ERROR.
  /// </summary>
  public partial class FTDI
  {
    public enum FT_STATUS
    {
      FT_OK = 0,
      FT_INVALID_HANDLE,
      FT_DEVICE_NOT_FOUND,
      FT_DEVICE_NOT_OPENED,
      FT_IO_ERROR,
      FT_INSUFFICIENT_RESOURCES,
      FT_INVALID_PARAMETER,
      FT_INVALID_BAUD_RATE,
      FT_DEVICE_NOT_OPENED_FOR_ERASE,
      FT_DEVICE_NOT_OPENED_FOR_WRITE,
      FT_FAILED_TO_WRITE_DEVICE,
      FT_EEPROM_READ_FAILED,
      FT_EEPROM_WRITE_FAILED,
      FT_EEPROM_ERASE_FAILED,
      FT_EEPROM_NOT_PRESENT,
      FT_EEPROM_NOT_PROGRAMMED,
      FT_INVALID_ARGS,
      FT_NOT_SUPPORTED,
      FT_OTHER_ERROR
    }

    public class FT_DEVICE_INFO_NODE
    {
      public uint Flags;
      public uint Type;
      public uint ID;
      public uint LocId;
      public string SerialNumber;
      public string Description;
    }

    private const uint FT_OPEN_BY_SERIAL_NUMBER = 1;
    private const int RTLD_NOW = 2;

    private static readonly bool onWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
    private static readonly IntPtr hFTD2XXDLL = loadLibrary();
    private IntPtr ftHandle = IntPtr.Zero;

    [DllImport("kernel32.dll")]
    private static extern IntPtr LoadLibrary(string fileName);

    [DllImport("kernel32.dll")]
    private static extern IntPtr GetProcAddress(IntPtr module, string procName);

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlopen(string fileName, int flags);

    [DllImport("libdl.so.2")]
    private static extern IntPtr dlsym(IntPtr handle, string symbol);

    private static IntPtr loadLibrary()
    {
      try
      {
        return onWindows ? LoadLibrary("FTD2XX.DLL") : dlopen("libftd2xx.so", RTLD_NOW);
      }
      catch (Exception)
      {
        // The loader itself is missing on this system.
        return IntPtr.Zero;
      }
    }

    /// <summary>
    /// The export's delegate, or null when the library or the export is missing.
    /// </summary>
    private static T export<T>(string name) where T : class
    {
      if (hFTD2XXDLL == IntPtr.Zero)
        return null;
      IntPtr address = onWindows ? GetProcAddress(hFTD2XXDLL, name) : dlsym(hFTD2XXDLL, name);
      if (address == IntPtr.Zero)
        return null;
      return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
    }

    public bool IsOpen
    {
      get { return ftHandle != IntPtr.Zero; }
    }

    public FT_STATUS GetNumberOfDevices(ref uint devcount)
    {
      tFT_CreateDeviceInfoList call = export<tFT_CreateDeviceInfoList>("FT_CreateDeviceInfoList");
      if (call == null)
        return FT_STATUS.FT_OTHER_ERROR;
      return call(ref devcount);
    }

    /// <summary>
    /// Fills one node for each entry of devicelist, which GetNumberOfDevices sizes.
    /// </summary>
    public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
    {
      tFT_GetDeviceInfoDetail call = export<tFT_GetDeviceInfoDetail>("FT_GetDeviceInfoDetail");
      FT_STATUS status = FT_STATUS.FT_OK;
      for (uint i = 0; i < devicelist.Length; i++)
      {
        FT_DEVICE_INFO_NODE node = devicelist[i] = new FT_DEVICE_INFO_NODE();
        if (call == null)
          return FT_STATUS.FT_OTHER_ERROR;
        byte[] serialNumber = new byte[16];
        byte[] description = new byte[64];
        IntPtr handle = IntPtr.Zero;
        status = call(i, ref node.Flags, ref node.Type, ref node.ID, ref node.LocId, serialNumber, description, ref handle);
        node.SerialNumber = cString(serialNumber);
        node.Description = cString(description);
        if (status != FT_STATUS.FT_OK)
          break;
      }
      return status;
    }

    private static string cString(byte[] bytes)
    {
      int length = Array.IndexOf(bytes, (byte)0);
      return Encoding.ASCII.GetString(bytes, 0, length < 0 ? bytes.Length : length);
    }

    public FT_STATUS OpenBySerialNumber(string serialnumber)
    {
      tFT_OpenEx call = export<tFT_OpenEx>("FT_OpenEx");
      if (call == null)
        return FT_STATUS.FT_OTHER_ERROR;
      return call(serialnumber, FT_OPEN_BY_SERIAL_NUMBER, ref ftHandle);
    }

    public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
    {
      tFT_SetTimeouts call = export<tFT_SetTimeouts>("FT_SetTimeouts");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      return call(ftHandle, ReadTimeout, WriteTimeout);
    }

    public virtual FT_STATUS SetBaudRate(uint BaudRate)
    {
      tFT_SetBaudRate call = export<tFT_SetBaudRate>("FT_SetBaudRate");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      return call(ftHandle, BaudRate);
    }

    public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
    {
      tFT_GetQueueStatus call = export<tFT_GetQueueStatus>("FT_GetQueueStatus");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      return call(ftHandle, ref RxQueue);
    }

    public FT_STATUS Read(out string dataBuffer, uint numBytesToRead, ref uint numBytesRead)
    {
      dataBuffer = "";
      tFT_Read call = export<tFT_Read>("FT_Read");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      byte[] buffer = new byte[numBytesToRead];
      FT_STATUS status = call(ftHandle, buffer, numBytesToRead, ref numBytesRead);
      dataBuffer = Encoding.ASCII.GetString(buffer, 0, (int)numBytesRead);
      return status;
    }

    public FT_STATUS Write(string dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
    {
      tFT_Write call = export<tFT_Write>("FT_Write");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      byte[] buffer = Encoding.ASCII.GetBytes(dataBuffer);
      return call(ftHandle, buffer, (uint)numBytesToWrite, ref numBytesWritten);
    }

    public FT_STATUS Close()
    {
      tFT_Close call = export<tFT_Close>("FT_Close");
      if (call == null || !IsOpen)
        return FT_STATUS.FT_OTHER_ERROR;
      FT_STATUS status = call(ftHandle);
      ftHandle = IntPtr.Zero;
      return status;
    }
  }
}
