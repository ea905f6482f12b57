/*
 * Drives each panel of a started MainForm through its controls and checks, with Run.Sent, the
 * exact command lines that Program.sendCommand produces. Index 0 of a panel's control arrays maps
 * to "Source 1" and index 1 to "Source 2". Some settings, such as REFERENCE and RefT10, go out
 * with no Source prefix. After a change the program normally sends a read-back: "Freq" after a
 * frequency, "DALL" after anything else. Most tests therefore set Program.suppressDall around
 * their actions and clear it again before asserting, because the flag is static and shared with
 * later tests. Replies come from the text files that Run.Start copies into the working folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Program.sendCommand and what each panel sends through it.
/// </summary>
public class CommandTests
{
    [Fact]
    public void FrequencyIsReadBackWithFreqAndOtherCommandsWithDall()
    {
        MainForm form = Run.Start();

        // A frequency change is followed by a bare "Freq" read-back rather than DALL, and
        // afterwards freqActual[0] reads 2451.000000 MHz, with six decimals and the unit.
        string[] sent = Run.Sent(() => form.CW_panel.freqBox[0].Value = 2451m);
        Assert.Equal(new[] { "Source 1 ; Freq 2451", "Freq" }, sent);
        Assert.Equal("2451.000000 MHz", form.CW_panel.freqActual[0].Text);

        // An offset change on source 2 is followed by the full DALL read-back instead.
        sent = Run.Sent(() => form.CW_panel.offsetBox[1].Value = 2m);
        Assert.Equal(new[] { "Source 2 ; OFFSET 2", "DALL" }, sent);

        // With suppressDall set, only the setting itself is sent; the flag is cleared before
        // asserting so later tests get their read-backs.
        Program.suppressDall = true;
        sent = Run.Sent(() => form.CW_panel.freqStepBox[1].Value = 3m);
        Program.suppressDall = false;
        Assert.Equal(new[] { "Source 2 ; FSTEP 3" }, sent);
    }

    [Fact]
    public void AnswerBeyondThePromptShowsOnTheStatusLine()
    {
        MainForm form = Run.Start();
        // In file mode the RefCheck command is answered from RefCheck.txt in the working folder.
        // The expected status joins the two reply lines with a space and leaves out the trailing
        // "-1->".
        File.WriteAllText("RefCheck.txt", "RefCheck\r\nReference OK\r\n-1->");

        string[] sent = Run.Sent(() => Run.Raise(form.refPanel.refFreqCheckBtn, "OnClick", EventArgs.Empty));

        Assert.Equal(new[] { "RefCheck", "DALL" }, sent);
        Assert.Equal("RefCheck Reference OK", Program.Status);
    }

    [Fact]
    public void MainPanelSendsEachSetting()
    {
        MainForm form = Run.Start();
        CWPanel cw = form.CW_panel;
        Program.suppressDall = true;
        string[] sent = Run.Sent(() =>
        {
            cw.AmModulationBox[0].Value = 4.5m;
            // AmFreqBox sends its value with a " kHz" unit, while AmModulationBox sends a bare
            // number.
            cw.AmFreqBox[1].Value = 0.5m;
            cw.spurModeBox[0].SelectedIndex = 3;
            // Setting SelectedIndex on a MyComboBox sends nothing by itself; writeRegister sends
            // the chosen index, as a number on this model.
            cw.spurModeBox[0].writeRegister();
            cw.FracIntBox[1].SelectedIndex = 2;
            cw.FracIntBox[1].writeRegister();
            cw.nameBox[0].Text = "Left";
            // Setting Text alone sends nothing; the NAME command goes out only when OnValidated is
            // raised.
            Run.Raise(cw.nameBox[0], "OnValidated", EventArgs.Empty);
            // Leaving an unedited box sends nothing.
            Run.Raise(cw.nameBox[1], "OnValidated", EventArgs.Empty);
        });
        Program.suppressDall = false;

        Assert.Equal(new[] { "Source 1 ; AMD 4.5", "Source 2 ; AMF 0.5 kHz", "Source 1 ; SDN 3",
            "Source 2 ; INTFRAC 2", "Source 1 ; NAME Left" }, sent);
    }

    [Fact]
    public void Model5009bSendsSpurModeByNameAndHasNoFracInt()
    {
        // Model "5009b" with no reply files builds no FracIntBox, and its spur mode goes out as a
        // name rather than an index.
        MainForm form = Run.Start("5009b", withData: false);
        Assert.Null(form.CW_panel.FracIntBox[0]);
        MyComboBox box = form.CW_panel.spurModeBox[1];
        box.SelectedIndex = 2;

        Assert.Equal(new[] { "Source 2 ; SDN LS1", "DALL" }, Run.Sent(box.writeRegister));
    }

    [Fact]
    public void SuppressedEventsSendNothing()
    {
        MainForm form = Run.Start();
        // With suppressEvents set, value changes on the CW, power and sweep panels send nothing;
        // the flag is cleared before asserting.
        Program.suppressEvents = true;
        string[] sent = Run.Sent(() =>
        {
            form.CW_panel.freqBox[1].Value = 100m;
            form.powerPanel.RFenable[0].Checked = false;
            form.sweepPanel.sweepStartBox[0].Value = 2200m;
        });
        Program.suppressEvents = false;

        Assert.Empty(sent);
    }

    [Fact]
    public void ModeChangeSendsAndEnablesRunHalt()
    {
        MainForm form = Run.Start();
        MyComboBox mode = form.modePanel.modeBox[1];
        // Index 1 is SWEEP; writing it enables source 2's Run/Halt button, and writing index 2
        // disables it again.
        mode.SelectedIndex = 1;

        Assert.Equal(new[] { "Source 2 ; Mode SWEEP", "DALL" }, Run.Sent(mode.writeRegister));
        Assert.True(form.sweepPanel.startSweepBtn[1].Enabled);

        mode.SelectedIndex = 2;
        mode.writeRegister();
        Assert.False(form.sweepPanel.startSweepBtn[1].Enabled);
    }

    [Fact]
    public void PowerPanelSnapsAttenuatorAndSendsToggles()
    {
        MainForm form = Run.Start();
        Program.suppressDall = true;
        string[] sent = Run.Sent(() =>
        {
            // An attenuation of 10.3 is snapped to 10.5 before it is sent, and the box shows the
            // snapped value; unchecking powerBtn[0] sends "pdn 0" for source 1, as the last
            // command.
            form.powerPanel.attenuatorBox[1].Value = 10.3m;
            form.powerPanel.powerBtn[0].Checked = false;
        });
        Program.suppressDall = false;

        Assert.Equal(10.5m, form.powerPanel.attenuatorBox[1].Value);
        Assert.Contains("Source 2 ; Attenuator 10.5", sent);
        Assert.Equal("Source 1 ; pdn 0", sent.Last());
    }

    [Fact]
    public void ReferenceAndDiagnosticPanelsSend()
    {
        MainForm form = Run.Start();
        Program.suppressDall = true;
        string[] sent = Run.Sent(() =>
        {
            // REFERENCE and RefT10 carry no Source prefix, while the reference divider and
            // charge-pump commands do.
            form.refPanel.refFreqBox.Value = 10m;
            form.refPanel.refDividerBtn[1].Checked = false;
            form.diagPanel.chargePumpCurrentBox[0].Value = 3m;
            form.diagPanel.refTrim10Box.Value = -5m;
            // MUX entries 8 to 11 are refused and the box goes back to the value read.
            form.diagPanel.MuxBox[1].SelectedIndex = 9;
            // writeRegister on the refused index sends nothing, so the list ends with RefT10.
            form.diagPanel.MuxBox[1].writeRegister();
        });
        Program.suppressDall = false;

        Assert.Equal(new[] { "REFERENCE 10M", "Source 2 ; ReferenceDivider 0", "Source 1 ; CP 3", "RefT10 -5" }, sent);
        Assert.Equal(RegReader.MuxDefault, form.diagPanel.MuxBox[1].SelectedIndex);
    }

    [Fact]
    public void SweepPanelSendsAndSharesFracInt()
    {
        MainForm form = Run.Start();
        SweepPanel sweep = form.sweepPanel;
        Program.suppressDall = true;
        string[] sent = Run.Sent(() =>
        {
            // The sweep step goes out with " MHz"; checking startSweepBtn sends RUN, and clicking
            // triggerBtn[1] sends TRGR for source 2.
            sweep.sweepStepBox[0].Value = 5m;
            sweep.FracIntBox[0].SelectedIndex = 1;
            sweep.FracIntBox[0].writeRegister();
            sweep.startSweepBtn[0].Checked = true;
            Run.Raise(sweep.triggerBtn[1], "OnClick", EventArgs.Empty);
        });
        Program.suppressDall = false;

        Assert.Equal(new[] { "Source 1 ; STEP 5 MHz", "Source 1 ; INTFRAC 1", "Source 1 ; RUN", "Source 2 ; TRGR" }, sent);
        // Writing FracInt from the sweep panel also moves the CW panel's box for the same source.
        Assert.Equal(1, form.CW_panel.FracIntBox[0].SelectedIndex);

        // Under a culture with a decimal comma the unit's dots are read, and dots are sent.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The finally block restores the culture and suppressDall even if an assertion fails,
        // since both would otherwise carry into the tests that follow.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Run.Click("ReadRegs");
            // ReadRegs parses the reply files again under de-DE, and the sweep rate still comes
            // out as 1.
            Assert.Equal(1m, sweep.sweepRateBox[0].Value);
            Program.suppressDall = true;
            // 0.5 is sent with a dot, even though the culture's decimal separator is a comma.
            Assert.Equal(new[] { "Source 1 ; STEP 0.5 MHz" }, Run.Sent(() => sweep.sweepStepBox[0].Value = 0.5m));
        }
        finally
        {
            Program.suppressDall = false;
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ListRowIsSentSavedAndSelected()
    {
        MainForm form = Run.Start();
        // Grid(1) is the list panel's first DataGridView, the one for source 1.
        DataGridView grid = Run.Grid(1);
        form.Show();

        // A click on the Select header copies no row: Windows raises CellClick with row -1, Mono
        // does not, so the panel's handler is called as Windows would.
        Assert.Empty(Run.Sent(() => typeof(ListPanel).GetMethod("grid_CellClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(form.listPanel, new object[] { grid, new DataGridViewCellEventArgs(3, -1) })));

        // Row index 1 is list entry 2. The edit sends that row's read frequency, with the
        // attenuation snapped from 12.3 to 12.5.
        string[] sent = Run.Sent(() => grid.Rows[1].Cells["Atten"].Value = 12.3m);
        Assert.Equal(new[] { "Source 1 ; List 2 2400.500000 12.5", "DALL" }, sent);

        // Clicking a cell of row 1 copies its frequency and attenuation into source 1's CW and
        // power boxes, which then send their own commands.
        sent = Run.Sent(() => Run.Raise(grid, "OnCellClick", new DataGridViewCellEventArgs(3, 1)));
        Assert.Equal(2400.5m, form.CW_panel.freqBox[0].Value);
        Assert.Equal(12.5m, form.powerPanel.attenuatorBox[0].Value);
        Assert.Contains("Source 1 ; Freq 2400.500000", sent);

        // File > Exit closes the window, and the edit is saved.
        Run.Click("Exit");
        // The edited attenuation is stored in ListData.VL0 as an Atten element holding 12.5.
        Assert.Contains("<Atten>12.5</Atten>", File.ReadAllText("ListData.VL0"));
    }

    [Fact]
    public void ConversationSendsTypedCommandAndShowsReply()
    {
        MainForm form = Run.Start();
        // The typed text is sent verbatim on validation. The reply appears in the panel's second
        // control, starting with the echoed command, and the input box is then emptied.
        form.convPanel.inputBox.Text = "STATUS";

        string[] sent = Run.Sent(() => Run.Raise(form.convPanel.inputBox, "OnValidated", EventArgs.Empty));

        Assert.Equal(new[] { "STATUS" }, sent);
        Assert.StartsWith("STATUS\r\nTemperature 35 C", form.convPanel.Controls[1].Text);
        Assert.Equal("", form.convPanel.inputBox.Text);
    }
}
