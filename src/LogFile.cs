/*
 * A StreamWriter with an IsOpen flag, which only Open sets and Close clears.
 */
using System.IO;

public class LogFile : StreamWriter
{
  public bool IsOpen = false;

  public LogFile(string FileName, bool Append)
      : base(FileName, Append)
  { }

  /// <summary>
  /// Opening the file happens in the constructor; this method only marks the log as ready.
  /// </summary>
  public void Open()
  {
    IsOpen = true;
  }

  public override void Close()
  {
    base.Close();
    IsOpen = false;
  }
}
