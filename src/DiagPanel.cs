/*
 * Builds a two-source diagnostic grid of editable register settings beside read-back values, and
 * turns user edits into text commands passed to Program.sendCommand. The constructor adds controls
 * row by row into a six-column TableLayoutPanel: a caption, then control and reading for source 1,
 * a spacer, then control and reading for source 2. Each control's Tag holds its source number and
 * its Name holds the register keyword, so two shared handlers can build the command.
 * initializeRegisters pushes requested or read values into the controls. displayActuals copies
 * text from the shared RegReader into the reading labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using V5009CM;


/// <summary>
/// The cells fill left to right in the order controls are added, so adding or removing one control
/// in a row shifts every later cell.
/// </summary>
class DiagPanel : TableLayoutPanel {
    /// <summary>
    /// Static, so it is shared by all instances; each new panel overwrites it with its own header
    /// labels whose text starts with "Source".
    /// </summary>
    public static Label[] nameLabel = new Label[2];

    /// <summary>
    /// Unlike the per-source arrays, Ref Trim 10 is a single setting spanning the whole row.
    /// </summary>
    public NumberBox refTrim10Box;
    public MyLabel refTrim10Actual;
    /// <summary>
    /// Each two-element array below is indexed by source number minus one, matching the Tag of the
    /// control stored there.
    /// </summary>
    public NumberBox[] rfLevelBox = new NumberBox[2];
    public MyLabel[] rfLevelActual = new MyLabel[2];
    public NumberBox[] chargePumpCurrentBox = new NumberBox[2];
    public MyLabel[] chargePumpCurrentActual = new MyLabel[2];

    public MyComboBox[] MuxBox = new MyComboBox[2];
    public MyLabel[] MuxActual = new MyLabel[2];
    public MyComboBox[] lockDetectFcnBox = new MyComboBox[2];
    MyLabel[] lockDetectFcnActual = new MyLabel[2];
    public MyComboBox[] lockDetectPrecisionBox = new MyComboBox[2];
    MyLabel[] lockDetectPrecisionActual = new MyLabel[2];
    public MyComboBox[] clockDividerModeBox = new MyComboBox[2];
    MyLabel[] clockDividerModeActual = new MyLabel[2];
    public NumberBox[] clockDividerBox = new NumberBox[2];
    MyLabel[] clockDividerActual = new MyLabel[2];

    /// <summary>
    /// Feedback has a reading per source but no editable control.
    /// </summary>
    Label[] feedBackActual = new Label[2];

    /// <summary>
    /// Reads Program.regReader once, when the panel is built; a later reassignment of
    /// Program.regReader is not seen by this panel.
    /// </summary>
    RegReader regReader = Program.regReader;

    public DiagPanel()  // Constructor
    {
        ColumnCount = 6;
        Dock = DockStyle.Fill;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        BorderStyle = BorderStyle.FixedSingle;
        // Padding and margin scale with the font height, so spacing grows with larger fonts.
        Padding = new Padding(Font.Height);
        Margin = new Padding(Font.Height);
        // Layout is suspended while the many child controls are added and resumed at the end, so
        // the grid is laid out once.
        SuspendLayout();


        // First Row: Title
        Label lbl = new Label();
        // The title takes only the first cell of its row; the column headers that follow fill the
        // cells after it.
        Controls.Add(lbl);
        lbl.Text = "Diagnostic Panel";
        lbl.AutoSize = true;
        lbl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        lbl.TextAlign = ContentAlignment.MiddleCenter;
        lbl.BackColor = MainForm.labelColor;
        lbl.ForeColor = Color.White;
        lbl.Margin = new Padding(0, 0, 10, Font.Height);

        // Next Row: Column Headers
        int i = 0;
        foreach (string text in MainForm.columnTitle) {
            lbl = new Label();
            Controls.Add(lbl);
            lbl.Text = text;
            lbl.AutoSize = true;
            // Headers with empty text keep the default colors, leaving those cells blank.
            if (text != "") {
                lbl.BackColor = MainForm.labelColor;
                lbl.ForeColor = Color.White;
            }
            lbl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            lbl.Margin = new Padding(0, 0, 0, Font.Height);
            // The first matching header is stored at index 0 and the second at index 1.
            if (text.StartsWith("Source")) nameLabel[i++] = lbl;
        }

        // Power Level
        lbl = new MyLabel("Power Level", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        // One pass per source: i = 0 is source 1, i = 1 is source 2. Only after source 1 is a
        // 20-pixel spacer added, which keeps each row at six cells.
        for (i = 0; i < 2; i++) {
            NumberBox box = new NumberBox();
            Controls.Add(box);
            box.Increment = 1;
            box.Minimum = RegReader.rfPowerLevelMin;
            box.Maximum = RegReader.rfPowerLevelMax;
            box.DecimalPlaces = 0;
            // The Tag gives the source number, 1 or 2, that NumberBox_ValueChanged puts into the
            // command and passes to Program.sendCommand.
            box.Tag = i + 1;
            box.Name = "PLEVEL";
            // Starts at the maximum power level until initializeRegisters loads the requested
            // value.
            box.Value = RegReader.rfPowerLevelMax;
            box.ValueChanged += NumberBox_ValueChanged;
            rfLevelBox[i] = box;

            rfLevelActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Charge Pump Current
        lbl = new MyLabel("Chg Pump Current", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            NumberBox box = new NumberBox();
            Controls.Add(box);
            box.Name = "CP";        // Used in NumberBox_ValueChanged
            box.Tag = i + 1;
            box.DecimalPlaces = 0;
            box.Minimum = RegReader.chargePumpMin;
            box.Maximum = RegReader.chargePumpMax;
            box.Increment = RegReader.chargePumpIncr;
            box.Value = RegReader.chargePumpDefault;
            box.ValueChanged += NumberBox_ValueChanged;
            chargePumpCurrentBox[i] = box;

            chargePumpCurrentActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // MUXOUT
        lbl = new MyLabel("MUX", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            MyComboBox ctrl = new MyComboBox();
            Controls.Add(ctrl);
            ctrl.Name = "MUXOUT";
            ctrl.Tag = i + 1;
            foreach (string s in RegReader.MUX_Options) ctrl.Items.Add(s);
            // The list order must match the MUXOUT register codes, because the handler sends the
            // selected index, not the item text.
            ctrl.SelectedIndex = RegReader.MuxDefault;
            ctrl.WriteRegisters = false;  // Don't write to FPGA
            ctrl.MaxIndex = RegReader.MUX_Options.Length - 1;

            //If user changes selection, issue a command to update the register.
            ctrl.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;

            MuxBox[i] = ctrl;
            MuxActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Lock Detect Function
        lbl = new MyLabel("Lock Detect Fcn", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            MyComboBox ctrl = new MyComboBox();
            Controls.Add(ctrl);
            ctrl.Name = "LockDetectFunction";
            ctrl.Tag = i + 1;
            ctrl.Items.Add("Integer");  // 0
            ctrl.Items.Add("Fraction"); // 1
            // Defaults differ per source: source 1 starts on "Integer" (index 0) and source 2 on
            // "Fraction" (index 1).
            ctrl.SelectedIndex = i;
            ctrl.MaxIndex = 1;
            ctrl.WriteRegisters = false;
            ctrl.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
            lockDetectFcnBox[i] = ctrl;

            lockDetectFcnActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Lock Detect Precision
        lbl = new MyLabel("Lock Det Precision", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            MyComboBox ctrl = new MyComboBox();
            Controls.Add(ctrl);
            ctrl.Name = "LockDetectPrecision";
            ctrl.Tag = i + 1;

            ctrl.Items.Add("0");
            ctrl.Items.Add("1");
            // Both sources start at index 1; the handler sends the item text, "0" or "1".
            ctrl.SelectedIndex = 1;
            ctrl.MaxIndex = 1;          // Only 2 options
            ctrl.WriteRegisters = false;
            ctrl.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
            lockDetectPrecisionBox[i] = ctrl;

            lockDetectPrecisionActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Reference Clock Divider Mode
        lbl = new MyLabel("Clock Div Mode", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            MyComboBox ctrl = new MyComboBox();
            Controls.Add(ctrl);
            ctrl.Name = "CDM";
            ctrl.Tag = i + 1;
            ctrl.Items.Add("00");   // 0
            ctrl.Items.Add("01");   // 1
            ctrl.Items.Add("10");   // 2
            // Selecting by item text picks index 0; the command later sends this text, such as
            // "01", not the index.
            ctrl.SelectedItem = "00";
            ctrl.WriteRegisters = false;
            ctrl.MaxIndex = 2;      // Only first three are usable
            ctrl.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
            clockDividerModeBox[i] = ctrl;

            clockDividerModeActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Reference Clock Divider
        lbl = new MyLabel("Clock Divider", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            NumberBox box = new NumberBox();
            Controls.Add(box);
            box.Name = "CDIV";
            box.DecimalPlaces = 0;
            box.Tag = i + 1;
            box.Minimum = 0;
            box.Maximum = 4095;
            box.Increment = 1;
            box.Value = RegReader.clockDividerDefault;
            box.WriteRegisters = false;
            box.ValueChanged += NumberBox_ValueChanged;
            clockDividerBox[i] = box;

            clockDividerActual[i] = new MyLabel("n/a", this);

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }
        }


        // Feedback Select
        lbl = new MyLabel("Feedback", this);
        lbl.TextAlign = ContentAlignment.MiddleRight;
        lbl.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++) {
            // The blank label takes the control cell so the reading lines up with the readings in
            // the rows above.
            lbl = new MyLabel("", this);  // blank space

            Label actual = new Label();
            Controls.Add(actual);
            actual.Text = "n/a";
            actual.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            feedBackActual[i] = actual;

            if (i == 0) {
                lbl = new Label();
                Controls.Add(lbl);
                lbl.Width = 20;           // A little space between devices
            }

        }


        // Reference Trim 10
        lbl = new MyLabel("Ref Trim 10", this);
        lbl.TextAlign = ContentAlignment.MiddleCenter;
        lbl.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        // Caption, box and reading each span two columns, so together they fill the six-column
        // row.
        SetColumnSpan(lbl, 2);


        refTrim10Box = new NumberBox();
        Controls.Add(refTrim10Box);
        refTrim10Box.Name = "REFT10";
        refTrim10Box.DecimalPlaces = 0;
        // Tag -1 marks a setting that belongs to neither source; it is still passed as the source
        // argument to Program.sendCommand.
        refTrim10Box.Tag = -1;  // Indicates not a DPLL
        refTrim10Box.Increment = 1;
        refTrim10Box.Minimum = RegReader.refTrim10Min;
        refTrim10Box.Maximum = RegReader.refTrim10Max;
        refTrim10Box.Value = RegReader.refTrim10Default;
        refTrim10Box.ValueChanged += NumberBox_ValueChanged;
        SetColumnSpan(refTrim10Box, 2);

        refTrim10Actual = new MyLabel("n/a", this);
        SetColumnSpan(refTrim10Actual, 2);

        ResumeLayout();
    }





    // Generalized handler for the NumberBoxes
    //      Tag indicates which synth to change (1,2)
    //  string.Format does not require me to know the register name
    void NumberBox_ValueChanged(object sender, EventArgs e)
    {
        // The cast of Tag to int needs every box wired to this handler to have an int Tag, as each
        // box set up in the constructor has.
        NumberBox numBox = (NumberBox)sender;
        int source = (int)numBox.Tag;
        decimal value = numBox.Value;

        // Built up front for the per-source registers; for example, source 2's power box set to 5
        // gives "Source 2 ; PLEVEL 5".
        string registerCommand = string.Format("Source {0} ; {1} {2}", source, numBox.Name, value);

        string message;

        // The Name set in the constructor picks the command form; Ref Trim 10 uses its own form
        // without the "Source" prefix.
        switch (numBox.Name) {
            case "PLEVEL":
            case "CP":
            case "CDIV":
                message = registerCommand;
                break;

            case "REFTRIM":
                message = string.Format("RefTrim {0}", value);
                break;

            case "REFT10":
                message = string.Format("RefT10 {0}", value);
                break;


            // An unrecognized Name is reported and nothing is sent, even when events are
            // suppressed.
            default:
                Program.reportError(string.Format("Config Panel: {0}: Unknown NumberBox", numBox.Name));
                return;
        }

        // When Program.suppressEvents is set, the value still changes in the control, but no
        // command goes out.
        if (Program.suppressEvents) return;

        Program.sendCommand(source, message, numBox.Name);
    }



    // Generalized handler for the ComboBoxes.
    //      Tag indicates which synth to change (1, 2)
    //      Value is the selected index
    //      Name allows us to distinguish between boxes
    void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
        ComboBox cB = (ComboBox)sender;
        int source = (int)cB.Tag;
        // Converts source 1 or 2 into the array index 0 or 1 for the stored MUX value.
        int index = source - 1;
        int value = cB.SelectedIndex;
        // The item text, not the index, is what the LockDetect and CDM commands send.
        string enumText = (string)cB.SelectedItem;
        string message = "";

        switch (cB.Name) {
            case "MUXOUT":
                // Only indices 0 to 7 and 12 and up are sent; for example, index 3 sends "MUXOUT
                // 3", while index 9 is refused.
                if (value <= 7 || value >= 12) {
                    message = string.Format("Source {0} ; MUXOUT {1}", source, value);
                }
                else {
                    // A refused choice is undone by reselecting the MUX value last stored in
                    // regReader, and nothing is sent.
                    cB.SelectedIndex = regReader.Mux[index];  //Revert to previous selection
                    return;
                }
                break;

            case "LockDetectFunction":
                message = string.Format("Source {0} ; LockDetectFunction {1}", source, enumText);
                break;

            case "LockDetectPrecision":
                message = string.Format("Source {0} ; LockDetectPrecision {1}", source, enumText);
                break;

            case "CDM":
                message = string.Format("Source {0} ; CDM {1}", source, enumText);
                break;


            // An unknown Name leaves message empty, so after the checks below nothing is sent.
            default:
                Program.reportError(string.Format("Config Panel: {0}: Unknown ComboBox", cB.Name));
                break;
        }

        // This handler runs on a committed user selection, so it is reported as unexpected when
        // Program.suppressEvents is set.
        if (Program.suppressEvents) {
            Program.reportError("ComboBox: Unexpected Event");
            return;
        }

        // Skips sending when no case built a message.
        if (message == "") return;

        Program.sendCommand(source, message, cB.Name);
    }



    // Updates the toggle's text and color, then sends the command.
    void ToggleButton_CheckedChanged(object sender, EventArgs e)
    {
        ToggleButton tB = (ToggleButton)sender;

        int source = (int)tB.Tag;
        string message = "";

        // Converts false to 0 and true to 1, which index the button's texts and colors arrays.
        int value = Convert.ToInt32(tB.Checked);

        tB.Text = tB.texts[value];
        tB.BackColor = tB.colors[value];

        switch (tB.Name) {
            case "ChargePumpEnable":
                // Indexes the array by the button's Value: 0 gives "Disable" and 1 gives "Enable".
                string text = new string[] { "Disable", "Enable" }[tB.Value];
                message = string.Format("Source {0} ; ChargePumpEnable {1}", source, text);
                break;

            default:
                Program.reportError(string.Format("Config Panel: {0}: Unknown Toggle", tB.Name));
                break;
        }

        // The text and color change above takes effect even when events are suppressed; only the
        // command is skipped.
        if (Program.suppressEvents) return;

        if (message == "") return;

        Program.sendCommand(message);
    }



    // Initial write comes from .cfg file, as do requested values.
    public void initializeRegisters()
    {
        // Power, charge pump and MUX come from each control's Requested value; the lock detect,
        // clock divider mode and clock divider values come from regReader's arrays. Assigning a
        // NumberBox Value can fire NumberBox_ValueChanged and send a command unless
        // Program.suppressEvents is set. Assigning SelectedIndex in code does not raise
        // SelectionChangeCommitted.
        for (int i = 0; i < 2; i++) {
            // Power Level on NumberBox, writes to PLEVEL register
            rfLevelBox[i].Value = rfLevelBox[i].Requested;

            //  Charge Pump Current on NumberBox, writes to CP register
            chargePumpCurrentBox[i].Value = chargePumpCurrentBox[i].Requested;

            //  MUX on ComboBox, writes to MUXOUT register
            MuxBox[i].SelectedIndex = MuxBox[i].Requested;

            // Lock Detect Function on ComboBox
            lockDetectFcnBox[i].SelectedIndex = regReader.LDF[i];

            // Lock Detect Precision on ComboBox
            lockDetectPrecisionBox[i].SelectedIndex = regReader.LDP[i];

            // Reference Clock Divider Mode on ComboBox, writes to CDM register
            clockDividerModeBox[i].SelectedIndex = regReader.CDM[i];

            // Reference Clock Divisor on NumberBox, writes to CDIV register
            clockDividerBox[i].Value = regReader.CDIV[i];

        }
        // Ref Trim 10 is set once, outside the per-source loop.
        refTrim10Box.Value = refTrim10Box.Requested;
    }



    // Shows the values read back from the registers.
    public void displayActuals()
    {
        // Must run after regReader holds fresh values; text arrays are copied as-is, and numeric
        // arrays are shown with ToString.
        for (int i = 0; i < 2; i++) {
            rfLevelActual[i].Text = regReader.rfPowerLevelText[i];

            chargePumpCurrentActual[i].Text = regReader.chargePumpCurrentText[i];

            MuxActual[i].Text = regReader.MuxText[i];

            lockDetectFcnActual[i].Text = regReader.LDF[i].ToString();

            lockDetectPrecisionActual[i].Text = regReader.LDP[i].ToString();

            clockDividerModeActual[i].Text = regReader.CDM[i].ToString();

            clockDividerActual[i].Text = regReader.CDIV[i].ToString();
            
            feedBackActual[i].Text = regReader.feedbackText[i];
        }

        // The single Ref Trim 10 reading goes in the label that spans the last two columns.
        refTrim10Actual.Text = regReader.refTrim10;
    }
}
