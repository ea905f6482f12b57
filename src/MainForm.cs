using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using V5009CM;

/// <summary>
/// Main window: the menu on top, the lock and status lines at the bottom, and between them the
/// panels, of which the panel menus show one view at a time.
/// </summary>
class MainForm : Form
{
    /// <summary>
    /// Widths of the six panel columns: row label, Source 1 setting, its read-back, spacer,
    /// Source 2 setting, its read-back.
    /// </summary>
    public static int[] colWidths9 = { 130, 100, 100, 20, 100, 100 };
    public static int[] colWidths14 = { 130, 140, 140, 20, 140, 140 };
    /// <summary>
    /// Header cells that follow a panel's title cell.
    /// </summary>
    public static string[] columnTitle = { "Source 1", "Actual", "", "Source 2", "Actual" };
    public static Color labelColor = Color.FromArgb(27, 47, 92);

    public MyMenuStrip menuStrip;
    public LockLine lockLine;
    public StatusLine statusLine;

    public CWPanel CW_panel;
    public ModePanel modePanel;
    public PowerPanel powerPanel;
    public RefPanel refPanel;
    public DiagPanel diagPanel;
    public SweepPanel sweepPanel;
    public ListPanel listPanel;
    public ConversationPanel convPanel;

    private Timer statusTimer = new Timer();

    public MainForm()
    {
        Text = "V5009CM";
        Size = new Size(900, 1000);

        FlowLayoutPanel body = new FlowLayoutPanel();
        Controls.Add(body);
        body.Dock = DockStyle.Fill;
        body.FlowDirection = FlowDirection.TopDown;
        body.WrapContents = false;
        body.AutoScroll = true;

        menuStrip = new MyMenuStrip();
        Controls.Add(menuStrip);
        MainMenuStrip = menuStrip;
        lockLine = new LockLine();
        Controls.Add(lockLine);
        statusLine = new StatusLine();
        Controls.Add(statusLine);

        CW_panel = new CWPanel();
        modePanel = new ModePanel();
        powerPanel = new PowerPanel();
        refPanel = new RefPanel();
        diagPanel = new DiagPanel();
        sweepPanel = new SweepPanel();
        listPanel = new ListPanel();
        convPanel = new ConversationPanel();
        body.Controls.AddRange(new Control[] { CW_panel, modePanel, powerPanel, refPanel, diagPanel,
            sweepPanel, listPanel, convPanel });
        showPanels("CW");

        menuStrip.MenuPanelChange += (sender, e) => showPanels(((ToolStripItem)sender).Name);
        menuStrip.FileMenuEvent += fileMenu;
        menuStrip.SynthMenuEvent += synthMenu;
        menuStrip.MenuFontChange += (sender, e) =>
            Font = new Font(Font.FontFamily, (((ToolStripItem)sender).Name == "Small") ? 8f : 11f);

        // Run / Halt applies only while the source sweeps.
        modePanel.ModeChange += (sender, e) =>
        {
            MyComboBox box = (MyComboBox)sender;
            sweepPanel.startSweepBtn[(int)box.Tag - 1].Enabled = (box.SelectedIndex == (int)RegReader.synthMode.Sweep);
        };
        sweepPanel.ComboBoxChange += (sender, e) =>
        {
            ComboBox box = (ComboBox)sender;
            CW_panel.FracIntBox[(int)box.Tag - 1].SelectedIndex = box.SelectedIndex;
        };
        Program.regReader.ListChange += (sender, e) => listPanel.updateList();

        showUnit();

        statusTimer.Interval = 5000;
        statusTimer.Tick += (sender, e) =>
        {
            if (!Program.suppressTimer)
                Program.regReader.StatusQuery(true);
        };
        statusTimer.Start();
    }

    private void showUnit()
    {
        statusLine.Status1 = Program.sp.IsOpen ? "Serial " + Program.sp.serialNumber : "No unit: replies from files";
    }

    /// <summary>
    /// "CW" shows the Main panel with the Mode, Power, Reference and Diagnostic panels; any other
    /// menu name shows that one panel.
    /// </summary>
    public void showPanels(string name)
    {
        CW_panel.Visible = diagPanel.Visible = (name == "CW");
        modePanel.Visible = (name == "CW") || (name == "Mode");
        powerPanel.Visible = (name == "CW") || (name == "Power");
        refPanel.Visible = (name == "CW") || (name == "Reference");
        sweepPanel.Visible = (name == "Sweep");
        listPanel.Visible = (name == "List");
        convPanel.Visible = (name == "Conv");
    }

    public void displayActuals()
    {
        CW_panel.displayActuals();
        modePanel.displayActuals();
        powerPanel.displayActuals();
        refPanel.displayActuals();
        diagPanel.displayActuals();
        sweepPanel.displayActuals();
    }

    /// <summary>
    /// Reads all registers and, when that succeeded, puts them into the controls; then the lists.
    /// </summary>
    public void readRegisters()
    {
        Program.regReader.DallQuery();
        if (Program.regReader.firstUpdate)
            initializeRegisters(false);
        Program.regReader.ListQuery();
    }

    /// <summary>
    /// Puts the requested values into the panels' controls, sending nothing; the Diagnostic panel
    /// takes its values from config files alone.
    /// </summary>
    private void initializeRegisters(bool diagnostic)
    {
        bool suppress = Program.suppressEvents;
        Program.suppressEvents = true;
        CW_panel.initializeRegisters();
        modePanel.initializeRegisters();
        powerPanel.initializeRegisters();
        refPanel.initializeRegisters();
        if (diagnostic)
            diagPanel.initializeRegisters();
        sweepPanel.initializeRegisters();
        Program.suppressEvents = suppress;
    }

    /// <summary>
    /// Sends every setting marked WriteRegisters through its panel's own handler, then the list
    /// rows, and reads all back once at the end.
    /// </summary>
    public void writeRegisters()
    {
        Program.suppressDall = true;
        foreach (Control control in settingControls())
        {
            if (control is NumberBox numberBox && numberBox.WriteRegisters) numberBox.writeRegister();
            if (control is MyComboBox comboBox && comboBox.WriteRegisters) comboBox.writeRegister();
            if (control is ToggleButton toggle && toggle.WriteRegisters) toggle.writeRegister();
            if (control is MyTextBox textBox && textBox.WriteRegisters) textBox.writeRegister();
        }
        listPanel.writeRegisters();
        Program.suppressDall = false;
        Program.regReader.DallQuery();
    }

    private IEnumerable<Control> settingControls()
    {
        foreach (Control panel in new Control[] { CW_panel, modePanel, powerPanel, refPanel, diagPanel, sweepPanel })
            foreach (Control control in panel.Controls)
                if (control is NumberBox || control is MyComboBox || control is ToggleButton || control is MyTextBox)
                    yield return control;
    }

    /// <summary>
    /// The current value of every setting control, for a config file.
    /// </summary>
    public AllState getState()
    {
        AllState state = new AllState();
        foreach (Control control in settingControls())
        {
            Setting setting = new Setting();
            setting.Panel = control.Parent.GetType().Name;
            setting.Name = control.Name;
            setting.Source = (int)control.Tag;
            if (control is NumberBox numberBox) setting.Value = numberBox.Value.ToString(CultureInfo.InvariantCulture);
            else if (control is MyComboBox comboBox) setting.Value = comboBox.SelectedIndex.ToString();
            else if (control is ToggleButton toggle) setting.Value = toggle.Value.ToString();
            else setting.Value = control.Text;
            state.Settings.Add(setting);
        }
        return state;
    }

    /// <summary>
    /// Puts a config file's values into the controls' Requested, shows them, and writes them.
    /// </summary>
    public void setState(AllState state)
    {
        foreach (Control control in settingControls())
        {
            Setting setting = state.Settings.Find(s => s.Panel == control.Parent.GetType().Name
                && s.Name == control.Name && s.Source == (int)control.Tag);
            if (setting == null) continue;
            if (control is NumberBox numberBox) numberBox.Requested = decimal.Parse(setting.Value, CultureInfo.InvariantCulture);
            else if (control is MyComboBox comboBox) comboBox.Requested = int.Parse(setting.Value);
            else if (control is ToggleButton toggle) toggle.Requested = int.Parse(setting.Value);
            else ((MyTextBox)control).Requested = setting.Value;
        }
        initializeRegisters(true);
        writeRegisters();
    }

    private void fileMenu(object sender, EventArgs e)
    {
        string fileName;
        switch (((ToolStripItem)sender).Name)
        {
            case "LoadConfig":
                fileName = menuStrip.configFileName(new OpenFileDialog());
                if (fileName != null) setState(menuStrip.loadConfig(fileName));
                break;
            case "SaveConfig":
                fileName = menuStrip.configFileName(new SaveFileDialog());
                if (fileName != null) menuStrip.saveConfig(fileName, getState());
                break;
            case "Log":
                if ((Program.logFile != null) && Program.logFile.IsOpen)
                    Program.logFile.Close();
                else
                {
                    Program.logFile = new LogFile("V5009CM.log", true);
                    Program.logFile.AutoFlush = true;
                    Program.logFile.Open();
                }
                break;
            case "Exit":
                Close();
                break;
        }
    }

    private void synthMenu(object sender, EventArgs e)
    {
        ToolStripItem item = (ToolStripItem)sender;
        switch (item.Name)
        {
            case "ReadRegs":
                readRegisters();
                break;
            case "WriteRegs":
                writeRegisters();
                break;
            case "RST":
            case "SAVE":
            case "RCL":
            case "CLE":
                // The read-back below reads the lists too, so the command's own is left out.
                Program.suppressDall = true;
                Program.sendCommand(item.Name);
                Program.suppressDall = false;
                readRegisters();
                break;
            case "Select":
                Program.sp.Close();
                Program.sp = new DLLport((string)item.Tag);
                showUnit();
                readRegisters();
                break;
        }
    }

    /// <summary>
    /// Validation makes the list panel save its edits to ListData.VL0.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        ValidateChildren(ValidationConstraints.None);
        base.OnFormClosing(e);
    }
}
