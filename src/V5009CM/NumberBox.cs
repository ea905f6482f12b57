using System;
using System.Windows.Forms;

namespace V5009CM
{
    // The NumberBox is a re-working of the NumericUpDown popup to better suit the application.

    // Necessary Steps for Use:
    // 1. Set the Maximum and Minimum values.
    // 2. Add the object to a parent container.
    // 3. Add ValueChange event handler for processing.
    // Optional Steps:
    // Set Increment value.
    // Set Decimal place count.
    // Add event handler for KeyDown.

    class NumberBox : NumericUpDown
    {
        private decimal requested;
        public bool WriteRegisters;

        public NumberBox()
            : base()
        {
            this.Width = MainForm.colWidths14[1];
            // The default is six decimals, and callers override it as needed; the attenuator box,
            // for example, uses 1.
            this.DecimalPlaces = 6;
            this.Margin = Padding.Empty;
            // A value of -1 marks that nothing has been requested yet.
            this.requested = -1;
            this.WriteRegisters = true;
        }

        // Necessary to intercept the Enter Key to move to the next control

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Return is swallowed and turned into a Tab, so pressing Enter moves focus to the next
            // control.
            if (e.KeyCode == Keys.Return)
            {
                e.SuppressKeyPress = true;
                SendKeys.Send("{TAB}");
            }
        }

        /// <summary>
        /// Sends the current value through the panel's ValueChanged handler, as a change would.
        /// </summary>
        public void writeRegister()
        {
            OnValueChanged(EventArgs.Empty);
        }

        // Maintain a copy of the value on file

        public decimal Requested
        {
            get { return requested; }
            set
            {
                // Out-of-range values are reported and replaced by the current Value, so requested
                // always stays within Minimum to Maximum.
                if (value >= Minimum && value <= Maximum)
                    requested = value;
                else
                {
                    Program.reportError(String.Format("{0} Value ({1} MHz) is out of range.", Name, value));
                    requested = Value;
               }
            }
        }
    }
}
