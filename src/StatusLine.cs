/*
 * Status strip with an auto-sized label at the left, written through Status1, and a read-only
 * 400-pixel text box at the right, whose text Status both reads and writes.
 */
using System.Windows.Forms;
using System.IO.Ports;

class StatusLine : StatusStrip
{
    ToolStripStatusLabel statusLabel1;
    public TextBox statusBox = null;
    public ToolStripTextBox statusBoxHolder = null;

    public StatusLine()
    {
        this.AutoSize = true;

        LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;

        statusLabel1 = new ToolStripStatusLabel();
        this.Items.Add(statusLabel1);
        statusLabel1.AutoSize = true;
        statusLabel1.Anchor = AnchorStyles.Left;
        statusLabel1.Alignment = ToolStripItemAlignment.Left;

        statusBoxHolder = new ToolStripTextBox();
        this.Items.Add(statusBoxHolder);
        statusBoxHolder.Anchor = AnchorStyles.Right;
        statusBoxHolder.Alignment = ToolStripItemAlignment.Right;
        // The text box inside the strip item is set up directly and exposed publicly, so callers
        // can reach it without going through the holder.
        statusBox = statusBoxHolder.TextBox;
        statusBox.ReadOnly = true;
        statusBox.Width = 400;
        statusBox.AutoSize = true;
    }

    public string Status
    {
        get { return statusBox.Text; }
        set { statusBox.Text = value; }
    }

    public string Status1
    {
        set { statusLabel1.Text = value; }
    }

}
