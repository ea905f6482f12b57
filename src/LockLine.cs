/*
 * Status strip with two lock indicators, one per source, shown as fixed-width "Lock" labels that
 * start gray. Setting Lock1 or Lock2 turns an indicator green or red. A springing third label
 * fills the width between them, so the first stays at the left and the second at the right, each
 * pushed inward by a margin taken from the main form's column widths.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

class LockLine : StatusStrip
{
    ToolStripStatusLabel[] lockLabel = new ToolStripStatusLabel[2];
    readonly static Color[] RedGreen = { Color.Red, Color.Green };

    public LockLine()
    {
        int[] colWidth = MainForm.colWidths9;
        ToolStripStatusLabel label = null;

        this.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;

        for (int i = 0; i < 2; i++)
        {
            label = new ToolStripStatusLabel();
            Items.Add(label);
            label.AutoSize = false;
            label.Text = "Lock";
            label.Width = 60;
            label.ForeColor = Color.White;
            label.BackColor = Color.Gray;
            label.Padding = new Padding(this.Font.Height, 0, this.Font.Height, 0);
            label.BorderSides = ToolStripStatusLabelBorderSides.All;
            lockLabel[i] = label;
        }

        label = new ToolStripStatusLabel();
        Items.Add(label);
        label.AutoSize = false;
        label.Spring = true;

        // Half the sum of the first three column widths; for example, widths 100, 80 and 60 give a
        // left margin of 120.
        int left = (colWidth[0] + (colWidth[1] + colWidth[2])) / 2;
        lockLabel[0].Alignment = ToolStripItemAlignment.Left;
        lockLabel[0].Margin = new Padding(left, 0, 0, 0);

        int right = (colWidth[4] + colWidth[5]) / 2;
        lockLabel[1].Alignment = ToolStripItemAlignment.Right;
        lockLabel[1].Margin = new Padding(0, 0, right, 0);
    }

    public bool Lock1
    {
        set
        {
            // Convert.ToInt32 turns true into 1 and false into 0, so true picks Green and false
            // picks Red.
            lockLabel[0].BackColor = RedGreen[Convert.ToInt32(value) & 1];
        }
    }

    public bool Lock2
    {
        set
        {
            lockLabel[1].BackColor = RedGreen[Convert.ToInt32(value) & 1];
        }
    }
}
