using System;
using System.Windows.Forms;

// Wrapper class for a Windows.Label. Allows creating a label while specifying
//  the parent in the same constructor line.
// A class with similar capabilities is available as Microsoft add-on.
internal class MyLabel : Label
{
  /// <summary>
  /// Setting Parent adds this label to that control's Controls collection.
  /// </summary>
  public MyLabel(String textParam, Control parentParam)
  {
    Parent = parentParam;
    Text = textParam;
    AutoSize = true;
    Anchor = AnchorStyles.Left;
  }
}
