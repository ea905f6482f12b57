using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The program keeps its state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program as Main does, in file mode, in a new working folder, and records what it
/// sends.
/// </summary>
static class Run
{
    static readonly string dataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

    /// <summary>
    /// withData copies the replies of tests/data (DALL.txt, Freq.txt, List1.txt ...) into the folder.
    /// </summary>
    public static MainForm Start(string model = "5009", bool withData = true)
    {
        string folder = Path.Combine(Path.GetTempPath(), "V5009CM-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        if (withData)
            foreach (string file in Directory.GetFiles(dataFolder))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
        Directory.SetCurrentDirectory(folder);
        Program.logFile = null;
        Program.start(new[] { model });
        return Program.mainForm;
    }

    /// <summary>
    /// The commands sent while the action runs, read from a log file: in file mode the log holds
    /// the commands alone.
    /// </summary>
    public static string[] Sent(Action action)
    {
        string path = Path.GetFullPath("sent.log");
        Program.logFile = new LogFile(path, false);
        Program.logFile.Open();
        try
        {
            action();
        }
        finally
        {
            Program.logFile.Close();
            Program.logFile = null;
        }
        return File.ReadAllLines(path);
    }

    public static void Click(string name)
    {
        Find(Program.mainForm.menuStrip.Items, name).PerformClick();
    }

    static ToolStripItem Find(ToolStripItemCollection items, string name)
    {
        foreach (ToolStripMenuItem item in items)
        {
            ToolStripItem found = (item.Name == name) ? item : Find(item.DropDownItems, name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Calls a control's protected On... method, as a user's action would.
    /// </summary>
    public static void Raise(Control control, string method, EventArgs args)
    {
        control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null,
            new[] { args.GetType() }, null).Invoke(control, new object[] { args });
    }

    public static DataGridView Grid(int source)
    {
        return Program.mainForm.listPanel.Controls.OfType<DataGridView>().ElementAt(source - 1);
    }
}
