/*
 * Tests the installer scan and the per-kind checks of ToolchainDetector, its private
 * CheckDuplicates method through reflection, and SystemInfo.FindFolderItem. Scratch plants
 * registry keys and files and removes them when disposed, so each test starts from the real
 * machine state.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class InstallationTests
{
    /// <summary>
    /// Fake products are planted under this LocalMachine path for the installer scan to read.
    /// </summary>
    private const string UserData = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData";

    [Fact]
    public void InstallerScanListsTheProductsInNameOrder()
    {
        using (Scratch scratch = new Scratch())
        {
            // After the key path, Key takes name and value pairs. Only p1 has an InstallLocation,
            // and that path shows in its report line.
            scratch.Key(Registry.LocalMachine, UserData + @"\p1", "DisplayName", "Zeta Loja", "DisplayVersion", "3.0.7", "Publisher", "PowerSoft-3.0 Ltda", "InstallLocation", scratch.Folder);
            scratch.Key(Registry.LocalMachine, UserData + @"\p2", "DisplayName", "Alfa Loja", "DisplayVersion", "2.1", "Publisher", "A3RPA");
            // No Publisher value at all: it reads as empty, and the name alone accepts it.
            scratch.Key(Registry.LocalMachine, UserData + @"\p3", "DisplayName", "Microsoft Shared Tools", "DisplayVersion", "1.0");
            // This product is expected to be left out by both its name and its publisher, as the
            // last assertion checks.
            scratch.Key(Registry.LocalMachine, UserData + @"\p4", "DisplayName", "Outro Produto", "DisplayVersion", "9.9", "Publisher", "Contoso");

            string[] lines = ToolchainDetector.BuildReport();

            // Zeta was planted first but is listed last, so ScannedEntries must be sorted by
            // Descricao and not kept in registry order.
            Assert.Equal(new[] { "Alfa Loja", "Microsoft Shared Tools", "Zeta Loja" }, ToolchainDetector.ScannedEntries.Select(e => e.Descricao));
            // A report row pads the name to 40, the version to 15 and the path to 80, with three
            // spaces between the columns.
            Assert.Contains(string.Format("{0,-40}   {1,-15}   {2,-80}", "Zeta Loja", "3.0.7", scratch.Folder), lines);
            Assert.DoesNotContain(lines, l => l.Contains("Outro Produto"));
        }
    }

    /// <summary>
    /// Returns the lines after the heading that ends in "ANALISANDO" and the upper-cased name, up
    /// to the first empty line. If no heading matches, FindIndex gives -1 and Skip(0) starts from
    /// the top of the report.
    /// </summary>
    private static string[] Checked(string[] lines, string name)
    {
        int heading = System.Array.FindIndex(lines, l => l.EndsWith("ANALISANDO " + name.ToUpper()));
        return lines.Skip(heading + 1).TakeWhile(l => l.Length > 0).ToArray();
    }

    [Fact]
    public void EachKindGetsItsOwnChecks()
    {
        using (Scratch scratch = new Scratch())
        {
            string complete = Path.GetDirectoryName(scratch.File(@"completa/Nucleus32.dll"));
            scratch.File(@"completa/CPF.EXE");
            string incomplete = Directory.CreateDirectory(Path.Combine(scratch.Folder, "incompleta")).FullName;
            string noConf = Path.GetDirectoryName(scratch.File(@"semconf/PDBADGer.SQL"));
            string missing = Path.Combine(scratch.Folder, "ausente");
            // An upgrader without version info: Nucleus32.dll is restored, and the upgrader writes its result file.
            string upgrade = Path.GetDirectoryName(scratch.File(@"upgrade/Conf.sys"));
            Directory.CreateDirectory(Path.Combine(upgrade, "TORREZO"));
            // The fake upgrader is a shell script that writes its result file in its working
            // folder. The chmod call, which waits for its exit, must set the execute bit before
            // the scan tries to run the script.
            File.WriteAllText(Path.Combine(upgrade, "UpgraderDev.exe"), "#!/bin/sh\necho ok > ResultadoUpgrader.txt\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(upgrade, "UpgraderDev.exe")).WaitForExit();
            List<FolderItem> entries = new List<FolderItem>
            {
                new FolderItem { Descricao = "Vazia", Caminho = string.Empty, Tipo = EntryKind.Version31 },
                new FolderItem { Descricao = "Ausente", Caminho = missing, Tipo = EntryKind.Version31 },
                new FolderItem { Descricao = "Completa", Caminho = complete, Tipo = EntryKind.Version31 },
                new FolderItem { Descricao = "Incompleta", Caminho = incomplete, Tipo = EntryKind.Version31 },
                new FolderItem { Descricao = "SemConf", Caminho = noConf, Arquivo = "PDBADGer.SQL", Tipo = EntryKind.Version30 },
                new FolderItem { Descricao = "Atalho", Caminho = complete, Tipo = EntryKind.Link },
                new FolderItem { Descricao = "PowerSoft-3.0 Upgrade", Caminho = upgrade, Arquivo = "UpgraderDev.exe", Tipo = EntryKind.Version30 },
            };

            // ReportEntries writes each entry's checks and sets Completa on each entry in the
            // list.
            string[] lines = ToolchainDetector.ReportEntries(entries);

            Assert.Equal(new[] { "ATENÇÃO: Instalação com pasta de instalação inválida." }, Checked(lines, "Vazia"));
            Assert.Equal(new[] { "ATENÇÃO: Pasta de instalação não encontrada: " + missing }, Checked(lines, "Ausente"));
            Assert.Equal("Pasta de instalação: " + complete, Checked(lines, "Completa")[0]);
            Assert.DoesNotContain(Checked(lines, "Completa"), l => l.StartsWith("ATENÇÃO"));
            // The first checked line is skipped, and the missing-files warning must be the only
            // other content.
            Assert.Equal(new[] { "ATENÇÃO: Instalação do Incompleta", "Arquivos indispensáveis não encontrados. Assim sendo, por favor, procure a interveniência da Equipe de Suporte Técnico." }, Checked(lines, "Incompleta").Skip(1));
            Assert.Equal("ATENÇÃO: Instalação do SemConf", Checked(lines, "SemConf")[1]);
            Assert.StartsWith("Verifique se os arquivos de configuração \"" + Path.Combine(noConf, "Conf.sys"), Checked(lines, "SemConf")[2]);
            // An entry of the Link kind gets a heading but no checked lines.
            Assert.Empty(Checked(lines, "Atalho"));
            Assert.DoesNotContain(lines, l => l.StartsWith("Não foi possível executar"));
            Assert.False(File.Exists(Path.Combine(upgrade, "TORREZO", "Nucleus32.dll")));
            // Completa is true only for the complete folder and the upgrader, in list order.
            Assert.Equal(new[] { false, false, true, false, false, false, true }, entries.Select(e => e.Completa));
        }
    }

    [Fact]
    public void SameNameInAnotherFolderIsAlerted()
    {
        // CheckDuplicates is private and static, so the test reaches it by reflection. An
        // exception inside it would surface wrapped in a TargetInvocationException.
        MethodInfo checkDuplicates = typeof(ToolchainDetector).GetMethod("CheckDuplicates", BindingFlags.NonPublic | BindingFlags.Static);
        List<FolderItem> listed = new List<FolderItem> { new FolderItem { Descricao = "PowerSoft_MSSQL_3.0 Loja", Caminho = "/opt/loja", Tipo = EntryKind.Version30 } };
        List<string> elsewhere = new List<string>(), sameFolder = new List<string>();

        // The name differs only in case and the folder differs, so one alert is expected. The
        // alert uses the listed entry's spelling.
        checkDuplicates.Invoke(null, new object[] { listed, new List<FolderItem> { new FolderItem { Descricao = "POWERSOFT_MSSQL_3.0 LOJA", Caminho = "/opt/outra" } }, elsewhere });
        // The same name in the same folder gives no alert.
        checkDuplicates.Invoke(null, new object[] { listed, new List<FolderItem> { new FolderItem { Descricao = "PowerSoft_MSSQL_3.0 Loja", Caminho = "/opt/loja" } }, sameFolder });

        Assert.Equal(new[] { "Não execute a versão PowerSoft_MSSQL_3.0 Loja enquanto as versões do sistema estiverem abertas" }, elsewhere);
        Assert.Empty(sameFolder);
    }

    [Fact]
    public void ExactNameWinsOverAnEarlierPrefix()
    {
        List<FolderItem> items = new List<FolderItem> { new FolderItem { Descricao = "Sistema PDV Antigo" }, new FolderItem { Descricao = "Sistema PDV" } };

        // A case-insensitive exact match wins over an earlier prefix match. A prefix alone picks
        // the first item, and no match gives null.
        Assert.Same(items[1], SystemInfo.FindFolderItem(items, "SISTEMA PDV"));
        Assert.Same(items[0], SystemInfo.FindFolderItem(items, "sistema"));
        Assert.Null(SystemInfo.FindFolderItem(items, "Loja"));
    }
}
