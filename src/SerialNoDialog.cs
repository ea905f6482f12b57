using System.Windows.Forms;
using System.Drawing;
using System.IO.Ports;

/// <summary>
/// Modal picker with one radio button per serial number; PortIndex gives the index of the chosen
/// entry in the array passed in.
/// </summary>
class SerialNoDialog : Form
{
    protected FlowLayoutPanel groupPanel;

    public SerialNoDialog(string[] serialNumbers)
    {
        this.Text = "Select a Synthesizer";
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.ControlBox = false;
        this.MinimizeBox = false;
        this.MaximizeBox = false;
        this.ShowInTaskbar = false;
        this.AutoSize = true;
        this.DesktopLocation = new Point(10, 10);

        groupPanel = new FlowLayoutPanel();
        this.Controls.Add(groupPanel);
        groupPanel.FlowDirection = FlowDirection.TopDown;
        groupPanel.BorderStyle = BorderStyle.FixedSingle;

        RadioButton button = null;
        // Buttons are added in array order, so a control's index in groupPanel equals its index in
        // serialNumbers.
        for (int i = 0; i < serialNumbers.Length; i++)
        {
            button = new RadioButton();
            groupPanel.Controls.Add(button);
            button.Text = serialNumbers[i];
            button.AutoSize = true;
        }
        // Needs at least one serial number: with an empty array Controls[0] throws, so callers
        // must not open the dialog with none.
        RadioButton b = (RadioButton)groupPanel.Controls[0];
        b.Checked = true;

        FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
        this.Controls.Add(buttonPanel);
        // Placed under the radio group; groupPanel must already be sized and added for Bottom to
        // be meaningful here.
        buttonPanel.Location = new Point(8, groupPanel.Bottom + 4);

        Button OKButton = new Button();
        buttonPanel.Controls.Add(OKButton);
        OKButton.Text = "OK";
        OKButton.DialogResult = DialogResult.OK;
        OKButton.AutoSize = true;
        this.AcceptButton = OKButton;

        Button CancelButton = new Button();
        buttonPanel.Controls.Add(CancelButton);
        CancelButton.Text = "Cancel";
        CancelButton.DialogResult = DialogResult.Cancel;
        CancelButton.AutoSize = true;
        this.CancelButton = CancelButton;

        this.Activate();

    }

    public int PortIndex
    {
        get
        {
            for (int i = 0; i < groupPanel.Controls.Count; i++)
            {
                RadioButton button = (RadioButton)groupPanel.Controls[i];
                if (button.Checked) return i;
            }
            // Only reached if no button is checked, which the constructor prevents unless the
            // array was empty.
            return -1;
        }
    }
}
