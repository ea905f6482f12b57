using System;
using System.Windows.Forms;

class MyComboBox : ComboBox {
	private int requested;
	public int MaxIndex;
	public bool WriteRegisters;
	public bool UseText;

	public MyComboBox() {
		Margin = Padding.Empty;
		DropDownStyle = ComboBoxStyle.DropDownList;
		requested = -1;
		WriteRegisters = true;
		UseText = false;
		MaxIndex = 0;
	}
	
	/// <summary>
	/// Sends the current selection through the panel's handler, as a user's choice would.
	/// </summary>
	public void writeRegister() {
		OnSelectionChangeCommitted(EventArgs.Empty);
	}

	public int Requested {
		get { return requested; }
		set {
			// Accepts 0 through MaxIndex inclusive; with the default MaxIndex of 0 only 0 passes.
			// Rejected values leave requested unchanged.
			if (value >= 0 && value <= MaxIndex)
				requested = value;
			else {
				Program.reportError(string.Format("{0} Value ({1}) is out of range.", Name, value));
			}
		}
	}
}
