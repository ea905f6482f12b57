/*
 * Lays out one row holding a mode drop-down and an actual-mode label for each of two synthesizer
 * sources, and turns user choices into mode commands. A committed choice raises ModeChange, then
 * sends a command unless Program.suppressEvents is set. initializeRegisters applies requested
 * modes from outside and raises ModeChange itself. displayActuals copies read-back text from
 * Program.regReader into the labels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace V5009CM
{
    class ModePanel : TableLayoutPanel
    {
        public event EventHandler ModeChange;

        public MyComboBox[] modeBox = new MyComboBox[2];
        public MyLabel[] modeActual = new MyLabel[2];

        public ModePanel()
            : base()
        {
            this.ColumnCount = 6;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.BorderStyle = BorderStyle.FixedSingle;

            // Half the font height (13 becomes 6) sets the space below the panel and the padding
            // above and below its content.
            int height = this.Font.Height >> 1;
            this.Margin = new Padding(0, 0, 0, height);
            this.Padding = new Padding(0, height, 0, height);

            // Synth Mode
            Label label = new MyLabel("Mode", this);
            label.TextAlign = ContentAlignment.MiddleRight;
            label.Anchor = AnchorStyles.Right;

            for (int i = 0; i < 2; i++)
            {
                MyComboBox cb = new MyComboBox();
                Controls.Add(cb);
                cb.Name = "MODE";
                // Tag holds the source number, 1 or 2, which the handler unboxes as int and puts
                // into the command.
                cb.Tag = (i + 1);

                foreach (String s in RegReader.synthModeList)
                    cb.Items.Add(s);
                cb.SelectedIndex = 0;
                cb.UseText = true;
                cb.MaxIndex = RegReader.synthModeList.Length - 1;
                cb.SelectionChangeCommitted += new EventHandler(ComboBox_SelectionChangeCommitted);
                modeBox[i] = cb;

                modeActual[i] = new MyLabel(cb.SelectedItem.ToString(), this);

                if (i == 0)
                {
                    // Spacer between the first source's controls and the second's.
                    label = new Label();
                    Controls.Add(label);
                    label.Width = 20;
                }
            }

        }
// ModePanel

        private void ComboBox_SelectionChangeCommitted(System.Object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            int src = (int)cb.Tag; // ' index + 1 '
            int selection = cb.SelectedIndex;
            String cmdString = "";

            switch (cb.Name)
            {
                case "MODE":
                    // ModeChange fires before the suppressEvents check, so listeners hear of the
                    // change even when no command is sent.
                    if (ModeChange != null)
                        ModeChange(sender, e);

                    // For source 2 this gives "Source 2 ; Mode " followed by the selected item's
                    // text.
                    cmdString = string.Format("Source {0} ; Mode {1}", src, cb.SelectedItem);
                    break;

                default:
                    Program.reportError("Mode Panel: Unknown ComboBox: " + cb.Name);
                    return;
            }

            if (Program.suppressEvents)
                return;

            if (cmdString == "")
                return;

            Program.sendCommand(src, cmdString, cb.Name);
        }

        public void initializeRegisters()
        {
            for (int i = 0; i < 2; i++)
            {
                int ri = modeBox[i].Requested;
                // Setting SelectedIndex from code does not raise SelectionChangeCommitted, so
                // nothing is sent here. ModeChange is raised by hand, and only for boxes whose
                // index actually changes.
                if (ri != modeBox[i].SelectedIndex)
                {
                    modeBox[i].SelectedIndex = ri;
                    if (ModeChange != null)
                        ModeChange(modeBox[i], EventArgs.Empty);
                }
            }
        }

        public void displayActuals()
        {
            for (int i = 0; i < 2; i++)
            {
                // Index i of synthModeText belongs to source i + 1, matching the order of the
                // boxes.
                modeActual[i].Text = Program.regReader.synthModeText[i];
            }
        }

    } // Class ModePanel
}
