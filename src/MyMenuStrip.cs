/*
 * Builds the application's top menu bar and turns clicks into four events for the owning form to
 * handle: file actions, synthesizer actions, font size changes and panel switches. Items carry no
 * logic of their own. Each menu group shares one forwarding handler, so subscribers tell items
 * apart by the Name, or for unit selection the Tag, set here. The panel items also keep a green
 * highlight on whichever panel was chosen last, starting with Main. Config files are written and
 * read as XML of AllState through one shared serializer, and a dialog helper chooses the path.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;

class MyMenuStrip : System.Windows.Forms.MenuStrip
{
    /// <summary>
    /// Raised for every File item; the sender is the clicked ToolStripMenuItem, whose Name is
    /// LoadConfig, SaveConfig, Log or Exit.
    /// </summary>
    public event EventHandler FileMenuEvent;
    /// <summary>
    /// Raised for every Synthesizer item, including each unit under Select...; unit items all share
    /// the Name Select and carry their serial number in Tag.
    /// </summary>
    public event EventHandler SynthMenuEvent;
    /// <summary>
    /// The sender's Name is Small or Large.
    /// </summary>
    public event EventHandler MenuFontChange;
    /// <summary>
    /// Raised after the highlight has moved to the clicked item; the sender's Name is CW, Sweep,
    /// List, Conv, Mode, Power or Reference.
    /// </summary>
    public event EventHandler MenuPanelChange;

    /// <summary>
    /// Two description|pattern pairs, so the dialog offers *.VR0 files first and all files second.
    /// </summary>
    const string strFilter = "Config files (*.VR0)|*.VR0|All files (*.*)|*.*";

    /// <summary>
    /// Built once and shared by saveConfig and loadConfig, so both read and write the same AllState
    /// shape and a saved file loads back into that type.
    /// </summary>
    private XmlSerializer xmlser = new XmlSerializer(typeof(AllState));

    /// <summary>
    /// The panel item currently drawn green; PanelMenuOnClick dereferences it, and the constructor
    /// sets it to Main before any click can happen.
    /// </summary>
    private ToolStripMenuItem activePanelMenu = null;
    /// <summary>
    /// Colors of a freshly created item, captured from Main before it is recolored, and used to
    /// un-highlight the previously active panel item.
    /// </summary>
    private Color defaultMenuBackColor;
    private Color defaultMenuForeColor;

    public MyMenuStrip()
    {
        ToolStripMenuItem topItem;
        ToolStripMenuItem subItem;
        ToolStripMenuItem unitItem;

        // File menu

        topItem = new ToolStripMenuItem("&File");
        Items.Add(topItem);

        subItem = new ToolStripMenuItem("&Load Config...");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "LoadConfig";
        subItem.Click += new EventHandler(fileMenuOnClick);

        subItem = new ToolStripMenuItem("&Save Config...");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "SaveConfig";
        subItem.Click += new EventHandler(fileMenuOnClick);

        subItem = new ToolStripMenuItem("&Toggle LogFile");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "Log";
        subItem.Click += new EventHandler(fileMenuOnClick);

        subItem = new ToolStripMenuItem("E&xit");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "Exit";
        subItem.Click += new EventHandler(fileMenuOnClick);

        // Synth menu

        topItem = new ToolStripMenuItem("Synthesi&zer");
        Items.Add(topItem);

        subItem = new ToolStripMenuItem("&Read Registers");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "ReadRegs";
        subItem.ShortcutKeys = (Keys.R | Keys.Control);
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("&Write Registers");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "WriteRegs";
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("Reset");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "RST";
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("Save to Flash");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "SAVE";
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("Recall from Flash");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "RCL";
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("Cleanse");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "CLE";
        subItem.Click += new EventHandler(synthMenuOnClick);

        subItem = new ToolStripMenuItem("Select...");
        topItem.DropDownItems.Add(subItem);
        // The unit list is filled once from Program.sp when the strip is built, with devCount
        // bounding the loop; with zero devices Select... stays empty.
        for (int i = 0; i < Program.sp.devCount; i++)
        {
            String text = Program.sp.serialNumArray[i];
            unitItem = new ToolStripMenuItem(text);
            subItem.DropDownItems.Add(unitItem);
            unitItem.Name = "Select";
            unitItem.Tag = Program.sp.serialNumArray[i];
            unitItem.Click += new EventHandler(synthMenuOnClick);
        }

        // View menu

        topItem = new ToolStripMenuItem("&View");
        Items.Add(topItem);

        subItem = new ToolStripMenuItem("&Small Font");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "Small";
        subItem.Click += new EventHandler(viewMenuOnClick);

        subItem = new ToolStripMenuItem("&Large Font");
        topItem.DropDownItems.Add(subItem);
        subItem.Name = "Large";
        subItem.Click += new EventHandler(viewMenuOnClick);

        // Select Panel menus

        topItem = new ToolStripMenuItem("&Main");
        Items.Add(topItem);
        topItem.Name = "CW";
        topItem.Click += new EventHandler(PanelMenuOnClick);

        // Main starts as the active panel item, which gives PanelMenuOnClick an item to reset on
        // the first click.
        activePanelMenu = topItem;

        defaultMenuBackColor = topItem.BackColor;
        defaultMenuForeColor = topItem.ForeColor;

        topItem.BackColor = Color.Green;
        topItem.ForeColor = Color.White;

        topItem = new ToolStripMenuItem("&Sweep");
        Items.Add(topItem);
        topItem.Name = "Sweep";
        topItem.Click += new EventHandler(PanelMenuOnClick);

        topItem = new ToolStripMenuItem("&List");
        Items.Add(topItem);
        topItem.Name = "List";
        topItem.Click += new EventHandler(PanelMenuOnClick);

        topItem = new ToolStripMenuItem("&Conversational");
        Items.Add(topItem);
        topItem.Name = "Conv";
        topItem.Click += new EventHandler(PanelMenuOnClick);

        topItem = new ToolStripMenuItem("Mode");
        Items.Add(topItem);
        topItem.Name = "Mode";
        // Mode, Power and Reference stay hidden from the bar but are given the shortcuts Ctrl+M,
        // Ctrl+P and Ctrl+N. They use the same panel handler as the visible items.
        topItem.Visible = false;
        topItem.ShortcutKeys = (Keys.M | Keys.Control);
        topItem.Click += new EventHandler(PanelMenuOnClick);

        topItem = new ToolStripMenuItem("Power");
        Items.Add(topItem);
        topItem.Name = "Power";
        topItem.Visible = false;
        topItem.ShortcutKeys = (Keys.P | Keys.Control);
        topItem.Click += new EventHandler(PanelMenuOnClick);

        topItem = new ToolStripMenuItem("Reference");
        Items.Add(topItem);
        topItem.Name = "Reference";
        topItem.Visible = false;
        topItem.ShortcutKeys = (Keys.N | Keys.Control);
        topItem.Click += new EventHandler(PanelMenuOnClick);

        // Help menu

        topItem = new ToolStripMenuItem("Help");
        Items.Add(topItem);

        subItem = new ToolStripMenuItem("View Help");
        topItem.DropDownItems.Add(subItem);
        subItem.Click += new EventHandler(Help_Click);

        subItem = new ToolStripMenuItem("About");
        topItem.DropDownItems.Add(subItem);
        subItem.Click += new EventHandler(HelpAbout_Click);

      } // MyMenuStrip

    /// <summary>
    /// Each of the three forwarders passes the clicked item and its args straight through; with no
    /// subscriber the click is dropped.
    /// </summary>
    private void fileMenuOnClick(System.Object sender, EventArgs args)
    {
        if (FileMenuEvent != null)
            FileMenuEvent(sender, args);
    }

    private void synthMenuOnClick(System.Object sender, EventArgs args)
    {
        if (SynthMenuEvent != null)
            SynthMenuEvent(sender, args);
    }

    private void viewMenuOnClick(System.Object sender, EventArgs args)
    {
        if (MenuFontChange != null)
            MenuFontChange(sender, args);
    }

    private void PanelMenuOnClick(System.Object sender, EventArgs args)
    {
        // Only panel items are wired to this handler, so the cast holds.
        ToolStripMenuItem topItem = ((ToolStripMenuItem)sender);

        // The old item is reset before the new one is marked; clicking the active item again
        // resets it and then recolors it, so it ends green.
        activePanelMenu.BackColor = defaultMenuBackColor;
        activePanelMenu.ForeColor = defaultMenuForeColor;
        activePanelMenu = topItem;
        topItem.BackColor = Color.Green;
        topItem.ForeColor = Color.White;

        // Listeners run after the colors change, so the highlight already shows the new choice.
        if (MenuPanelChange != null)
            MenuPanelChange(sender, args);
    }

    private void Help_Click(Object sender, System.EventArgs e)
    {
        Help.ShowHelp(this, "V5009CM.chm");
    }

    private void HelpAbout_Click(object sender, EventArgs e)
    {
        new AboutDialog().ShowDialog();
    }

    /// <summary>
    /// Asks for a config file with strFilter; null when the dialog is cancelled.
    /// </summary>
    public string configFileName(FileDialog dialog)
    {
        dialog.Filter = strFilter;
        return (dialog.ShowDialog() == DialogResult.OK) ? dialog.FileName : null;
    }

    public void saveConfig(string fileName, AllState state)
    {
        // StreamWriter creates or overwrites the file; the using block closes it even if
        // serialization throws, and any exception reaches the caller.
        using (StreamWriter sw = new StreamWriter(fileName))
            xmlser.Serialize(sw, state);
    }

    public AllState loadConfig(string fileName)
    {
        // Deserialize throws InvalidOperationException on XML that does not match AllState; like a
        // missing file, this is not caught here, and the reader is closed either way.
        using (StreamReader sr = new StreamReader(fileName))
            return (AllState)xmlser.Deserialize(sr);
    }
} // MyMenuStrip
