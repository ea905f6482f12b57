/*
 * A top-down panel that writes each line typed in its input box to Program.sp and shows the reply
 * in a scrolling output box. Enter moves focus on with a Tab, and losing focus fires Validated,
 * which does the exchange.
 */
using System;
using System.Windows.Forms;
using System.IO.Ports;
using System.Drawing;

class ConversationPanel : FlowLayoutPanel {

	public TextBox inputBox;
	TextBox outputBox;

	public ConversationPanel () {
		Text = "Conversational Panel";
		Dock = DockStyle.Fill;
		Font = new Font(FontFamily.GenericMonospace, 10);
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
		FlowDirection = FlowDirection.TopDown;

		inputBox = new TextBox();
		Controls.Add(inputBox);
		inputBox.Width = 650;
		inputBox.KeyDown += inputBox_KeyDown;
		inputBox.Validated += inputBox_Validated;
		
		outputBox = new TextBox();
		Controls.Add(outputBox);
		outputBox.Dock = DockStyle.Fill;
		outputBox.AutoSize = true;
		outputBox.Multiline = true;
		outputBox.Height = Font.Height * 40;
		outputBox.Text = "";
		outputBox.ScrollBars = ScrollBars.Vertical;
		
		}

	/// <summary>
	/// Enter is swallowed and replaced by a Tab, so the only way a line is sent is through
	/// validation on focus loss.
	/// </summary>
	void inputBox_KeyDown(object sender, KeyEventArgs e) {
		OnKeyDown(e);
		if (e.KeyCode == Keys.Return) {
			e.SuppressKeyPress = true;
			SendKeys.Send("{TAB}");
		}
	}

	void inputBox_Validated(object sender, EventArgs args) {
		if (inputBox.Text == "") return;
		// The old flag is restored at the end instead of set to false, so an outer suppression
		// stays in force.
		bool oldSuppressTimer = Program.suppressTimer;
		Program.suppressTimer = true;

		Program.sp.WritePort(inputBox.Text);
		// With the port closed, the typed text is also stored in Program.Status.
		if (! Program.sp.IsOpen) {
			Program.Status = inputBox.Text;
		}
		
		string output = Program.sp.commInput();
		// Newest reply goes on top.
		outputBox.Text = output + Environment.NewLine + outputBox.Text;
		inputBox.Text = "";
		inputBox.Focus();
		
		Program.suppressTimer = oldSuppressTimer;
	}
}
