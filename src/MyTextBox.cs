/*
 * Declares a frequency and attenuation pair, and a text box that is sized from the main form's
 * column widths, carries request and change flags, and turns Return into Tab.
 */
using System.Windows.Forms;

public struct DataRow
{
    public decimal Freq;
    public decimal Atten;
}


class MyTextBox : TextBox
{
    public object Requested;
    public bool WriteRegisters;
    public bool changed;

    public MyTextBox()
    {
        this.Width = MainForm.colWidths14[1]; 

        Requested = "";
        WriteRegisters = true;
        changed = false;
    }

    /// <summary>
    /// Sends the current text through the panel's Validated handler, as an edit would.
    /// </summary>
    public void writeRegister()
    {
        // The flag is set before OnValidated, so any Validated handler already sees it as changed.
        changed = true;
        OnValidated(System.EventArgs.Empty);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.KeyCode == Keys.Return)
        {
            // Suppressing the key press keeps Return out of the text, and the sent Tab moves focus
            // on to the next control.
            e.SuppressKeyPress = true;
            SendKeys.Send("{TAB}");
        }

    }
}
