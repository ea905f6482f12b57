/*
 * Works the menu strip through Run.Click, which finds an item by Name anywhere in the drop-downs,
 * and checks what each action shows or sends. The panel menus change which panels are visible.
 * ReadRegs and RST end in a DALL followed by a List query for each source. WriteRegs sends the
 * settings of the marked controls with a single DALL at the end. A config is saved to a file and
 * loaded back, and setState both restores the boxes and sends their values.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests
{
    [Fact]
    public void PanelMenusShowTheirPanels()
    {
        MainForm form = Run.Start();
        // A WinForms control reports Visible as false until its form is shown, so Show comes
        // before the visibility checks; the finally block closes the form even when an assertion
        // fails.
        form.Show();
        try
        {
            Assert.True(form.CW_panel.Visible && form.modePanel.Visible && form.powerPanel.Visible
                && form.refPanel.Visible && form.diagPanel.Visible);
            Assert.False(form.sweepPanel.Visible || form.listPanel.Visible || form.convPanel.Visible);

            // The Sweep menu shows the sweep panel and hides the CW and mode panels; calling
            // showPanels("Power") directly leaves only the power panel visible of those checked.
            Run.Click("Sweep");
            Assert.True(form.sweepPanel.Visible);
            Assert.False(form.CW_panel.Visible || form.modePanel.Visible);

            form.showPanels("Power");
            Assert.True(form.powerPanel.Visible);
            Assert.False(form.CW_panel.Visible || form.refPanel.Visible || form.sweepPanel.Visible);

            Run.Click("Conv");
            Assert.True(form.convPanel.Visible);

            // The Large menu item switches the form font to 11 points.
            Run.Click("Large");
            Assert.Equal(11f, form.Font.Size);
        }
        finally
        {
            form.Close();
        }
    }

    [Fact]
    public void ReadRegistersPutsValuesBackIntoTheControls()
    {
        MainForm form = Run.Start();
        // The edits are made with suppressDall set, so no read-back follows them, and ReadRegs
        // must then put 3000 and 1 back from the reply files.
        Program.suppressDall = true;
        form.CW_panel.freqBox[1].Value = 100m;
        form.sweepPanel.sweepRateBox[0].Value = 8m;
        Program.suppressDall = false;

        string[] sent = Run.Sent(() => Run.Click("ReadRegs"));

        // DALL comes first, then one List query for each source.
        Assert.Equal(new[] { "DALL", "Source 1 ; List", "Source 2 ; List" }, sent);
        Assert.Equal(3000m, form.CW_panel.freqBox[1].Value);
        Assert.Equal(1m, form.sweepPanel.sweepRateBox[0].Value);
    }

    [Fact]
    public void ResetSendsItsWordThenReadsBack()
    {
        Run.Start();

        string[] sent = Run.Sent(() => Run.Click("RST"));

        // RST is sent ahead of the same read-back sequence that ReadRegs uses.
        Assert.Equal(new[] { "RST", "DALL", "Source 1 ; List", "Source 2 ; List" }, sent);
    }

    [Fact]
    public void LogToggleOpensAndClosesTheLog()
    {
        MainForm form = Run.Start();

        // The first click opens Program.logFile as V5009CM.log in the working folder, and the
        // second click closes it; in file mode the log holds only the commands sent in between.
        Run.Click("Log");
        Assert.True(Program.logFile.IsOpen);
        form.CW_panel.offsetBox[0].Value = 1m;
        Run.Click("Log");

        Assert.False(Program.logFile.IsOpen);
        Assert.Equal(new[] { "Source 1 ; OFFSET 1", "DALL" }, File.ReadAllLines("V5009CM.log"));
    }

    [Fact]
    public void WriteRegistersSendsTheMarkedControlsAndReadsBackOnce()
    {
        MainForm form = Run.Start();

        // WriteRegs sends settings from every panel but leaves out MUXOUT, CDIV, CDM, LockDetect,
        // RUN and HALT, and sends no bare Freq read-back.
        string[] sent = Run.Sent(() => Run.Click("WriteRegs"));

        foreach (string command in new[] { "Source 1 ; NAME Alpha One", "Source 2 ; Freq 3000.000000",
            "Source 1 ; SDN 2", "Source 1 ; Mode SWEEP", "Source 2 ; Attenuator 20", "Source 2 ; oen 0",
            "REFS 0", "REFERENCE 20.0000M", "Source 1 ; ReferenceDoubler 1", "Source 2 ; PFD 20.000000",
            "Source 1 ; PLEVEL 3", "RefT10 0", "Source 2 ; START 3500.0000", "Source 2 ; TMODE MANUAL",
            "Source 1 ; List 2 2400.500000 10.0" })
            Assert.Contains(command, sent);
        Assert.DoesNotContain(sent, c => c.Contains("MUXOUT") || c.Contains("CDIV") || c.Contains("CDM")
            || c.Contains("LockDetect") || c.EndsWith("RUN") || c.EndsWith("HALT"));
        // DALL is sent exactly once, as the last command.
        Assert.Equal("DALL", sent.Last());
        Assert.Single(sent, "DALL");
        Assert.DoesNotContain("Freq", sent);
    }

    [Fact]
    public void ConfigSavedAndLoadedPutsValuesBackAndWritesThem()
    {
        MainForm form = Run.Start();
        // The first edits are made with suppressDall set, so the saved state holds them rather
        // than values read back; loading then overwrites the second set of edits.
        string file = Path.GetFullPath("saved.VR0");
        Program.suppressDall = true;
        form.CW_panel.freqBox[1].Value = 1234.5m;
        form.powerPanel.attenuatorBox[0].Value = 7.5m;
        form.diagPanel.chargePumpCurrentBox[1].Value = 3m;
        form.CW_panel.nameBox[0].Text = "Saved";
        form.menuStrip.saveConfig(file, form.getState());

        form.CW_panel.freqBox[1].Value = 100m;
        form.powerPanel.attenuatorBox[0].Value = 20m;
        form.diagPanel.chargePumpCurrentBox[1].Value = 9m;
        form.CW_panel.nameBox[0].Text = "Other";
        Program.suppressDall = false;

        // setState puts the loaded values back into the boxes and sends each one, ending with a
        // single DALL.
        string[] sent = Run.Sent(() => form.setState(form.menuStrip.loadConfig(file)));

        Assert.Equal(1234.5m, form.CW_panel.freqBox[1].Value);
        Assert.Equal(7.5m, form.powerPanel.attenuatorBox[0].Value);
        Assert.Equal(3m, form.diagPanel.chargePumpCurrentBox[1].Value);
        Assert.Equal("Saved", form.CW_panel.nameBox[0].Text);
        Assert.Contains("Source 2 ; Freq 1234.5", sent);
        Assert.Contains("Source 2 ; CP 3", sent);
        Assert.Contains("Source 1 ; NAME Saved", sent);
        Assert.Equal("DALL", sent.Last());
    }

    [Fact]
    public void StatusPollShowsTheUnitsStatus()
    {
        Run.Start();

        // StatusQuery(true) sets Program.Status from the status reply in the data files.
        Program.regReader.StatusQuery(true);

        Assert.Equal("Temperature 35 C, both sources locked", Program.Status);
    }
}
