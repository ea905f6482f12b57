using System;
using System.Windows.Forms;

/// <summary>
/// Start of the program and the state that every panel shares.
/// </summary>
static class Program
{
  public static RegReader regReader;
  public static DLLport sp;
  public static MainForm mainForm;
  /// <summary>
  /// "5009", "5009a" or "5009b", from the first command-line argument.
  /// </summary>
  public static string model = "5009";
  public static bool useConsole = true;
  public static LogFile logFile = null;

  /// <summary>
  /// While set, a control changed by the program sends no command.
  /// </summary>
  public static bool suppressEvents = false;
  public static bool suppressTimer = false;
  /// <summary>
  /// While set, a command is not followed by a read-back.
  /// </summary>
  public static bool suppressDall = false;

  [STAThread]
  static void Main(string[] args)
  {
    start(args);
    Application.Run(mainForm);
  }

  /// <summary>
  /// Opens the unit, builds the window and puts the registers read into its controls.
  /// </summary>
  public static void start(string[] args)
  {
    if (args.Length > 0)
      model = args[0];
    RegReader.spurModeList = (model == "5009b") ? RegReader.spurMode5009bList : RegReader.spurMode5009List;
    regReader = new RegReader();
    // The menu lists the units found, so the port comes before the window.
    sp = new DLLport("");

    suppressEvents = true;
    mainForm = new MainForm();
    mainForm.readRegisters();
    suppressEvents = false;
  }

  /// <summary>
  /// Right-hand text of the window's status line; nothing before the window exists.
  /// </summary>
  public static string Status
  {
    get { return (mainForm == null) ? "" : mainForm.statusLine.Status; }
    set
    {
      if (mainForm != null)
        mainForm.statusLine.Status = value;
    }
  }

  public static void reportError(string message)
  {
    Status = message;
    Console.WriteLine(message);
  }

  public static void sendCommand(string command)
  {
    sendCommand(-1, command, "");
  }

  /// <summary>
  /// Sends the command, shows any answer beyond the prompt on the status line and reads back: the
  /// frequency after the Main panel's frequency command, all registers after any other.
  /// </summary>
  public static void sendCommand(int source, string command, string name)
  {
    sp.WritePort(command);
    string reply = sp.commInput();

    string[] lines = reply.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
    int count = lines.Length;
    if (count > 0 && lines[count - 1].EndsWith("->"))
      count--;
    if (count > 0)
      Status = string.Join(" ", lines, 0, count);

    if (suppressDall)
      return;
    // "Freq" is the name of the Main panel's frequency boxes.
    if (name == "Freq")
      regReader.FreqQuery(source);
    else
      regReader.DallQuery();
  }
}
