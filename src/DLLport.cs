using System;
using System.IO;
using System.Text;
using FTD2XX_NET;
using System.Windows.Forms;

// Handles all access to the DLL port by this application.
internal class DLLport : FTDI
{
  /// <summary>
  /// Holds the last character of the most recent chunk read. commInput keeps polling until it is
  /// '&gt;'.
  /// </summary>
  public char commChar;
  public uint devCount = 0;
  public string serialNumber = "";
  public string[] serialNumArray = null;
  /// <summary>
  /// The SetBaudRate override updates this before trying the rate, so it holds the last rate
  /// requested, whether or not it worked.
  /// </summary>
  public uint baudRate = 9600;
  public int[] waitCount = new int[4];

  /// <summary>
  /// Every command is ended by a lone carriage return.
  /// </summary>
  private const string NewLine = "\r";
  private StringBuilder stringBuilder = new StringBuilder(4096);
  /// <summary>
  /// Sets how many polls make up one pass in commInput. It stays at 2 while probing so that silent
  /// rates fail quickly, and is raised to 5 once a prompt has been seen.
  /// </summary>
  private int commInputLoopLimit = 2;
  private FT_STATUS ftStatus = FT_STATUS.FT_OTHER_ERROR;
  private int noDataCount = 0;
  private string diskFileName = null;

  //  Constructor
  public DLLport(string serialNumParam)
  {
    // If no device is found, the dialog is cancelled or opening fails, the port stays closed, and
    // commInput then answers from text files.
    FT_DEVICE_INFO_NODE[] ftDeviceInfoList;
    int selectedIndex = 0;

    // Determine the number of FTDI devices connected to the machine
    ftStatus = GetNumberOfDevices(ref devCount);
    // Check status
    if (ftStatus != FT_STATUS.FT_OK)
    {
      Console.WriteLine("Error {0}", ftStatus);
      return;
    }

    Console.WriteLine("{0} device(s) found", devCount);

    // Without devices there is nothing to open
    if (devCount == 0)
      return;

    // Allocate storage for device info list
    serialNumArray = new string[devCount];
    // Sized from devCount so that dialog indices line up with serialNumArray.
    ftDeviceInfoList = new FT_DEVICE_INFO_NODE[devCount];

    ftStatus = GetDeviceList(ftDeviceInfoList);


    // Display the device info
    for (int i = 0; i < devCount; i++)
    {
      Console.WriteLine("Device Index: " + i.ToString());
      Console.WriteLine("Flags: " + string.Format("{0:x}", ftDeviceInfoList[i].Flags));
      Console.WriteLine("Type: " + ftDeviceInfoList[i].Type);
      Console.WriteLine("ID: " + string.Format("{0:x}", ftDeviceInfoList[i].ID));
      Console.WriteLine("Location ID: " + string.Format("{0:x}", ftDeviceInfoList[i].LocId));
      Console.WriteLine("Serial Number: " + ftDeviceInfoList[i].SerialNumber);
      serialNumArray[i] = ftDeviceInfoList[i].SerialNumber;
      Console.WriteLine("Description: " + ftDeviceInfoList[i].Description);
      Console.WriteLine("");
    }

    // use the supplied serialNumber if possible
    if (serialNumParam != "")
    {
      // A supplied serial number is used unchecked. If it matches no device, OpenBySerialNumber
      // fails below.
      serialNumber = serialNumParam;
    }
    else if (devCount == 1)
      // select the only one
      serialNumber = ftDeviceInfoList[0].SerialNumber;
    else
    {
      // otherwise let user select
      SerialNoDialog serNoDialog = new SerialNoDialog(serialNumArray);
      serNoDialog.TopMost = true;
      serNoDialog.BringToFront();
      // Cancelling leaves the device unopened.
      if (serNoDialog.ShowDialog() == DialogResult.OK)
      {
        selectedIndex = serNoDialog.PortIndex;
        serialNumber = ftDeviceInfoList[selectedIndex].SerialNumber;
      }
      else
      {
        return;
      }
    }

    ftStatus = OpenBySerialNumber(serialNumber);
    if (ftStatus != FT_STATUS.FT_OK)
    {
      Console.WriteLine("Failed to open device (error " + ftStatus.ToString() + ")");
      Console.WriteLine("Press <enter>");
      Console.ReadKey();
      return;
    }

    // Set read timeout to 5 seconds, write timeout to 2 seconds
    ftStatus = SetTimeouts(5000, 2000);
    if (ftStatus != FT_STATUS.FT_OK)
    {
      Console.WriteLine("Failed to set Timeout values (error " + ftStatus.ToString() + ")");
      Console.WriteLine("Press <enter>");
      Console.ReadKey();
      return;
    }

    // try to determine which baud rate is in use
    if (tryOpen(115200))
    {
      Console.WriteLine("Using Serial {0} at {1} baud", serialNumber, baudRate);
      commInputLoopLimit = 5;
      return;
    }
    // Each probe sends an empty line and waits for the prompt. The order sets which rate wins if
    // more than one answers.
    if (tryOpen(921600))
    {
      Console.WriteLine("Using Serial {0} at {1} baud", serialNumber, baudRate);
      commInputLoopLimit = 5;
      return;
    }

    // 9600 is the last fallback. A device found here is then asked to switch to 115200.
    if (!tryOpen(9600))
    {
      // no prompt received at any valid baud rate
      Close();
      return;
    }

    // Raised before the switch so that the 115200 probe waits longer for a reply.
    commInputLoopLimit = 5;

    WriteLine("Baud 115200");
    // Gives the device time to change rate before the host follows.
    System.Threading.Thread.Sleep(200);
    if (tryOpen(115200))
    {
      Console.WriteLine("Using Serial {0} at {1} baud", serialNumber, baudRate);
      return;
    }

    // send prompt and see if prompt is received
    if (tryOpen(9600))
    {
      // The switch did not take effect, so the device stays at 9600.
      Console.WriteLine("Using Serial {0} at {1} baud", serialNumber, baudRate);
      commInputLoopLimit = 5;
    }
    else
      // no prompt received at either baud rate
      Close();
  }


  //============================================================================
  // Override the generic DLL port method with one providing error recovery
  //  and other application-specific capabilities.
  public override FT_STATUS SetBaudRate(uint BaudRate)
  {
    // Stored before the driver call, so it holds the requested rate even when setting it fails.
    baudRate = BaudRate;
    ftStatus = base.SetBaudRate(BaudRate);
    if (ftStatus != FT_STATUS.FT_OK)
    {
      Console.WriteLine("Failed to set Baud rate (error " + ftStatus.ToString() + ")");
      Console.WriteLine("Press <enter>");
      Console.ReadKey();
    }

    return ftStatus;
  }

  /// <summary>
  /// Accepts the rate only if the reply to a bare carriage return ends with "-&gt;". The parameter
  /// hides the baudRate field.
  /// </summary>
  private bool tryOpen(uint baudRate)
  {
    string reply;

    if (SetBaudRate(baudRate) != FT_STATUS.FT_OK)
    {
      return false;
    }

    WriteLine("");
    reply = commInput();

    // received message should end with a prompt
    if (reply == null || reply.Length < 2 || !reply.EndsWith("->"))
    {
      Console.WriteLine("No prompt received at " + baudRate + " baud");
      return false;
    }

    Console.WriteLine("Prompt received at " + baudRate + " baud");
    return true;
  }

  /// <summary>
  /// Appends everything that arrives to stringBuilder. It stops on a chunk ending in '&gt;', or
  /// when nothing arrives within one 100 ms wait.
  /// </summary>
  private void readDLLport()
  {
    string data = "";
    uint numBytes = 0;

    // Check the receive buffer
    ftStatus = GetRxBytesAvailable(ref numBytes);

    if (ftStatus != FT_STATUS.FT_OK)
    {
      Console.WriteLine("Failed to get number of bytes available to read (error " + ftStatus.ToString() + ")");
      Console.ReadKey();
      return;
    }

    if (numBytes == 0)
    {
      // wait another 100 mSec and look again
      System.Threading.Thread.Sleep(100);
      ftStatus = GetRxBytesAvailable(ref numBytes);
    }

    uint numBytesRead = 0;

    while (numBytes != 0)
    {
      // Read the data
      ftStatus = Read(out data, numBytes, ref numBytesRead);
      if (ftStatus != FT_STATUS.FT_OK)
      {
        Console.WriteLine("Failed to read data (error " + ftStatus.ToString() + ")");
        Console.ReadKey();
        return;
      }

      // Write data to console
      if (Program.useConsole)
        Console.Write(data);

      stringBuilder.Append(data);
      // Only the last character of each chunk is checked, so a '>' earlier in a chunk does not end
      // the read.
      commChar = data[data.Length - 1];

      if (commChar == '>')
        // prompt received, scan is finished
        break;

      // wait another 100 mSec and look again
      System.Threading.Thread.Sleep(100);
      ftStatus = GetRxBytesAvailable(ref numBytes);
    }

    // Counts calls that received nothing at all.
    if (data.Length == 0)
      noDataCount++;
  }


  //============================================================================
  //  Get the complete message from the device, continuing to look at the
  //  incoming characters until a prompt (">") is found.
  public string commInput()
  {

    // With no device open, the reply is the content of the file chosen by the last WritePort.
    if (!IsOpen)
    {
      return readFromDisk();
    }

    // count of characters from last read
    int lastSBlen = 0;

    // character in commPort last read
    commChar = '\0';

    // A pass is up to commInputLoopLimit polls, each followed by 200 ms. Passes repeat while they
    // add characters, and stop on the prompt or after a pass that adds nothing.
    while (commChar != '>')
    {
      // current message length
      lastSBlen = stringBuilder.Length;

      // wait for all characters to be collected,
      // since commPort may have buffered them since last commPort access..
      for (int i = 0; i < commInputLoopLimit; i++)
      {
        // read the DLLport
        readDLLport();

        if (commChar == '>')
          break;

        // wait some for device to respond
        System.Threading.Thread.Sleep(200);

        waitCount[0]++;
      }

      if (commChar == '>')
        break;

      // if there were any characters processed this time in DLLport,
      // we will look some more for more
      if (stringBuilder.Length <= lastSBlen)
        break;
    }

    // convert mesage for caller
    string reply = stringBuilder.ToString();

    // empty the StringBuilder buffer
    stringBuilder.Length = 0;

    // write to log file also
    if (Program.logFile != null)
      if (Program.logFile.IsOpen)
        Program.logFile.WriteLine(reply);

    return reply;
  }

  public void WriteLine(string text)
  {
    uint numBytesWritten = 0;

    // Note that the Write method is overloaded, so can write string or byte array data
    FT_STATUS ftStatus = Write(text + NewLine, text.Length + 1, ref numBytesWritten);
    if (ftStatus != FT_STATUS.FT_OK)
      Program.reportError("Failed to write data (error " + ftStatus.ToString() + ")");
  }

  //============================================================================
  // write message to device port or disk, and to debug windows if required
  public void WritePort(string str)
  {
    // With no device, nothing is sent. The command only picks the file whose text the next
    // commInput returns.
    if (!IsOpen)
      diskFileName = constructDiskFileName(str);
    else
      WriteLine(str);

    if (Program.useConsole)
      Console.WriteLine(str);

    if (Program.logFile != null)
      if (Program.logFile.IsOpen)
        Program.logFile.WriteLine(str);
  }

  /// <summary>
  /// For example, "Source 2 ; Freq 2400" splits into Source, 2, ;, Freq, 2400 and gives
  /// "Freq2.txt". Any other command becomes the whole string plus ".txt". The input needs at least
  /// one word, and four for a Source command.
  /// </summary>
  private string constructDiskFileName(string str)
  {
    string[] words = str.Split(null as char[], StringSplitOptions.RemoveEmptyEntries);

    switch (words[0])
    {
      case "Source":
        return string.Format("{0}{1}.txt", words[3], words[1]);
    }

    return str + ".txt";
  }

  private string readFromDisk()
  {
    StreamReader sr = null;
    string str;

    // diskFileName starts as null, which skips this branch. The StreamReader then throws, and the
    // not-found reply below is returned.
    if (diskFileName == "")
    {
      if (Program.useConsole)
        Console.Write("-0->" + "\r");
      return "-0->" + "\r";
    }

    try
    {
      sr = new StreamReader(diskFileName);
    }
    catch
    {
      string Msg = "File " + diskFileName + " not found.";
      Program.Status = Msg;
      // The fallback reply ends in "->", so callers treat it like a normal prompt.
      return "-0->" + "\r";
    }

    str = sr.ReadToEnd();
    sr.Close();
    if (Program.useConsole)
      Console.Write(str);
    return str;
  }

  /// <summary>
  /// Counts characters received but not yet returned. It reads zero after each commInput.
  /// </summary>
  public int BytesRead
  {
    get { return stringBuilder.Length; }
  }
}
