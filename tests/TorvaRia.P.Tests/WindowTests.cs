/*
 * Drives OutlineExportForm through the Window helper: opening the form, clicking menus by index,
 * answering dialogs in order, reading the listed lines and closing the form. The tests share
 * Window.LogPath, files beside it and ToolchainDetector.ListedEntries. The xUnit collection keeps
 * them from running in parallel with each other, and each test resets the shared state it changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[Collection("Window")]
public class WindowTests
{
    /// <summary>
    /// These are the top-level menu indexes and File submenu indexes that Click and Menu take, so
    /// they must follow the form's menu order.
    /// </summary>
    private const int ListMenu = 0, EnableMenu = 1, RunMenu = 2, FileMenu = 3, DisableMenu = 4;
    private const int SaveItem = 0, ExportItem = 1, LoadItem = 3, OutlineItem = 5;
    /// <summary>
    /// The answers are given to the dialogs in the order those dialogs appear.
    /// </summary>
    private static readonly DialogResult Yes = DialogResult.Yes, No = DialogResult.No, Ok = DialogResult.OK;

    [Fact]
    public void StartListsTheIdentificationLines()
    {
        OutlineExportForm form = Window.Open();
        string[] lines = Window.Lines(form);
        Window.Close(form);

        Assert.Equal(new[] { "Programa", "Equipamento", "Usuário", "Sistema operacional", "Data e hora" }, lines.Select(l => l.Substring(0, 20).Trim()));
        Assert.EndsWith(Environment.MachineName, lines[1]);
    }

    [Fact]
    public void RunAppendsTheSectionsInOrderAndReportsProgress()
    {
        OutlineExportForm form = Window.Open();
        // Clicks Run and answers Yes and then No. The result holds the window titles seen at each
        // dialog, so titles[1] is the title at the second dialog.
        List<string> titles = Window.Answering(form, Window.Menu(form, RunMenu).PerformClick, Yes, No);
        string[] lines = Window.Lines(form);
        Window.Close(form);

        // Section lines are found by the SectionTag prefix and compared by suffix in order, and
        // their number must match exactly.
        string[] sections = lines.Where(l => l.StartsWith(SystemInfo.SectionTag)).ToArray();
        string[] expected =
        {
            "IDENTIFICAÇÃO DO EQUIPAMENTO", "RESUMO DO SISTEMA", "REDE", "ATUALIZAÇÕES DO WINDOWS", "INFORMACIÓN DE MICROSOFT OFFICE",
            "VERIFICANDO INSTALAÇÕES EM UM DOS SISTEMAS WINDOWS (32 OU 64 BITS)...", "UNIDADES DE REDE MAPEADAS", "INTERNET CONNECTION SETTINGS (IE)",
            "VERIFICANDO VERSÕES DO TORREZO INSTALADAS NO EQUIPAMENTO...", "1.0.MAPEAMENTO DE LOJA", "1.5^SISTEMA PDV:",
            "INSTALAÇÕES DE SISTEMA SEM PASTA", "INSTALAÇÕES NÃO CLASSIFICADAS",
        };
        Assert.Equal(expected.Length, sections.Length);
        for (int i = 0; i < expected.Length; i++)
        {
            Assert.EndsWith(expected[i], sections[i]);
        }
        // Only the first five characters of the current time in the resolved format are compared.
        Assert.StartsWith(StringResolver.Resolve(-1280048636) + DateTime.Now.ToString(StringResolver.Resolve(-1280048631)).Substring(0, 5), lines.Last());
        // At the question to save, the title shows the last section's status and a full bar.
        Assert.Contains("100", titles[1]);
        Assert.EndsWith("instalações não classificadas", titles[1]);
    }

    [Fact]
    public void SavedLogLoadsBackTheSameLines()
    {
        // The log is deleted first, so the loaded lines can only come from this save.
        File.Delete(Window.LogPath);
        OutlineExportForm form = Window.Open();
        // -1 clicks the menu itself, with no submenu item.
        Window.Click(form, RunMenu, -1, No, No);
        string[] report = Window.Lines(form);
        Window.Click(form, FileMenu, SaveItem, Ok);
        // List replaces what is shown, so the check after Load proves that Load restored the
        // lines.
        Window.Click(form, ListMenu);
        Assert.NotEqual(report, Window.Lines(form));
        Window.Click(form, FileMenu, LoadItem, Yes);
        string[] loaded = Window.Lines(form);
        Window.Close(form);

        // One report line ends in its own line break, so the same text comes back in one more line.
        Assert.Equal(File.ReadAllLines(Window.LogPath), loaded);
        Assert.Equal(string.Join("\n", report), string.Join("\n", loaded));
    }

    [Fact]
    public void SearchSelectsExactlyTheMatchingLines()
    {
        File.WriteAllLines(Window.LogPath, new[] { "Alfa loja", "beta", "LOJA central", "gama" });
        OutlineExportForm form = Window.Open();
        Window.Click(form, FileMenu, LoadItem, Yes);
        Window.Click(form, FileMenu, OutlineItem);
        SplitContainer split = form.Controls.OfType<SplitContainer>().Single();
        split.Panel1.Controls.OfType<TextBox>().Single().Text = "loja";
        ((Button)split.Panel1.Controls.Find(StringResolver.Resolve(-1280048851), false).Single()).PerformClick();
        int[] selected = Window.List(form).SelectedIndices.Cast<int>().ToArray();
        Window.Close(form);

        Assert.Equal(new[] { 0, 2 }, selected);
    }

    [Fact]
    public void OutlineTreeFollowsTheTagsAndScrollsToTheChosenHeading()
    {
        string first = SystemInfo.SectionTag + StringResolver.Resolve(-1280047864);
        List<string> log = new List<string> { "antes", first + " Um", SystemInfo.SubsectionTag + " Um.1", SystemInfo.ItemTag + " Um.1.a" };
        log.AddRange(Enumerable.Repeat("linha", 100));
        log.Add(SystemInfo.SectionTag + " Dois");
        log.AddRange(Enumerable.Repeat("linha", 100));
        File.WriteAllLines(Window.LogPath, log);
        OutlineExportForm form = Window.Open();
        Window.Click(form, FileMenu, LoadItem, Yes);
        Window.Click(form, FileMenu, OutlineItem);
        SplitContainer split = form.Controls.OfType<SplitContainer>().Single();
        TreeView tree = split.Panel1.Controls.OfType<TreeView>().Single();
        ((Button)split.Panel1.Controls.Find(StringResolver.Resolve(-1280048703), false).Single()).PerformClick();
        bool expanded = tree.Nodes[0].IsExpanded && tree.Nodes[0].Nodes[0].IsExpanded;
        tree.SelectedNode = tree.Nodes[1];
        ListBox list = Window.List(form);
        int top = list.TopIndex, selectedIndex = list.SelectedIndex;
        Window.Close(form);

        Assert.Equal(2, tree.Nodes.Count);
        Assert.Equal("1", tree.Nodes[0].Tag);
        Assert.Equal("3", tree.Nodes[0].Nodes[0].Nodes[0].Tag);
        Assert.True(expanded);
        Assert.Equal(104, selectedIndex);
        Assert.Equal(104, top);
    }

    [Fact]
    public void ExportNeedsTheCheckFileAndStopsAtTheLicence()
    {
        // The check file sits beside the log. The licence variable points at a new empty temp
        // folder.
        string checkFile = Path.Combine(Path.GetDirectoryName(Window.LogPath), StringResolver.Resolve(-1280047840));
        string licenceRoot = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(licenceRoot);
        Environment.SetEnvironmentVariable(StringResolver.Resolve(-1280047616), licenceRoot);
        File.WriteAllLines(Window.LogPath, new[] { "linha" });
        File.Delete(checkFile);
        OutlineExportForm form = Window.Open();
        Window.Click(form, FileMenu, LoadItem, Yes);
        bool enabledWithout = Window.Menu(form, FileMenu, ExportItem).Enabled;
        File.WriteAllText(checkFile, string.Empty);
        // Loading again re-evaluates whether Export is enabled, now that the check file exists.
        Window.Click(form, FileMenu, LoadItem, Yes);
        bool enabledWith = Window.Menu(form, FileMenu, ExportItem).Enabled;
        // Export must throw InvalidOperationException, and no output file may be written.
        Exception refused = Record.Exception(() => Window.Click(form, FileMenu, ExportItem));
        Window.Close(form);
        File.Delete(checkFile);
        // The variable, the check file and the licence folder are cleaned up before the asserts
        // run.
        Environment.SetEnvironmentVariable(StringResolver.Resolve(-1280047616), null);
        Directory.Delete(licenceRoot);

        Assert.False(enabledWithout);
        Assert.True(enabledWith);
        Assert.IsType<InvalidOperationException>(refused);
        Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(Window.LogPath), StringResolver.Resolve(-1280047798))));
    }

    private static List<FolderItem> Installations(params string[] names)
    {
        // Entries with an empty path and the Version30 kind, named as given.
        return names.Select(n => new FolderItem { Descricao = n, Caminho = string.Empty, Tipo = EntryKind.Version30 }).ToList();
    }

    [Fact]
    public void ListEnableAndDisableNameEachDatabaseServiceOnce()
    {
        OutlineExportForm form = Window.Open();
        // List gives one line per database service. SQLEXPRESS_LOJA maps to MSSQL$SQLEXPRESS and
        // PowerSoft_MSSQL_3.0 maps to MSSQLSERVER, while the third entry adds no line.
        ToolchainDetector.ListedEntries = Installations("SQLEXPRESS_LOJA", "PowerSoft_MSSQL_3.0", "PowerSoft-3.0 Loja");
        Window.Click(form, ListMenu);
        string[] listed = Window.Lines(form);
        // Adding SQLEXPRESS_MATRIZ must still give only two lines, each service named once.
        ToolchainDetector.ListedEntries.AddRange(Installations("SQLEXPRESS_MATRIZ"));
        Window.Click(form, EnableMenu);
        string[] enabled = Window.Lines(form);
        Window.Click(form, DisableMenu);
        string[] disabled = Window.Lines(form);
        // With no entries, List gives a single line and Enable gives none.
        ToolchainDetector.ListedEntries = null;
        Window.Click(form, ListMenu);
        string[] noneListed = Window.Lines(form);
        Window.Click(form, EnableMenu);
        string[] noneEnabled = Window.Lines(form);
        // Enable was not the last service action here. Close is given 1, the same value used after
        // a lone Enable.
        Window.Close(form, 1);

        Assert.Equal(new[] { SystemInfo.PadColumn("SQLEXPRESS_LOJA", "MSSQL$SQLEXPRESS", 40), SystemInfo.PadColumn("PowerSoft_MSSQL_3.0", "MSSQLSERVER", 40) }, listed);
        // Mono has no service manager, so each start or stop is a failure line.
        Assert.Equal(new[] { StringResolver.Get(-1280024742) + StringResolver.Get(-1280024628) + "MSSQL$SQLEXPRESS", StringResolver.Get(-1280024742) + StringResolver.Get(-1280024628) + "MSSQLSERVER" }, enabled);
        Assert.Equal(new[] { StringResolver.Get(-1280024815) + StringResolver.Get(-1280024628) + "MSSQL$SQLEXPRESS", StringResolver.Get(-1280024815) + StringResolver.Get(-1280024628) + "MSSQLSERVER" }, disabled);
        Assert.Single(noneListed);
        Assert.Empty(noneEnabled);
    }

    [Fact]
    public void ClosingWarnsOnlyWhenEnableWasTheLastServiceAction()
    {
        // ListedEntries is set before the form opens. The second form closes with 0 because
        // Disable followed Enable.
        ToolchainDetector.ListedEntries = Installations("SQLEXPRESS_LOJA");
        OutlineExportForm form = Window.Open();
        Window.Click(form, EnableMenu);
        Window.Close(form, 1);

        form = Window.Open();
        Window.Click(form, EnableMenu);
        Window.Click(form, DisableMenu);
        Window.Close(form, 0);
        ToolchainDetector.ListedEntries = null;
    }
}
