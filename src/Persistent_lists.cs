/*
 * Shows, edits and saves a 32-row frequency/attenuation list for each of two sources. The
 * constructor loads the saved list from ListData.VL0 if it can, builds two grids with default
 * rows, and then copies any loaded values into those grids. Each user edit sends a "Source ; List"
 * command for its row, and pressing a Select button copies that row's values into the main form's
 * frequency and attenuator boxes. Program.suppressEvents and the detaching of the handler keep
 * values written by the program from sending commands again. When the panel is validated, changed
 * grid values are packed back into ListData and written out as XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

/// <summary>
/// Holds the list entries for one source; the XML serializer writes and reads it together with
/// ListData.
/// </summary>
public class DataRows32
{
  public const int RowCount = 32;
  public DataRow[] Rows;

  public DataRows32()
  {
    Rows = new DataRow[RowCount];
  }
}

public class ListData
{
  public DataRows32[] dataRows32Array;
  public ListData()
  {
    // One entry per source (index 0 is Source 1). The entries start as null, and packListData
    // creates them on its first call.
    dataRows32Array = new DataRows32[2];
  }
}

// panel should be added to a form or user control, and visibility set there.
//  All action is automatic after that.
internal class ListPanel : TableLayoutPanel
{
  /// <summary>
  /// selectedSource is 1-based and selectedRow is 0-based; both are set by the Select button click.
  /// </summary>
  private int selectedRow, selectedSource;
  public ListData listData = new ListData();
  public decimal selectedFrequency = 2400.0000m;
  public decimal selectedAttenuation = RegReader.attenDefault;
  private bool valueChanged = false;

  /// <summary>
  /// This array is static, so its two labels are shared by every ListPanel and are replaced each
  /// time a new panel is constructed.
  /// </summary>
  public static Label[] nameLabel = new Label[2];

  DataGridView[] listGrid = new DataGridView[2];

  XmlSerializer xmlser = new XmlSerializer(typeof(ListData));

  public ListPanel()
  {
    ColumnCount = 2;

    Dock = DockStyle.Fill;
    AutoSize = true;
    AutoSizeMode = AutoSizeMode.GrowAndShrink;
    BorderStyle = BorderStyle.FixedSingle;
    Padding = new Padding(Font.Height);
    Margin = new Padding(Font.Height);

    BackColor = Color.Ivory;

    DoubleBuffered = true;

    bool fileExists = true;
    StreamReader sr = null;

    // The file is looked up relative to the current working directory. If it is missing or cannot
    // be read, the grid defaults below stay in place.
    try
    {
      // The file is opened here but read and closed only in the next step, which keeps "missing
      // file" apart from "unreadable contents".
      sr = new StreamReader("ListData.VL0");
    }
    catch
    {
      fileExists = false;
    }

    if (fileExists)
    {
      try
      {
        // If deserialization fails, the default ListData built by the field initializer stays in
        // place and the grids keep their default rows.
        listData = (ListData)xmlser.Deserialize(sr);
      }
      catch
      {
        fileExists = false;
      }
      sr.Close();
    }

    Label label = null;
    for (int i = 0; i < 2; i++)
    {
      label = new Label();
      Controls.Add(label);
      label.Text = "Source " + (i+1).ToString();
      label.AutoSize = true;
      label.Width = 320;
      label.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      label.TextAlign = ContentAlignment.MiddleCenter;
      label.BackColor = MainForm.labelColor;
      label.ForeColor = Color.White;

      nameLabel[i] = label;
    }

    for (int j = 0; j < 2; j++)
    {
      DataGridView grid = new DataGridView();
      Controls.Add(grid);

      grid.Height = 500;

      // The Tag holds the 1-based source number; the handlers cast it back to int for the command
      // text and for array indexes.
      grid.Tag = j + 1;
      // Both grids share this name, and the handlers pass it to Program.sendCommand as the origin
      // of each command.
      grid.Name = "List";

      grid.RowsDefaultCellStyle.BackColor = Color.Ivory;
      grid.AlternatingRowsDefaultCellStyle.BackColor = Color.AntiqueWhite;

      grid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
      grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      grid.AllowUserToAddRows = false;
      grid.AllowUserToDeleteRows = false;

      DataGridViewTextBoxColumn column0 = new DataGridViewTextBoxColumn();
      string headerStr;
      column0.HeaderText = headerStr = "Freq";
      column0.Name = headerStr;
      column0.ValueType = typeof(decimal);
      // With no null text, a cleared cell is an invalid entry for grid_DataError, not a null value.
      column0.DefaultCellStyle.NullValue = null;
      column0.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
      grid.Columns.Add(column0);

      DataGridViewTextBoxColumn column1 = new DataGridViewTextBoxColumn();
      grid.Columns.Add(column1);
      column1.HeaderText = headerStr = "Actual";
      column1.Name = headerStr;
      column1.ValueType = typeof(decimal);
      column1.ReadOnly = true;
      column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

      DataGridViewTextBoxColumn column2 = new DataGridViewTextBoxColumn();
      column2.HeaderText = headerStr = "Atten";
      column2.Name = headerStr;
      grid.Columns.Add(column2);
      column2.ValueType = typeof(decimal);
      column2.DefaultCellStyle.NullValue = null;
      column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

      DataGridViewButtonColumn column3 = new DataGridViewButtonColumn();
      column3.HeaderText = headerStr = "Select";
      column3.Name = headerStr;
      grid.Columns.Add(column3);
      column3.DefaultCellStyle.ForeColor = Color.Aquamarine;
      column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;

      decimal defaultFreq = 2400.0000m;
      for (int i = 0; i < DataRows32.RowCount; i++)
      {
        // The default frequencies go up by 0.1 per row: row 1 is 2400.0000, row 2 is 2400.1000,
        // and row 32 is 2403.1000. The Select button shows the 1-based row number.
        grid.Rows.Add(defaultFreq, "", RegReader.attenDefault, (i + 1));
        defaultFreq += 0.100m;
      }

      // The width is fixed to the size the grid wants once its columns and rows are filled, so it
      // fits its contents.
      grid.Width = grid.PreferredSize.Width;

      grid.DataError += new DataGridViewDataErrorEventHandler(grid_DataError);
      grid.CellClick += new DataGridViewCellEventHandler(grid_CellClick);
      grid.CellValueChanged += new DataGridViewCellEventHandler(grid_CellValueChanged);

      listGrid[j] = grid;
    }

    // This must come after the grids are built, because unpacking writes straight into their rows.
    if (fileExists)
    {
      // convert list data into grid display
      unpackListData();
    }
  }

  // called when form closing or saving parameters
  protected override void OnValidated(EventArgs e)
  {
    // The list is saved only when a cell was edited since the last save, so validation without any
    // edit does not rewrite the file.
    if (!valueChanged)
      return;

    SaveListValues("ListData.VL0");
    valueChanged = false;
  }

  private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs args)
  {
    // Works as a guard against re-entry. Writing the rounded attenuation back below fires this
    // event again, and that nested call returns here.
    if (Program.suppressEvents)
      return;
    bool suppress = Program.suppressEvents;
    Program.suppressEvents = true;

    DataGridView listGrid = (DataGridView)sender;
    int source = (int)listGrid.Tag;

    DataGridViewRow row;
    row = listGrid.Rows[args.RowIndex];
    decimal freq = -1.0m;
    decimal attenuation = -1.0m;

    valueChanged = true;

    if (args.ColumnIndex == listGrid.Columns["Atten"].Index)
    {
      DataGridViewCell attenCell = listGrid[args.ColumnIndex, args.RowIndex];
      decimal attenValue = (decimal)attenCell.Value;
      // Rounds to the nearest 0.5 using Decimal.Round's banker's rounding on the doubled value.
      // For example, 3.3 becomes 6.6, which rounds to 7 and gives 3.5, while 3.25 becomes 6.5,
      // which rounds to 6 and gives 3.0.
      attenCell.Value = Decimal.Round((attenValue + attenValue)) / 2m;
    }

    // The command always carries both the frequency and the attenuation of the row, whichever of
    // the two was edited.
    freq = (decimal)row.Cells[0].Value;
    attenuation = (decimal)row.Cells[2].Value;

    // InvariantCulture keeps a dot as the decimal separator whatever the system locale is. For
    // example, row 3 of source 1 with default values gives "Source 1 ; List 3 2400.2000 …".
    string command = string.Format(CultureInfo.InvariantCulture, "Source {0} ; List {1} {2} {3}", source, args.RowIndex + 1, freq, attenuation);
    Program.sendCommand(source, command, listGrid.Name);

    Program.suppressEvents = suppress;
  }

  /// <summary>
  /// Clears any old message first, so a later error shows only its own text.
  /// </summary>
  private void grid_DataError(object sender, DataGridViewDataErrorEventArgs args)
  {
    // clear the previous error mssage
    DataGridView listGrid = (DataGridView)sender;
    DataGridViewRow row = listGrid.Rows[args.RowIndex];
    string Msg = "";
    Program.Status = Msg;
    row.ErrorText = Msg;

    // Only check columns that expect decimals
    DataGridViewColumn column = listGrid.Columns[args.ColumnIndex];
    if (column.ValueType != typeof(decimal))
      return;

    DataGridViewCell cell = listGrid[args.ColumnIndex, args.RowIndex];

    Msg = "Entry must be a decimal number";
    Program.Status = Msg;
    cell.ErrorText = Msg;
    args.ThrowException = false;
    // Cancelling keeps the cell in edit mode with the bad text, and turning off ThrowException
    // stops the grid from raising the exception.
    args.Cancel = true;

  }

  private void grid_CellClick(object obj, DataGridViewCellEventArgs args)
  {
    DataGridView listGrid = (DataGridView)obj;

    // A click on the column header comes with row index -1.
    if (args.ColumnIndex != listGrid.Columns["Select"].Index || args.RowIndex < 0)
      return;

    selectedSource = (int)listGrid.Tag;
    int sourceIndex = selectedSource - 1;
    selectedRow = args.RowIndex;

    DataGridViewRow row;
    row = listGrid.Rows[selectedRow];
    DataGridViewCell cell = row.Cells["Freq"];
    selectedFrequency = (decimal)cell.Value;
    cell = row.Cells["Atten"];
    selectedAttenuation = (decimal)cell.Value;

    // The source index is 0-based here, so Source 1 fills freqBox[0] and attenuatorBox[0].
    Program.mainForm.CW_panel.freqBox[sourceIndex].Value = selectedFrequency;
    Program.mainForm.powerPanel.attenuatorBox[sourceIndex].Value = selectedAttenuation;
  }

  public void updateList()
  {
    for (int source = 0; source < 2; source++)
    {
      var grid = listGrid[source];

      // The handler is detached so that filling the grid from the register reader does not send
      // any commands back to the device.
      grid.CellValueChanged -= grid_CellValueChanged;

      for (int row = 0; row < DataRows32.RowCount; row++)
      {
        DataGridViewRow gridRow = grid.Rows[row];
        // The register reader's arrays are indexed [source, row] with both indexes starting at 0,
        // matching the grid order.
        gridRow.Cells[0].Value = Program.regReader.listFreq[source, row];
        gridRow.Cells[1].Value = Program.regReader.listFreqActual[source, row];
        gridRow.Cells[2].Value = Program.regReader.listAtten[source, row];
      }

      grid.CellValueChanged += grid_CellValueChanged;
    }
  }

  // called from RegReader (S1LI and S2LI lines) to update actual frequency readout
  public void updateList(int source, int rowNum, decimal actualFreq)
  {
    // Both source and rowNum are 1-based here, unlike the other updateList.
    DataGridView listGrid = this.listGrid[source-1];
    listGrid.CellValueChanged -= grid_CellValueChanged;
    listGrid.Rows[rowNum-1].Cells[1].Value = actualFreq;
    listGrid.CellValueChanged += grid_CellValueChanged;
  }

  /// <summary>
  /// Always returns 0; failures in packing or writing are thrown as exceptions instead.
  /// </summary>
  private int SaveListValues(string fileName)
  {
    XmlSerializer xmlser = new XmlSerializer(typeof(ListData));
    packListData();
    StreamWriter sw = new StreamWriter(fileName);
    xmlser.Serialize(sw, listData);
    sw.Close();

    return 0;
  }

  public void packListData()
  {
    DataGridViewRow gridRow;
    decimal freq, attenuation;

    for (int source = 0; source < 2; source++)
    {
      var grid = listGrid[source];
      // Creates the per-source container the first time it is needed, for example when no file was
      // loaded at startup.
      if (listData.dataRows32Array[source] == null)
        listData.dataRows32Array[source] = new DataRows32();
      DataRows32 list = listData.dataRows32Array[source];

      for (int row = 0; row < DataRows32.RowCount; row++)
      {
        gridRow = grid.Rows[row];
        freq = (decimal)gridRow.Cells["Freq"].Value;
        attenuation = (decimal)gridRow.Cells["Atten"].Value;

        list.Rows[row].Freq = freq;
        list.Rows[row].Atten = attenuation;
      }
    }
  }

  public void unpackListData()
  {
    DataGridViewRow gridRow;

    for (int source = 0; source < 2; source++)
    {
      var grid = listGrid[source];
      // Expects both per-source entries to have been read from the file, because it reads them
      // without a null check.
      DataRows32 rowArray = listData.dataRows32Array[source];

      for (int row = 0; row < DataRows32.RowCount; row++)
      {
        DataRow dataRow = rowArray.Rows[row];
        gridRow = grid.Rows[row];
        gridRow.Cells["Freq"].Value = dataRow.Freq;
        gridRow.Cells["Atten"].Value = dataRow.Atten;
      }
    }
  }

  // called from Main; manages transfer of data from the GUI to the hardware
  public int writeRegisters()
  {
    // Keeps the caller's suppression state so that it can be restored after every row has been
    // checked.
    bool suppress = Program.suppressEvents;
    DataGridView listGrid;
    DataGridViewRow row;
    int sentCount = 0;
    bool debug = false;

    string argument = "";

    Program.suppressEvents = true;

    for (int i = 0; i < 2; i++)
    {
      listGrid = this.listGrid[i];

      for (int j = 0; j < DataRows32.RowCount; j++)
      {
        row = listGrid.Rows[j];
        // A row is sent when its requested frequency differs from the actual frequency read back,
        // or when its attenuation is not the default. The returned count tells the caller how many
        // rows were sent.
        if (((decimal)row.Cells[0].Value != (decimal)row.Cells[1].Value)
          || (decimal)row.Cells[2].Value != RegReader.attenDefault)
        {
          if (debug)
            Console.WriteLine("Req Freq = {0}, Actual = {1}", (decimal)row.Cells[0].Value,
              (decimal)row.Cells[1].Value);

          int source = i + 1;
          int entry = j + 1;
          argument = string.Format(CultureInfo.InvariantCulture, "Source {0} ; List {1} {2} {3}",
              source, entry, (decimal)row.Cells[0].Value, row.Cells["Atten"].Value);
          Program.sendCommand(source, argument, listGrid.Name);
          sentCount++;
        }
      }
    }

    Program.suppressEvents = suppress;

    return sentCount;
  }
}
