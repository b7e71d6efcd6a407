/*
 * Tests single report sections: the Office versions list, installations without a folder,
 * unclassified installations, command output splitting, the PDV AppData part and the WMI failure
 * lines. Some of these tests set static state and reset it before their assertions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class ReportSectionTests
{
    private const string Uninstall = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

    /// <summary>
    /// Returns up to count lines after the first exact match of line. If there is no match, IndexOf
    /// gives -1 and the lines are taken from the start.
    /// </summary>
    private static string[] After(string[] lines, string line, int count)
    {
        return lines.Skip(System.Array.IndexOf(lines, line) + 1).Take(count).ToArray();
    }

    [Fact]
    public void OfficeVersionsListOnlyOfficeProductsInNameOrder()
    {
        using (Scratch scratch = new Scratch())
        {
            scratch.Key(Registry.LocalMachine, Uninstall + @"\o1", "DisplayName", "Microsoft Office Standard 2016", "DisplayVersion", "16.0.4266");
            scratch.Key(Registry.LocalMachine, Uninstall + @"\o2", "DisplayName", "Microsoft Office Access Runtime", "DisplayVersion", "15.0.4569");
            scratch.Key(Registry.LocalMachine, Uninstall + @"\x1", "DisplayName", "Contoso Tool", "DisplayVersion", "1.0");
            // OfficeProducts is a static snapshot, so Initialize must run after the keys are
            // planted.
            SystemDiagnostics.Initialize();
            string[] lines = OfficeRegistryReporter.BuildOfficeReport();

            // A blank line follows the heading. After it, Access Runtime comes before Standard
            // 2016 even though o1 was planted first, because the list is in name order.
            Assert.Equal(new[] { string.Empty, SystemInfo.PadColumn("Microsoft Office Access Runtime", "15.0.4569", 60), SystemInfo.PadColumn("Microsoft Office Standard 2016", "16.0.4266", 60) }, After(lines, "Versiones instaladas", 3));
            Assert.DoesNotContain(lines, l => l.Contains("Contoso"));
        }
        // The scratch keys are gone here, so re-initializing empties the table. This shows the
        // empty case and keeps the products out of the other tests.
        SystemDiagnostics.Initialize();

        Assert.Contains("No hay productos", OfficeRegistryReporter.BuildOfficeReport());
    }

    [Fact]
    public void SystemInstallationsWithoutFolderAreListed()
    {
        using (Scratch scratch = new Scratch())
        {
            string missing = Path.Combine(scratch.Folder, "ausente");
            object[] lines = FilterItems.Build(new List<FolderItem>
            {
                new FolderItem { Descricao = "Sem pasta", Caminho = missing },
                new FolderItem { Descricao = "Com pasta", Caminho = scratch.Folder },
                new FolderItem { Descricao = "Vazia", Caminho = string.Empty },
            });

            // The level-1 heading takes the first two lines. The rows keep input order, the
            // existing folder is left out, and the empty path is listed.
            Assert.Equal(new[] { SystemInfo.PadColumn("Sem pasta", missing, 40), SystemInfo.PadColumn("Vazia", string.Empty, 40) }, lines.Skip(2));
            Assert.Equal("Não há instalações de sistema sem pasta.", FilterItems.Build(new List<FolderItem> { new FolderItem { Descricao = "Com pasta", Caminho = scratch.Folder } }).Last());
        }
    }

    [Fact]
    public void OnlyUnknownInstallationsAreUnclassified()
    {
        // ListedEntries is static and shared, so it is reset to null right after the build and
        // before the asserts, which keeps a failure from leaking into other tests.
        ToolchainDetector.ListedEntries = new List<FolderItem>
        {
            new FolderItem { Descricao = "Desconhecida", Caminho = "/opt/a", Tipo = EntryKind.Unknown },
            new FolderItem { Descricao = "PowerSoft-3.0 Loja", Caminho = "/opt/b", Tipo = EntryKind.Version30 },
        };
        object[] lines = SystemDiagnostics.BuildUnclassifiedReport();
        ToolchainDetector.ListedEntries = null;

        Assert.Equal(new[] { SystemInfo.PadColumn("Desconhecida", "/opt/a", 40) }, lines.Skip(2));
    }

    [Fact]
    public void CommandOutputKeepsEveryLinePastShortRange()
    {
        List<string> lines = new List<string>();
        // Each of the 17000 lines ends in CRLF, and exactly 17000 entries must come out, so the
        // final line break adds no empty entry.
        SystemInfo.AddLines(lines, string.Concat(Enumerable.Range(0, 17000).Select(i => "linha " + i + "\r\n")), string.Empty);

        Assert.Equal(17000, lines.Count);
        Assert.Equal("linha 16999", lines.Last());
    }

    [Fact]
    public void PdvAppDataPartChecksTheAppDataFolders()
    {
        string appData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        // The folders are created in the real ApplicationData folder and deleted before the
        // asserts run.
        Directory.CreateDirectory(Path.Combine(appData, "Rodando", "WKPServer"));
        string[] lines = VersionCheckReport.Diagnostics_P_Dados(new List<FolderItem>());
        Directory.Delete(Path.Combine(appData, "Rodando"), true);

        Assert.Contains(lines, l => l.EndsWith(StringResolver.Get(-1280028659) + Path.Combine(appData, "Rodando")));
        Assert.Contains(lines, l => l.EndsWith(StringResolver.Get(-1280028659) + Path.Combine(appData, "Local\\WKPServer")));
    }

    [Fact]
    public void WmiFailureIsOneLineUnderEachHeading()
    {
        // The WMI queries fail here. Of the 8 lines, indexes 4 and 7 are the failure lines, one
        // under each heading.
        string[] lines = SummaryItems.Build().Cast<string>().ToArray();

        Assert.Equal(8, lines.Length);
        Assert.StartsWith("Não foi possível consultar o WMI: ", lines[4]);
        Assert.StartsWith("Não foi possível consultar o WMI: ", lines[7]);
    }
}
