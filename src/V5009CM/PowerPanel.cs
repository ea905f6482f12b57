/*
 * Shows the attenuator, RF output enable and synth power controls for two sources, each with a
 * label for the value read back. A command goes to the matching source when a control changes.
 * Each control's Tag holds its source number and its Name picks the command. Handlers first update
 * what the control shows and only then skip the send if Program.suppressEvents is set.
 * initializeRegisters pushes Requested values into the controls through those same handlers, and
 * displayActuals fills the read-back labels from the RegReader captured at construction.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace V5009CM
{
    class PowerPanel : TableLayoutPanel
    {
        public NumberBox[] attenuatorBox = new NumberBox[2];
        public MyLabel[] attenuatorActual = new MyLabel[2];

        public ToggleButton[] RFenable = new ToggleButton[2];
        public MyLabel[] RFenableActual = new MyLabel[2];

        public ToggleButton[] powerBtn = new ToggleButton[2];
        public MyLabel[] powerActual = new MyLabel[2];

        /// <summary>
        /// Program.regReader is read once when the panel is built; displayActuals uses this
        /// reference from then on.
        /// </summary>
        private RegReader regReader = Program.regReader;

        public PowerPanel()
            : base()
        {
            this.ColumnCount = 6;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BorderStyle = BorderStyle.FixedSingle;

            // Space of one font height above and below the panel.
            this.Margin = new Padding(0, this.Font.Height, 0, this.Font.Height);

            // Attenuator

            Label label = null;

            label = new MyLabel("Attenuator", this);
            label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            label.Anchor = AnchorStyles.Right;

            for (int i = 0; i < 2; i++)
            {
                NumberBox nb = new NumberBox();
                Controls.Add(nb);
                nb.Name = "ATT";
                nb.Tag = (i + 1);
                // One decimal place overrides NumberBox's six and is enough for half-dB steps.
                nb.DecimalPlaces = 1;
                nb.Increment = RegReader.attenStep;
                // Minimum and Maximum are set before Value, because NumericUpDown rejects a Value
                // outside its range. The handler is attached after Value, so the default sends no
                // command.
                nb.Minimum = RegReader.attenMin;
                nb.Maximum = RegReader.attenMax;
                nb.Value = RegReader.attenDefault;
                nb.ValueChanged += new EventHandler(NumberBox_ValueChanged);
                attenuatorBox[i] = nb;
                attenuatorActual[i] = new MyLabel("dB     ", this);

                if (i == 0)
                {
                    label = new Label();
                    Controls.Add(label);
                    label.Width = 20;
                }
            }

            label = new MyLabel("RF Output", this);
            label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            label.Anchor = AnchorStyles.Right;

            for (int i = 0; i < 2; i++)
            {
                ToggleButton rb = new ToggleButton();
                Controls.Add(rb);
                rb.Tag = (i + 1);
                rb.Name = "OEN";
                rb.texts = ToggleButton.OffOn;
                rb.colors = ToggleButton.RedGreen;
                // The starting value is set before CheckedChanged is hooked, so building the panel
                // sends nothing.
                rb.Value = 1;
                rb.CheckedChanged += new EventHandler(ToggleButton_CheckedChanged);
                RFenable[i] = rb;

                RFenableActual[i] = new MyLabel("", this);

                if (i == 0)
                {
                    label = new Label();
                    Controls.Add(label);
                    label.Width = 20;
                }
            }

            label = new MyLabel("Synth Power", this);
            label.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            label.Anchor = AnchorStyles.Right;

            for (int i = 0; i < 2; i++)
            {
                ToggleButton pb = new ToggleButton();
                Controls.Add(pb);
                pb.Name = "PDN";
                pb.Tag = (i + 1);
                pb.texts = ToggleButton.OffOn;
                pb.colors = ToggleButton.RedGreen;
                pb.Value = 1;
                pb.CheckedChanged += new EventHandler(ToggleButton_CheckedChanged);
                powerBtn[i] = pb;

                powerActual[i] = new MyLabel("", this);

                if (i == 0)
                {
                    label = new Label();
                    Controls.Add(label);
                    label.Width = 20;
                }
            }

        } // Constructor for Power Panel

        private void NumberBox_ValueChanged(object sender, EventArgs e)
        {
            NumberBox nb = (NumberBox)sender;
            // Tag was stored as a boxed int, so it unboxes to the source number, 1 or 2.
            int src = (int)nb.Tag;  // index = i + 1;
            decimal value = nb.Value;

            String cmdString = "";
            switch (nb.Name)
            {
                case "ATT":

                    // Round to nearest half-dB

                    value = Decimal.Round(value + value) / 2;
                    // Writes the snapped value back so the box shows what is sent.
                    nb.Value = value;
                    // InvariantCulture keeps a dot as the decimal separator whatever the system
                    // locale, giving 10.5 rather than 10,5.
                    cmdString = String.Format(CultureInfo.InvariantCulture, "Source {0} ; Attenuator {1}", src, value);
                    break;

                default:
                    Program.reportError(String.Format("Power Panel: {0}: Unknown NumberBox", nb.Name));
                    return;
            }

            if (Program.suppressEvents)
                return;

            Program.sendCommand(src, cmdString, nb.Name);
        }

        private void ToggleButton_CheckedChanged(object sender, EventArgs e)
        {
            ToggleButton tb = (ToggleButton)sender;
            int src = (int)tb.Tag;
            String cmdString = "";
            int value;

            // Checked maps to 0 or 1, which indexes the texts and colors pairs and is also the
            // value sent for oen or pdn.
            value = Convert.ToInt32(tb.Checked);
            tb.Text = tb.texts[value];
            tb.BackColor = tb.colors[value];

            switch (tb.Name)
            {
                case "OEN":
                    cmdString = String.Format("Source {0} ; oen {1}", src, value);
                    break;

                case "PDN":
                    cmdString = String.Format("Source {0} ; pdn {1}", src, value);
                    break;

                default:
                    Program.reportError(String.Format("Power Panel: {0}: Unknown Toggle", tb.Name));
                    return;
            }

            // The button face was already updated above, so a suppressed change still displays
            // correctly.
            if (Program.suppressEvents)
                return;

            if (cmdString == "")
                return;

            Program.sendCommand(src, cmdString, tb.Name);
        }

        public void initializeRegisters()
        {
            for (int i = 0; i < 2; i++)
            {
                // Assigning Value raises ValueChanged when it differs, so these lines can send
                // commands unless suppressEvents is set. NumberBox.Requested starts at -1 until
                // assigned, and its setter keeps only in-range values.
                attenuatorBox[i].Value =attenuatorBox[i].Requested;
                RFenable[i].Value = (int) RFenable[i].Requested;
                powerBtn[i].Value = (int) powerBtn[i].Requested;
            }
        }

        public void displayActuals()
        {
            for (int i = 0; i < 2; i++)
            {
                // Index i shows regReader's text for source i + 1.
                attenuatorActual[i].Text = regReader.attenText[i];
                RFenableActual[i].Text = regReader.RFenabledText[i];
                powerActual[i].Text = regReader.powerOnText[i];
            }
        }

    } // Class PowerPanel
}
