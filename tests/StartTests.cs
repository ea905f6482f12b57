/*
 * Checks what Program.start leaves behind. With the reply files, the panels, lock indicators,
 * Run/Halt buttons and list grids hold the values read. With no reply files, the defaults stay and
 * status polling stays on. With FTD2XX_STUB_SERIALS naming serial T1, start opens the port to that
 * unit instead of running in file mode.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartReadsRegistersIntoEveryPanel()
    {
        MainForm form = Run.Start();

        // In file mode the serial port stays closed, and start finishes with event suppression
        // off.
        Assert.False(Program.sp.IsOpen);
        Assert.False(Program.suppressEvents);
        CWPanel cw = form.CW_panel;
        Assert.Equal(2450.5m, cw.freqBox[0].Value);
        Assert.Equal("2450.500000 MHz", cw.freqActual[0].Text);
        Assert.Equal(1.5m, cw.offsetBox[1].Value);
        Assert.Equal(0.5m, cw.freqStepBox[1].Value);
        Assert.Equal(1, cw.FracIntBox[1].SelectedIndex);
        Assert.Equal("Spur Mode 1", cw.spurModeBox[0].Text);
        Assert.Equal(3.5m, cw.AmModulationBox[0].Value);
        Assert.Equal(2m, cw.AmFreqBox[0].Value);
        Assert.Equal("Beta", cw.nameBox[1].Text);
        // nameLabel arrays are static on each panel class, and the name read for a source shows on
        // the CW, diag, list and sweep panels alike.
        Assert.Equal("Alpha One", CWPanel.nameLabel[0].Text);
        Assert.Equal("Alpha One", DiagPanel.nameLabel[0].Text);
        Assert.Equal("Beta", ListPanel.nameLabel[1].Text);
        Assert.Equal("Beta", SweepPanel.nameLabel[1].Text);

        Assert.Equal("SWEEP", form.modePanel.modeBox[0].Text);
        Assert.Equal(12.5m, form.powerPanel.attenuatorBox[0].Value);
        Assert.Equal(0, form.powerPanel.RFenable[1].Value);
        Assert.Equal(20m, form.refPanel.PFD_Box[1].Value);
        Assert.Equal(3600m, form.sweepPanel.sweepStopBox[1].Value);
        Assert.Equal("MANUAL", form.sweepPanel.triggerModeBox[1].Text);

        // Lock indicators: source 1 locked, source 2 not.
        Assert.Equal(Color.Green, form.lockLine.Items[0].BackColor);
        Assert.Equal(Color.Red, form.lockLine.Items[1].BackColor);

        // Read-backs decoded from the "// Regs:" lines.
        string[] diag = form.diagPanel.Controls.Cast<Control>().Select(c => c.Text).ToArray();
        Assert.Equal(1, Program.regReader.CDM[0]);
        Assert.Contains("100", diag);
        Assert.Contains("200", diag);
        Assert.Contains("VCO", diag);
        Assert.Contains("Divider", diag);

        // Run / Halt follows the mode read: source 1 sweeps.
        Assert.True(form.sweepPanel.startSweepBtn[0].Enabled);
        Assert.False(form.sweepPanel.startSweepBtn[1].Enabled);

        // The lists read with ListQuery.
        Assert.Equal(2400.5m, Run.Grid(1).Rows[1].Cells["Freq"].Value);
        // Grid(2) belongs to source 2; its Actual column is filled from that source's List reply.
        Assert.Equal(3100m, Run.Grid(2).Rows[0].Cells["Actual"].Value);
    }

    [Fact]
    public void StartWithoutRepliesKeepsDefaults()
    {
        MainForm form = Run.Start(withData: false);

        // With no reply files, firstUpdate stays false.
        Assert.False(Program.regReader.firstUpdate);
        // The failed read leaves status polling on.
        Assert.False(Program.suppressTimer);
        // The CW box keeps RegReader.freqDefault, the list keeps its starting 2400 row, and the
        // status line reports that replies come from files.
        Assert.Equal(RegReader.freqDefault[1], form.CW_panel.freqBox[1].Value);
        Assert.Equal(2400m, Run.Grid(1).Rows[0].Cells["Freq"].Value);
        Assert.Equal("No unit: replies from files", form.statusLine.Items[0].Text);
    }

    [Fact]
    public void StandInUnitIsFoundOpenedAndAnswers()
    {
        // Setting FTD2XX_STUB_SERIALS to "T1" before start leads to a port opened with serial T1;
        // the finally block clears the variable so later tests start in file mode.
        Environment.SetEnvironmentVariable("FTD2XX_STUB_SERIALS", "T1");
        try
        {
            MainForm form = Run.Start(withData: false);

            Assert.True(Program.sp.IsOpen);
            Assert.Equal("T1", Program.sp.serialNumber);
            // The port is opened at 115200 baud, held as an unsigned value.
            Assert.Equal(115200u, Program.sp.baudRate);
            Assert.Equal("Serial T1", form.statusLine.Items[0].Text);
            Program.sp.WritePort("Source 1 ; Freq 2400");
            // A written command comes back from commInput as its echo, followed by a blank line
            // and the "-0->" prompt.
            Assert.Equal("Source 1 ; Freq 2400\r\n\r\n-0->", Program.sp.commInput());

            // Synthesizer > Select opens the chosen unit again.
            Run.Click("Select");
            Assert.True(Program.sp.IsOpen);
            Assert.Equal("T1", Program.sp.serialNumber);
            // Closing the port here keeps it from staying open into later tests.
            Program.sp.Close();
        }
        finally
        {
            Environment.SetEnvironmentVariable("FTD2XX_STUB_SERIALS", null);
        }
    }
}
