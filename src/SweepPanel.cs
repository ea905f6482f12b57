/*
 * Builds a six-column table of sweep settings for two sources. Each setting row has a caption,
 * then for each source an input and a label showing the value read back. Input changes become text
 * commands of the form "Source n ; NAME value" and go to Program.sendCommand, with n taken from
 * the control's Tag and NAME from its Name. initializeRegisters writes each control's Requested
 * value into it, and displayActuals copies read-back strings from the register reader into the
 * labels. While Program.suppressEvents is set, handlers still update the display but send nothing.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using V5009CM;

class SweepPanel : System.Windows.Forms.TableLayoutPanel
{
    public MyLabel StartStopLabel;

    public NumberBox[] sweepStartBox = new NumberBox[2];
    public MyLabel[] sweepStartActual = new MyLabel[2];
    public NumberBox[] sweepStopBox = new NumberBox[2];
    public MyLabel[] sweepStopActual = new MyLabel[2];
    public NumberBox[] sweepStepBox = new NumberBox[2];
    public MyLabel[] sweepStepActual = new MyLabel[2];
    public NumberBox[] sweepRateBox = new NumberBox[2];
    public MyLabel[] sweepRateActual = new MyLabel[2];
    public NumberBox[] sweepRetraceBox = new NumberBox[2];
    public MyLabel[] sweepRetraceActual = new MyLabel[2];
    public MyComboBox[] FracIntBox = new MyComboBox[2];
    public Label[] FracIntActual = new Label[2];
    public MyComboBox[] triggerModeBox = new MyComboBox[2];
    public MyLabel[] triggerModeActual = new MyLabel[2];
    public Button[] triggerBtn = new Button[2];
    public ToggleButton[] startSweepBtn = new ToggleButton[2];
    public MyLabel[] sweepingActual = new MyLabel[2];

    /// <summary>
    /// Read from Program.regReader when the panel is constructed, so that reader must exist before
    /// the panel is made, and later reassignments are not seen here.
    /// </summary>
    private RegReader regReader = Program.regReader;

    /// <summary>
    /// Raised only for a committed Frac/Int selection, before its command is built, and even while
    /// events are suppressed.
    /// </summary>
    public event EventHandler ComboBoxChange;


    public SweepPanel()
    {
        ColumnCount = 6;

        Dock = DockStyle.Fill;
        AutoSize = true;
        AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.BorderStyle = BorderStyle.FixedSingle;
        this.Padding = new Padding(this.Font.Height);
        this.Margin = new Padding(this.Font.Height);

        this.DoubleBuffered = true;

        // Layout is suspended while the cells are added and resumed once at the end.
        this.SuspendLayout();

        Label label = new Label();
        this.Controls.Add(label);
        label.Text = "Sweep Panel";
        label.AutoSize = true;
        label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
        label.TextAlign = ContentAlignment.MiddleCenter;
        label.BackColor = MainForm.labelColor;
        label.ForeColor = Color.White;
        label.Margin = new Padding(0, 0, 10, this.Font.Height);

        int i = 0;
        // Title row: the panel caption, then one label per column title. Titles with text get the
        // colored band, and empty ones stay plain. The labels titled Source 1 and Source 2 are
        // kept in nameLabel in the order found, so initializeRegisters can rename them.
        foreach (string text in MainForm.columnTitle)
        {
            label = new MyLabel(text, this);
            label.AutoSize = true;
            if (text != "")
            {
                label.BackColor = MainForm.labelColor;
                label.ForeColor = Color.White;
            }
            label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            label.Margin = new Padding(0, 0, 0, this.Font.Height);
            if ((text == "Source 1") || (text == "Source 2")) nameLabel[i++] = label;
        }

        // Each setting row is a caption, then each source's input and actual label, with a spacer
        // after the first source only, which fills the six columns.
        label = new MyLabel("Start Freq", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            NumberBox box = new NumberBox();
            this.Controls.Add(box);
            box.Name = "START";
            // Tag holds the 1-based source number that the handlers put into the command, and Name
            // is the command keyword.
            box.Tag = i + 1;
            box.Increment = 1;
            // Start and stop boxes share one range, from sweepStartMin to sweepStopMax.
            box.Minimum = RegReader.sweepStartMin;
            box.Maximum = RegReader.sweepStopMax;
            box.Value = RegReader.sweepStartDefault[i];
            // The handler is attached after the default Value is set, so seeding the default
            // raises no command.
            box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
            sweepStartBox[i] = box;

            // Only the start label is seeded with the box's value; the other actual labels show
            // just their unit until displayActuals runs.
            sweepStartActual[i] = new MyLabel(box.Value.ToString() + " MHz", this);

            // Spacer cell between source 1's columns and source 2's; it is added only once, so the
            // row stays six cells wide.
            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }

        }

        label = new MyLabel("Stop Freq", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            NumberBox box = new NumberBox();
            this.Controls.Add(box);
            box.Name = "STOP";
            box.Tag = i + 1;
            box.Increment = 1;
            box.Minimum = RegReader.sweepStartMin;
            box.Maximum = RegReader.sweepStopMax;
            box.Value = RegReader.sweepStopDefault[i];
            box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
            sweepStopBox[i] = box;

            sweepStopActual[i] = new MyLabel("MHz", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }

        }

        label = new MyLabel("Step Freq", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            NumberBox box = new NumberBox();
            this.Controls.Add(box);
            box.Name = "STEP";
            box.Tag = i + 1;
            box.Increment = 1;
            box.Minimum = RegReader.sweepStepMin;
            box.Maximum = RegReader.sweepStepMax;
            box.Value = RegReader.sweepStepDefault[i];
            box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
            sweepStepBox[i] = box;

            sweepStepActual[i] = new MyLabel("MHz", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }
        }

        label = new MyLabel("Rate (milliSec)", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            NumberBox box = new NumberBox();
            this.Controls.Add(box);
            box.Name = "RATE";
            box.Tag = i + 1;
            box.Increment = 1;
            box.Minimum = RegReader.sweepRateMin;
            box.Maximum = RegReader.sweepRateMax;
            box.Value = RegReader.sweepRateDefault;
            // Rate is edited to one decimal place, while retrace time below uses whole units.
            box.DecimalPlaces = 1;
            box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
            sweepRateBox[i] = box;

            sweepRateActual[i] = new MyLabel("milliSec", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }
        }

        label = new MyLabel("Retrace Time", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            NumberBox box = new NumberBox();
            this.Controls.Add(box);
            box.Name = "RTIME";
            box.Tag = i + 1;
            box.Increment = 1;
            box.Minimum = RegReader.sweepRetraceMin;
            box.Maximum = RegReader.sweepRetraceMax;
            box.Value = RegReader.sweepRetraceDefault;
            box.DecimalPlaces = 0;
            // Seeding Requested with the default means initializeRegisters writes the default back
            // until something else sets it.
            box.Requested = RegReader.sweepRetraceDefault;
            box.ValueChanged += new EventHandler(this.NumberBox_ValueChanged);
            sweepRetraceBox[i] = box;

            sweepRetraceActual[i] = new MyLabel("milliSec", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }
        }

        // The Frac / Int row is built only when the model is not 5009b. For that model FracIntBox
        // and FracIntActual stay null, and displayActuals and initializeRegisters both check the
        // model before touching them.
        if (Program.model != "5009b")
        {
            label = new MyLabel("Frac / Int", this);
            label.TextAlign = ContentAlignment.MiddleRight;
            label.Anchor = AnchorStyles.Right;

            for (i = 0; i < 2; i++)
            {
                MyComboBox box = new MyComboBox();
                this.Controls.Add(box);
                box.Name = "INTFRAC";
                box.Tag = i + 1;
                // The INTFRAC command carries the selected index, not the text, so the item order
                // here fixes the value sent.
                foreach (string text in RegReader.FracIntList) box.Items.Add(text);
                box.WriteRegisters = false;
                box.MaxIndex = RegReader.FracIntList.Length;
                box.SelectedIndex = 0;
                box.SelectionChangeCommitted += new EventHandler(this.ComboBox_SelectionChangeCommitted);
                FracIntBox[i] = box;

                FracIntActual[i] = new MyLabel("", this);

                if (i == 0)
                {
                    label = new Label();
                    this.Controls.Add(label);
                    label.Width = 20;
                }
            }
        }

        label = new MyLabel("Trigger Mode", this);
        label.TextAlign = ContentAlignment.MiddleRight;
        label.Anchor = AnchorStyles.Right;

        for (i = 0; i < 2; i++)
        {
            MyComboBox box = new MyComboBox();
            this.Controls.Add(box);
            box.Name = "TMODE";
            box.Tag = i + 1;
            // The TMODE command carries the selected item's text rather than its index.
            foreach (string text in RegReader.TmodeList) box.Items.Add(text);
            box.SelectedIndex = 0;
            box.UseText = true;
            box.MaxIndex = RegReader.TmodeList.Length - 1;
            box.SelectionChangeCommitted += new EventHandler(this.ComboBox_SelectionChangeCommitted);
            triggerModeBox[i] = box;

            triggerModeActual[i] = new MyLabel("Auto", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }
        }

        StartStopLabel = new MyLabel("Run / Halt", this);
        StartStopLabel.TextAlign = ContentAlignment.MiddleRight;
        StartStopLabel.Anchor = AnchorStyles.Right;

        // The run/halt row holds, for each source, a run toggle and a trigger button, of which one
        // is shown at a time, plus a label for the running state.
        for (i = 0; i < 2; i++)
        {
            ToggleButton button = new ToggleButton();
            this.Controls.Add(button);
            button.Name = "Sweep";
            button.Tag = i + 1;
            // texts and colors are assigned before Value, because the Value setter indexes both.
            button.texts = ToggleButton.HaltRun;
            button.colors = ToggleButton.RedGreen;
            button.Value = 0;
            button.WriteRegisters = false;
            button.CheckedChanged += new EventHandler(this.ToggleButton_CheckedChanged);
            button.EnabledChanged += new EventHandler(this.ToggleButton_EnabledChanged);
            button.VisibleChanged += new EventHandler(this.Control_VisibleChanged);
            button.Visible = true;
            // EnabledChanged is already attached, so disabling here paints the toggle light gray
            // from the start.
            button.Enabled = false;
            startSweepBtn[i] = button;

            Button triggerButton = new Button();
            this.Controls.Add(triggerButton);
            triggerButton.Name = "Trigger";
            triggerButton.Tag = i + 1;
            triggerButton.Text = "Trigger " + (i + 1).ToString();
            triggerButton.Width = MainForm.colWidths9[1];
            triggerButton.Margin = new Padding(0);
            triggerButton.BackColor = Color.AliceBlue;
            // The trigger button is hidden before its VisibleChanged handler is attached, so
            // hiding it here does not change the toggle.
            triggerButton.Visible = false;

            triggerButton.Click += new EventHandler(this.Button_Click);
            triggerButton.EnabledChanged += new EventHandler(this.Button_EnabledChanged);
            triggerButton.VisibleChanged += new EventHandler(this.Control_VisibleChanged);
            triggerBtn[i] = triggerButton;

            sweepingActual[i] = new MyLabel("", this);

            if (i == 0)
            {
                label = new Label();
                this.Controls.Add(label);
                label.Width = 20;
            }
        }

        this.ResumeLayout();

    }

    /// <summary>
    /// Keeps a source's two buttons opposite: showing one hides the other, with Tag minus one
    /// giving the array index. The second change raises this handler again for the other button,
    /// but it then sets the first to the visibility it already has, so no further event follows.
    /// </summary>
    private void Control_VisibleChanged(object sender, EventArgs e)
    {
        if (Program.suppressEvents) return;

        Control control = (Control)sender;
        int index = (int)control.Tag - 1;

        switch (control.Name)
        {
            case "Sweep":
                triggerBtn[index].Visible = !control.Visible;
                break;
            case "Trigger":
                startSweepBtn[index].Visible = !control.Visible;
                break;
            default:
                Program.reportError("Sweep Panel: Unknown Button"); break;
        }
    }

    /// <summary>
    /// Trigger buttons turn sky blue when enabled and light gray when disabled, replacing the alice
    /// blue set when they were created.
    /// </summary>
    private void Button_EnabledChanged(object sender, EventArgs e)
    {
        Button button = (Button)sender;
        if (button.Enabled)
            button.BackColor = Color.SkyBlue;
        else
            button.BackColor = Color.LightGray;
    }

    /// <summary>
    /// Re-enabling restores the color for the current state, because the Value setter skips
    /// painting while the button is disabled.
    /// </summary>
    private void ToggleButton_EnabledChanged(object sender, EventArgs e)
    {
        ToggleButton button = (ToggleButton)sender;
        if (button.Enabled)
            button.BackColor = button.colors[button.Value];
        else
            button.BackColor = Color.LightGray;
    }

    /// <summary>
    /// Text and color are updated from Checked before the suppressEvents check, so changes made by
    /// code still repaint and only the command is skipped. For source 2 checked, the command is
    /// "Source 2 ; RUN" and the last argument is "RUN".
    /// </summary>
    private void ToggleButton_CheckedChanged(object sender, EventArgs e)
    {

        ToggleButton button = (ToggleButton)sender;
        int tag = (int)button.Tag;
        string command = "", toggle = "";

        int value = Convert.ToInt32(button.Checked);
        button.Text = button.texts[value];
        button.BackColor = button.colors[value];

        switch (button.Name)
        {
            case "Sweep":
                toggle = (button.Checked ? "RUN" : "HALT");
                command = "Source " + tag + " ; " + toggle;
                break;

            // Any other name reports an error and returns before anything is sent.
            default:
                Program.reportError("Sweep Panel: " + button.Name + ": Unknown Toggle"); return;
        }

        if (Program.suppressEvents) return;

        if (command == "") return;
        Program.sendCommand(tag, command, toggle);
    }

    /// <summary>
    /// Sends a trigger for the source in Tag, for example "Source 1 ; TRGR", passing the button's
    /// Name as the last argument.
    /// </summary>
    private void Button_Click(object sender, EventArgs e)
    {

        Button control = (Button)sender;
        int tag = (int)control.Tag;
        string command = "";

        switch (control.Name)
        {
            case "Trigger":
                command = "Source " + tag + " ; TRGR";
                break;

            default:
                Program.reportError("Sweep Panel: " + control.Name + ": Unknown Button");
                return;
        }

        if (Program.suppressEvents) return;

        Program.sendCommand(tag, command, control.Name);

    }


    private void NumberBox_ValueChanged(object sender, EventArgs e)
    {

        NumberBox control = (NumberBox)sender;
        int tag = (int)control.Tag;
        decimal nval = control.Value;

        // The invariant culture keeps a point as the decimal separator; for example, a start value
        // of 100.5 on source 1 gives "Source 1 ; START 100.5".
        string command = "Source " + tag + " ; " + control.Name + " " + nval.ToString(CultureInfo.InvariantCulture);

        switch (control.Name)
        {

            case "START":
            case "STOP":
                break;
            // Only STEP gets a unit suffix, for example "Source 2 ; STEP 5 MHz".
            case "STEP":
                command += " MHz";
                break;
            case "RATE":
            case "RTIME":
                break;

            // An unknown name is reported and nothing is sent.
            default:
                Program.reportError("Sweep Panel: " + control.Name + ": Unknown NumberBox");
                return;
        }

        // The command is built even while events are suppressed, but it is sent only when they are
        // not.
        if (Program.suppressEvents) return;

        if (command == "") return;
        Program.sendCommand(tag, command, control.Name);

    }

    private void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {

        ComboBox control = (ComboBox)sender;
        int tag = (int)control.Tag;
        int index = tag - 1;
        int val = control.SelectedIndex;
        string command = "";

        switch (control.Name)
        {

            // Subscribers to ComboBoxChange are notified first; then the selected index is sent,
            // for example "Source 1 ; INTFRAC 1".
            case "INTFRAC":
                if (ComboBoxChange != null) ComboBoxChange(sender, e);
                command = "Source " + tag + " ; INTFRAC " + val;
                break;
            case "TMODE":

                // Choosing manual trigger shows the trigger button, which through
                // Control_VisibleChanged hides the run toggle, and sets the toggle to 0. If the
                // toggle was running, unchecking it runs its CheckedChanged handler, which sends
                // HALT before the TMODE command below. Any other mode shows the toggle, which
                // hides the trigger button.
                if (val == RegReader.triggerModeManual)
                {
                    triggerBtn[index].Visible = true;
                    startSweepBtn[index].Value = 0;
                }
                else
                    startSweepBtn[index].Visible = true;

                command = "Source " + tag + " ; TMODE " + control.SelectedItem;   // e.g, trigger mode
                break;

            default:
                // An unknown name leaves command empty, so after the error nothing is sent.
                Program.reportError("Unknown ComboBox: " + control.Name); break;
        }

        if (Program.suppressEvents) return;

        if (command == "") return;
        Program.sendCommand(tag, command, control.Name);

    }

    /// <summary>
    /// Writes each control's Requested value into it for both sources. Setting SelectedIndex does
    /// not raise SelectionChangeCommitted, so the combo boxes send nothing here, and the trigger
    /// and toggle visibility is therefore set explicitly below. Setting the toggle's Value changes
    /// Checked, which runs its CheckedChanged handler.
    /// </summary>
    public void initializeRegisters()
    {
        for (int i = 0; i < 2; i++)
        {
            nameLabel[i].Text = regReader.sourceName[i];
            // Start is raised to at least MinFreq and stop lowered to at most MaxFreq; a requested
            // start below MinFreq is written as MinFreq itself.
            sweepStartBox[i].Value = Math.Max(sweepStartBox[i].Requested, RegReader.MinFreq);
            sweepStopBox[i].Value = Math.Min(sweepStopBox[i].Requested, RegReader.MaxFreq);
            sweepStepBox[i].Value = sweepStepBox[i].Requested;
            sweepRateBox[i].Value = sweepRateBox[i].Requested;
            sweepRetraceBox[i].Value = sweepRetraceBox[i].Requested;
            // Only models 5009 and 5009a have their Frac/Int selection restored here.
            if ((Program.model == "5009") || (Program.model == "5009a"))
                FracIntBox[i].SelectedIndex = FracIntBox[i].Requested;
            triggerModeBox[i].SelectedIndex = triggerModeBox[i].Requested;
            if (triggerModeBox[i].SelectedIndex == RegReader.triggerModeManual)
            {
                triggerBtn[i].Visible = true;
                startSweepBtn[i].Visible = false;
            }
            else
            {
                triggerBtn[i].Visible = false;
                startSweepBtn[i].Visible = true;
            }
            // Requested is an object, so it must hold a boxed int for this cast; the Value setter
            // then keeps only its low bit.
            startSweepBtn[i].Value = (int)startSweepBtn[i].Requested;
        }
    }

    /// <summary>
    /// Copies the read-back strings for both sources from the register reader into the actual
    /// labels. Frac/Int is skipped for 5009b, whose labels were never created.
    /// </summary>
    public void displayActuals()
    {
        for (int i = 0; i < 2; i++)
        {
            sweepStartActual[i].Text = regReader.sweepStartText[i];
            sweepStopActual[i].Text = regReader.sweepStopText[i];
            sweepStepActual[i].Text = regReader.sweepStepText[i];
            sweepRateActual[i].Text = regReader.sweepRateText[i];
            sweepRetraceActual[i].Text = regReader.sweepRetraceText[i];
            if (Program.model != "5009b") FracIntActual[i].Text = regReader.FracIntText[i];
            triggerModeActual[i].Text = regReader.triggerModeText[i];
            sweepingActual[i].Text =regReader.sweepRunningText[i];
        }
    }

    /// <summary>
    /// Static, so every instance shares it, and it holds the Source labels of the most recently
    /// constructed panel.
    /// </summary>
    public static Label[] nameLabel = new Label[2];

}
