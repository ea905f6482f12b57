/*
 * Checkbox drawn as a push button whose caption and back color come from a pair of arrays indexed
 * by its state, 0 for unchecked and 1 for checked; the static arrays supply common pairs.
 */
using System;
using System.Windows.Forms;
using System.Drawing; 

class ToggleButton : CheckBox
{
    public static string[] HaltRun = { "Halted", "Running" };
    public static string[] StartStop = { "Start", "Stop" };
    public static string[] OffOn = { "Off", " On" };
    public static string[] DisabledEnabled = { "Disabled", " Enabled" };
    public static Color[] GreenRed = { Color.PaleGreen, Color.LightPink };
    public static Color[] RedGreen = { Color.LightPink, Color.PaleGreen };
    public static Color[] GrayGreen = { Color.LightGray, Color.PaleGreen };

    public object Requested;
    public bool WriteRegisters;

    public string[] texts = null;
    public Color[] colors = null;

    public ToggleButton()
    {
        Appearance = Appearance.Button;
        this.Width = MainForm.colWidths9[1];
        this.Margin = new Padding(0);
        
        Requested = -1;
        WriteRegisters = true;
    }

    /// <summary>
    /// Sends the current state through the panel's CheckedChanged handler, as a click would.
    /// </summary>
    public void writeRegister()
    {
        OnCheckedChanged(EventArgs.Empty);
    }

    public int Value
    {
        set
        {
            // Only the low bit is kept, so 2 maps to 0 while 3 and -1 map to 1. texts and colors
            // must be set first, because both are indexed here.
            value = value & 1;
            Checked = (value == 1);
            this.Text = texts[value];
            // A disabled button keeps its current color, and the panel's EnabledChanged handler
            // repaints it once it is enabled again.
            if (this.Enabled) this.BackColor = colors[value];
        }
        get { return Convert.ToInt32(Checked); }
    }
}
