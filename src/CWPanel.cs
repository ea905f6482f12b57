using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using V5009CM;

/// <summary>
/// Main (CW) panel: six-column grid of the continuous-wave settings for both sources; controls are
/// added row by row, so the order of Controls.Add calls sets each cell.
/// </summary>
class CWPanel : System.Windows.Forms.TableLayoutPanel
{
    public MyTextBox[] nameBox = new MyTextBox[2];
    public NumberBox[] freqBox = new NumberBox[2];
    public MyLabel[] freqActual = new MyLabel[2];
    public NumberBox[] offsetBox = new NumberBox[2];
    public MyLabel[] offsetActual = new MyLabel[2];
    public NumberBox[] freqStepBox = new NumberBox[2];
    public MyLabel[] freqStepActual = new MyLabel[2];
    public MyComboBox[] FracIntBox = new MyComboBox[2];
    public MyLabel[] FracIntActual = new MyLabel[2];
    public MyComboBox[] spurModeBox = new MyComboBox[2];
    public MyLabel[] spurModeActual = new MyLabel[2];
    public NumberBox[] AmModulationBox = new NumberBox[2];
    public MyLabel[] AmModulationActual = new MyLabel[2];
    public NumberBox[] AmFreqBox = new NumberBox[2];
    public MyLabel[] AmFreqActual = new MyLabel[2];

    private RegReader regReader = Program.regReader;

    /// <summary>
    /// The "Source 1" and "Source 2" headers, renamed to the names read from the unit.
    /// </summary>
    public static Label[] nameLabel = new Label[2];

    public CWPanel()
    {
        ColumnCount = 6;

        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.BorderStyle = BorderStyle.FixedSingle;
        this.Padding = new Padding(this.Font.Height);
        this.Margin = new Padding(this.Font.Height);

        this.SuspendLayout();

        Label label = new Label();
        this.Controls.Add(label);
        label.Text = "Main Panel";
        label.AutoSize = true;
        label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        label.TextAlign = ContentAlignment.MiddleCenter;
        label.BackColor = MainForm.labelColor;
        label.ForeColor = Color.White;
        label.Margin = new Padding(0, 0, 10, this.Font.Height);

        int i = 0;
        foreach (string text in MainForm.columnTitle)
        {
            label = new MyLabel(text, this);
            if (text != "")
            {
                label.BackColor = MainForm.labelColor;
                label.ForeColor = Color.White;
            }
            label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label.Margin = new Padding(0, 0, 0, this.Font.Height);
            if ((text == "Source 1") || (text == "Source 2")) nameLabel[i++] = label;
        }

        rowLabel("Name");
        for (i = 0; i < 2; i++)
        {
            MyTextBox box = new MyTextBox();
            this.Controls.Add(box);
            box.Name = "NAME";
            box.Tag = i + 1;
            box.Text = "Source " + (i + 1);
            box.Requested = box.Text;
            box.TextChanged += new EventHandler(this.TextBox_TextChanged);
            box.Validated += new EventHandler(this.TextBox_Validated);
            nameBox[i] = box;
            new MyLabel("", this);
            spacer(i);
        }

        rowLabel("Frequency");
        for (i = 0; i < 2; i++)
        {
            freqBox[i] = numberBox("Freq", i, RegReader.MinFreq, RegReader.MaxFreq, RegReader.FreqStepDefault,
                RegReader.freqDefault[i], 6);
            freqActual[i] = new MyLabel("MHz", this);
            spacer(i);
        }

        rowLabel("Offset");
        for (i = 0; i < 2; i++)
        {
            // An offset moves the output either way, so it may be negative.
            offsetBox[i] = numberBox("OFFSET", i, -RegReader.MaxFreq, RegReader.MaxFreq, RegReader.FreqStepDefault, 0, 6);
            offsetActual[i] = new MyLabel("MHz", this);
            spacer(i);
        }

        rowLabel("Frequency Step");
        for (i = 0; i < 2; i++)
        {
            freqStepBox[i] = numberBox("FSTEP", i, RegReader.FreqStepMin, RegReader.FreqStepMax, RegReader.FreqStepDefault,
                RegReader.FreqStepDefault, 6);
            freqStepActual[i] = new MyLabel("MHz", this);
            spacer(i);
        }

        // The Frac/Int row is left out on the 5009b, as on the Sweep panel.
        if (Program.model != "5009b")
        {
            rowLabel("Frac / Int");
            for (i = 0; i < 2; i++)
            {
                FracIntBox[i] = comboBox("INTFRAC", i, RegReader.FracIntList, RegReader.FracIntDefault);
                FracIntActual[i] = new MyLabel("", this);
                spacer(i);
            }
        }

        rowLabel("Spur Mode");
        for (i = 0; i < 2; i++)
        {
            MyComboBox box = comboBox("SDN", i, RegReader.spurModeList, RegReader.spurModeDefault);
            // The 5009b reads its spur mode back by name, so it is sent by name too.
            box.UseText = (Program.model == "5009b");
            spurModeBox[i] = box;
            spurModeActual[i] = new MyLabel("", this);
            spacer(i);
        }

        rowLabel("AM Depth (dB)");
        for (i = 0; i < 2; i++)
        {
            AmModulationBox[i] = numberBox("AMD", i, RegReader.AmModulationMin, RegReader.AmModulationMax,
                RegReader.AmModulationStep, RegReader.AmModulationDefault, 1);
            AmModulationActual[i] = new MyLabel("dB", this);
            spacer(i);
        }

        rowLabel("AM Rate (kHz)");
        for (i = 0; i < 2; i++)
        {
            AmFreqBox[i] = numberBox("AMF", i, RegReader.AmFreqMin, RegReader.AmFreqMax, RegReader.AmFreqStep,
                RegReader.AmFreqDefault, 3);
            AmFreqActual[i] = new MyLabel("kHz", this);
            spacer(i);
        }

        this.ResumeLayout();
    }

    private void rowLabel(string text)
    {
        Label label = new MyLabel(text, this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;
    }

    /// <summary>
    /// A 20-pixel spacer between the two sources' columns keeps each row at six cells.
    /// </summary>
    private void spacer(int i)
    {
        if (i != 0) return;
        Label label = new Label();
        this.Controls.Add(label);
        label.Width = 20;
    }

    private NumberBox numberBox(string name, int i, decimal min, decimal max, decimal step, decimal value, int decimals)
    {
        NumberBox box = new NumberBox();
        this.Controls.Add(box);
        box.Name = name;
        // Tag holds the source number starting at 1, as used in the commands.
        box.Tag = i + 1;
        box.DecimalPlaces = decimals;
        box.Minimum = min;
        box.Maximum = max;
        box.Increment = step;
        box.Value = value;
        box.Requested = value;
        box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
        return box;
    }

    private MyComboBox comboBox(string name, int i, string[] items, int index)
    {
        MyComboBox box = new MyComboBox();
        this.Controls.Add(box);
        box.Name = name;
        box.Tag = i + 1;
        foreach (string text in items) box.Items.Add(text);
        box.MaxIndex = items.Length - 1;
        box.SelectedIndex = index;
        box.Requested = index;
        box.SelectionChangeCommitted += new EventHandler(this.ComboBox_SelectionChangeCommitted);
        return box;
    }

    private void TextBox_TextChanged(object sender, EventArgs e)
    {
        if (Program.suppressEvents) return;
        ((MyTextBox)sender).changed = true;
    }

    /// <summary>
    /// A name is sent when the user leaves a box whose text was edited.
    /// </summary>
    private void TextBox_Validated(object sender, EventArgs e)
    {
        MyTextBox box = (MyTextBox)sender;
        int tag = (int)box.Tag;

        if (Program.suppressEvents || !box.changed) return;
        box.changed = false;

        Program.sendCommand(tag, "Source " + tag + " ; NAME " + box.Text, box.Name);
    }

    private void NumberBox_ValueChanged(object sender, EventArgs e)
    {
        NumberBox control = (NumberBox)sender;
        int tag = (int)control.Tag;

        // Command form is "Source <n> ; <NAME> <value>", using the box Name as the keyword.
        string command = "Source " + tag + " ; " + control.Name + " " + control.Value.ToString(CultureInfo.InvariantCulture);

        switch (control.Name)
        {
            case "Freq":
            case "OFFSET":
            case "FSTEP":
            case "AMD":
                break;
            case "AMF":
                command += " kHz";
                break;

            default:
                Program.reportError("Main Panel: " + control.Name + ": Unknown NumberBox");
                return;
        }

        if (Program.suppressEvents) return;

        Program.sendCommand(tag, command, control.Name);
    }

    private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        MyComboBox control = (MyComboBox)sender;
        int tag = (int)control.Tag;
        // UseText sends the item text rather than its index.
        object value = control.UseText ? control.SelectedItem : control.SelectedIndex;

        switch (control.Name)
        {
            case "INTFRAC":
            case "SDN":
                break;

            default:
                Program.reportError("Main Panel: " + control.Name + ": Unknown ComboBox");
                return;
        }

        if (Program.suppressEvents) return;

        Program.sendCommand(tag, "Source " + tag + " ; " + control.Name + " " + value, control.Name);
    }

    /// <summary>
    /// Copies requested values into the controls and the source names into the panels' headers;
    /// run with events suppressed so nothing is sent back.
    /// </summary>
    public void initializeRegisters()
    {
        for (int i = 0; i < 2; i++)
        {
            nameBox[i].Text = (string)nameBox[i].Requested;
            freqBox[i].Value = freqBox[i].Requested;
            offsetBox[i].Value = offsetBox[i].Requested;
            freqStepBox[i].Value = freqStepBox[i].Requested;
            if (FracIntBox[i] != null)
                FracIntBox[i].SelectedIndex = FracIntBox[i].Requested;
            spurModeBox[i].SelectedIndex = spurModeBox[i].Requested;
            AmModulationBox[i].Value = AmModulationBox[i].Requested;
            AmFreqBox[i].Value = AmFreqBox[i].Requested;

            nameLabel[i].Text = DiagPanel.nameLabel[i].Text = ListPanel.nameLabel[i].Text = regReader.sourceName[i];
        }
    }

    /// <summary>
    /// Shows the values read back from the device next to the requested ones.
    /// </summary>
    public void displayActuals()
    {
        for (int i = 0; i < 2; i++)
        {
            freqActual[i].Text = regReader.freqText[i];
            offsetActual[i].Text = regReader.offsetText[i];
            freqStepActual[i].Text = regReader.freqStepText[i];
            if (FracIntActual[i] != null) FracIntActual[i].Text = regReader.FracIntText[i];
            spurModeActual[i].Text = regReader.spurModeText[i];
            AmModulationActual[i].Text = regReader.AmModulationText[i];
            AmFreqActual[i].Text = regReader.AmFreqText[i];
        }
    }
}
