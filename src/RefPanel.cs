/*
 * Builds a six-column table of reference-clock controls: source selection, reference frequency and
 * a check button, plus, for any model other than "5009b", doubler, divider and PFD controls for
 * two channels. Each control's Name picks the command text, and its Tag gives the channel (-1 for
 * shared controls, 1 or 2 for per-channel ones). The event handlers build a command string from
 * these and hand it to Program.sendCommand unless Program.suppressEvents is set.
 * initializeRegisters copies each control's Requested value back into the control, and
 * displayActuals fills the readback labels from the shared RegReader.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using V5009CM;

/// <summary>
/// Cells fill left to right in the order controls are added. In the top three rows each control
/// spans 2 of the 6 columns, giving label, control and readback per row. A per-channel row is
/// label, channel-1 control, channel-1 readback, spacer, channel-2 control, channel-2 readback,
/// which also fills exactly six cells.
/// </summary>
class RefPanel : TableLayoutPanel {
    public MyComboBox refSourceBox;
    public MyLabel refSourceActual;
    public NumberBox refFreqBox;
    public MyLabel refFreqActual;
    public Button refFreqCheckBtn; public MyLabel refFreqCheck;
    /// <summary>
    /// Index j holds the control for channel j+1. On model "5009b" these per-channel rows are never
    /// built, so the array entries stay null.
    /// </summary>
    public ToggleButton[] refDoublerBtn = new ToggleButton[2];
    public MyLabel[] refDoublerActual = new MyLabel[2];
    public ToggleButton[] refDividerBtn = new ToggleButton[2];
    public MyLabel[] refDividerActual = new MyLabel[2];
    public NumberBox[] PFD_Box = new NumberBox[2];
    public MyLabel[] PFD_Actual = new MyLabel[2];

    /// <summary>
    /// Read once when the panel is constructed, so a later reassignment of Program.regReader is not
    /// seen here.
    /// </summary>
    RegReader regReader = Program.regReader;

    public RefPanel() {
        ColumnCount = 6;
        AutoSize = true;
        Margin = new Padding(0, 0, 0, Font.Height);
        BorderStyle = BorderStyle.FixedSingle;

        Label leftLabel = new MyLabel("Reference Source", this);
        leftLabel.TextAlign = ContentAlignment.MiddleCenter;
        leftLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        SetColumnSpan(leftLabel, 2);

        refSourceBox = new MyComboBox();
        Controls.Add(refSourceBox);
        refSourceBox.Name = "REFS";
        // A Tag of -1 marks a control that is not tied to a channel; the handlers pass this value
        // through as the tag argument.
        refSourceBox.Tag = -1;
        refSourceBox.Items.Add("Internal");
        refSourceBox.Items.Add("External");
        // WinForms raises SelectionChangeCommitted only for user commits, so this initial
        // selection sends no command.
        refSourceBox.SelectedIndex = 0;
        refSourceBox.MaxIndex = 2;
        refSourceBox.SelectionChangeCommitted += ComboBox_SelectionChangeCommitted;
        SetColumnSpan(refSourceBox, 2);

        refSourceActual = new MyLabel("", this);
        SetColumnSpan(refSourceActual, 2);

        leftLabel = new MyLabel("Reference Freq  ", this);
        leftLabel.TextAlign = ContentAlignment.MiddleCenter;
        leftLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        SetColumnSpan(leftLabel, 2);

        refFreqBox = new NumberBox();
        Controls.Add(refFreqBox);
        refFreqBox.Name = "REF";
        refFreqBox.Tag = -1;
        refFreqBox.Increment = 1.0000m;
        // Any model string other than "5009b" gets the 5009 range and default.
        if (Program.model == "5009b") {
            refFreqBox.Minimum = RegReader.RefFreq5009b.refFreqMin;
            refFreqBox.Maximum = RegReader.RefFreq5009b.refFreqMax;
            refFreqBox.Value = RegReader.RefFreq5009b.Default;
        } else {
            refFreqBox.Minimum = RegReader.RefFreq5009.refFreqMin;
            refFreqBox.Maximum = RegReader.RefFreq5009.refFreqMax;
            refFreqBox.Value = RegReader.RefFreq5009.Default;
        }
        // The handler is attached after Value is set, so the default assigned above does not
        // trigger a command during construction.
        refFreqBox.ValueChanged += NumberBox_ValueChanged;
        SetColumnSpan(refFreqBox, 2);

        refFreqActual = new MyLabel("MHz", this);
        SetColumnSpan(refFreqActual, 2);

        leftLabel = new MyLabel("Ref Freq Check  ", this);
        leftLabel.TextAlign = ContentAlignment.MiddleCenter;
        leftLabel.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        SetColumnSpan(leftLabel, 2);

        refFreqCheckBtn = new Button();
        Controls.Add(refFreqCheckBtn);
        refFreqCheckBtn.Width = MainForm.colWidths9[1];
        refFreqCheckBtn.Name = "RefCheck";
        refFreqCheckBtn.Margin = Padding.Empty;
        refFreqCheckBtn.Text = "Ref Check";
        refFreqCheckBtn.Tag = -1;
        refFreqCheckBtn.Click += Button_Click;
        SetColumnSpan(refFreqCheckBtn, 2);

        refFreqCheck = new MyLabel("", this);
        SetColumnSpan(refFreqCheck, 2);

        if (Program.model != "5009b") {
            leftLabel = new MyLabel("Ref Doubler", this);
            leftLabel.TextAlign = ContentAlignment.MiddleRight;
            leftLabel.Anchor = AnchorStyles.Right;
            for (int j = 0; j < 2; j++) {
                var refDoublerBtn = new ToggleButton();
                Controls.Add(refDoublerBtn);
                refDoublerBtn.Name = "REFDB";
                // The Tag becomes the channel number in the "Source n ; ..." command.
                refDoublerBtn.Tag = j + 1;
                refDoublerBtn.texts = ToggleButton.DisabledEnabled;
                refDoublerBtn.colors = ToggleButton.GrayGreen;
                // Doublers start at 1 and dividers at 0. This is set before CheckedChanged is
                // attached, so construction sends nothing.
                refDoublerBtn.Value = 1;
                refDoublerBtn.CheckedChanged += ToggleButton_CheckedChanged;
                this.refDoublerBtn[j] = refDoublerBtn;
                refDoublerActual[j] = new MyLabel("", this);
                // The spacer goes after channel 1's readback so the second channel lines up in
                // columns 5 and 6.
                if (j == 0) {
                    var spacer = new Label();
                    Controls.Add(spacer);
                    spacer.Width = 20;
                }
            }
        }

        if (Program.model != "5009b") {
            leftLabel = new MyLabel("Ref Divider", this);
            leftLabel.TextAlign = ContentAlignment.MiddleRight;
            leftLabel.Anchor = AnchorStyles.Right;
            for (int j = 0; j < 2; j++) {
                var refDividerBtn = new ToggleButton();
                Controls.Add(refDividerBtn);
                refDividerBtn.Name = "REFDIV";
                refDividerBtn.Tag = j + 1;
                refDividerBtn.texts = ToggleButton.DisabledEnabled;
                refDividerBtn.colors = ToggleButton.GrayGreen;
                refDividerBtn.Value = 0;
                refDividerBtn.CheckedChanged += ToggleButton_CheckedChanged;
                this.refDividerBtn[j] = refDividerBtn;
                refDividerActual[j] = new MyLabel("", this);
                if (j == 0) {
                    var spacer = new Label();
                    Controls.Add(spacer);
                    spacer.Width = 20;
                }
            }
        }

        if (Program.model != "5009b") {
            leftLabel = new MyLabel("PFD", this);
            leftLabel.TextAlign = ContentAlignment.MiddleRight;
            leftLabel.Anchor = AnchorStyles.Right;
            for (int j = 0; j < 2; j++) {
                var PFD_Box = new NumberBox();
                Controls.Add(PFD_Box);
                PFD_Box.Name = "PFD";
                PFD_Box.Tag = j + 1;
                if (Program.model == "5009b") PFD_Box.Increment = new decimal(10);
                else PFD_Box.Increment = 1.0000m;
                if (Program.model == "5009b") {
                    PFD_Box.Minimum = RegReader.PFD5009b.Min;
                    PFD_Box.Maximum = RegReader.PFD5009b.Max;
                    PFD_Box.Value = RegReader.PFD5009b.Default;
                } else {
                    PFD_Box.Minimum = RegReader.PFD5009.Min;
                    PFD_Box.Maximum = RegReader.PFD5009.Max;
                    PFD_Box.Value = RegReader.PFD5009.Default;
                }
                PFD_Box.ValueChanged += NumberBox_ValueChanged;
                this.PFD_Box[j] = PFD_Box;
                PFD_Actual[j] = new MyLabel("MHz", this);
                if (j == 0) {
                    var spacer = new Label();
                    Controls.Add(spacer);
                    spacer.Width = 20;
                }
            }
        }
    }

    /// <summary>
    /// Looks up the command by button Name. An unknown name is reported and nothing is sent, even
    /// while events are suppressed, because the switch runs before the suppression check. Unlike
    /// the other handlers, this one uses the single-argument sendCommand overload, which takes no
    /// tag.
    /// </summary>
    private void Button_Click(object sender, EventArgs e) {
        var btn = (Button)sender;
        var tag = (int)btn.Tag;
        string command = "";

        switch (btn.Name) {
            case "RefCheck":
                command = "RefCheck";
                break;
            default:
                Program.reportError(String.Format("Ref Panel: {0}: Unknown Button", btn.Name));
                return;
        }
        if (Program.suppressEvents) return;
        Program.sendCommand(command);
    }

    /// <summary>
    /// Traced: the REF box at a value of 10 gives "REFERENCE 10M", and channel 2's PFD box at 25
    /// gives "Source 2 ; PFD 25". The invariant culture keeps the decimal separator a period
    /// whatever the system locale is.
    /// </summary>
    private void NumberBox_ValueChanged(object sender, EventArgs e) {
        var box = (NumberBox)sender;
        var tag = (int)box.Tag;
        var value = box.Value;
        string command = "";

        switch (box.Name) {
            case "REF":
                command = String.Format(CultureInfo.InvariantCulture, "REFERENCE {0}M", value);
                break;
            case "PFD":
                command = String.Format(CultureInfo.InvariantCulture, "Source {0} ; PFD {1}", tag, value);
                break;
            default:
                Program.reportError(String.Format("Ref Panel: {0}: Unknown NumberBox", box.Name));
                return;
        }
        // While Program.suppressEvents is set, value changes update only the box and nothing is
        // forwarded.
        if (Program.suppressEvents) return;
        if (command == "") return;
        Program.sendCommand(tag, command, "");
    }

    /// <summary>
    /// Choosing "External" (index 1) produces "REFS 1". An unknown name is reported but falls
    /// through with an empty command, which the check below stops before anything is sent.
    /// </summary>
    private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e) {
        var comboBox = (ComboBox)sender;
        var tag = (int)comboBox.Tag;
        var value = comboBox.SelectedIndex;
        string command = "";

        switch (comboBox.Name) {
            case "REFS":
                command = String.Format("REFS {0}", value);
                break;
            default:
                Program.reportError(String.Format("Ref Panel: {0}: Unknown ComboBox", comboBox.Name));
                break;
        }
        // Because this event is raised only for user commits, receiving it while events are
        // suppressed is reported as an error rather than ignored silently.
        if (Program.suppressEvents) {
            Program.reportError("ComboBox: Unexpected Event");
            return;
        }
        if (command == "") return;
        Program.sendCommand(tag, command, comboBox.Name);
    }

    /// <summary>
    /// Checked maps to 0 or 1, which indexes the button's texts and colors arrays. The caption and
    /// color are updated before the suppression check, so the button's appearance follows its state
    /// even when no command goes out. Checking channel 1's doubler sends "Source 1 ;
    /// ReferenceDoubler 1".
    /// </summary>
    private void ToggleButton_CheckedChanged(object sender, EventArgs e) {
        var btn = (ToggleButton)sender;
        var tag = (int)btn.Tag;
        string command = "";
        var value = Convert.ToInt32(btn.Checked);
        btn.Text = btn.texts[value];
        btn.BackColor = btn.colors[value];

        switch (btn.Name) {
            case "REFDB":
                command = String.Format("Source {0} ; ReferenceDoubler {1}", tag, value);
                break;
            case "REFDIV":
                command = String.Format("Source {0} ; ReferenceDivider {1}", tag, value);
                break;
            default:
                Program.reportError(String.Format("Ref Panel: {0}: Unknown Toggle", btn.Name));
                return;
        }
        if (Program.suppressEvents) return;
        if (command == "") return;
        Program.sendCommand(tag, command, btn.Name);
    }

    /// <summary>
    /// Pushes each control's stored Requested value back into the control. Any handlers these
    /// assignments trigger send nothing while Program.suppressEvents is set.
    /// </summary>
    public void initializeRegisters() {
        refSourceBox.SelectedIndex = refSourceBox.Requested;
        refFreqBox.Value = refFreqBox.Requested;
        for (int j = 0; j < 2; j++) {
            // Per-channel controls are restored only for "5009" and "5009a", although the
            // constructor builds them for any model except "5009b".
            if ((Program.model == "5009") || (Program.model == "5009a")) {
                refDoublerBtn[j].Value = (int)refDoublerBtn[j].Requested;
                refDividerBtn[j].Value = (int)refDividerBtn[j].Requested;
                PFD_Box[j].Value = PFD_Box[j].Requested;
            }
        }
    }

    public void displayActuals() {
        refSourceActual.Text = regReader.refSourceText;
        refFreqActual.Text = regReader.refFreqText;

        // Both the frequency readback and the check label turn green when the box value equals its
        // Requested value, and pink when they differ.
        if (refFreqBox.Value == refFreqBox.Requested) {
            refFreqActual.BackColor = refFreqCheck.BackColor = Color.LightGreen;
        } else {
            refFreqActual.BackColor = refFreqCheck.BackColor = Color.LightPink;
        }

        // Uses the same model test as initializeRegisters. RegReader supplies one text per
        // channel, indexed the same way as the control arrays.
        if ((Program.model == "5009") || (Program.model == "5009a")) {
            for (int j = 0; j < 2; j++) {
                refDoublerActual[j].Text = regReader.refDoublerText[j];
                refDividerActual[j].Text = regReader.refDividerText[j];
                PFD_Actual[j].Text = regReader.PfdText[j];
            }
        }
    }
}
