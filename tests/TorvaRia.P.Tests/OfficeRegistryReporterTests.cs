/*
 * Tests OfficeRegistryReporter against registry values that Scratch plants and removes. The tests
 * cover the extension warning, the Outlook block and the class-server lookup.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class OfficeRegistryReporterTests
{
    /// <summary>
    /// Found and NotFound are compared with whole report lines by equality, so any change to the
    /// text breaks these tests.
    /// </summary>
    private const string Found = "Se han encontrado “addins” de Explorer que pueden provocar un mal funcionamiento. Consulte la lista para mas información.";
    private const string NotFound = "No se han encontrado ningún “addins” de Explorer que puedan provocar un mal funcionamiento.";

    [Fact]
    public void ExtensionWarningShowsOnlyForAKeywordExtension()
    {
        // The clean report is taken before any key is planted, so this test assumes the machine
        // has no keyword extension of its own.
        string[] clean = OfficeRegistryReporter.BuildSystemReport();
        string[] infected;
        using (Scratch scratch = new Scratch())
        {
            scratch.Key(Registry.CurrentUser, @"Software\Microsoft\Internet Explorer\Extensions", "WinSock helper", @"C:\Keyword\helper.dll");
            infected = OfficeRegistryReporter.BuildSystemReport();
        }

        // The clean report prints NotFound three times. One keyword extension turns exactly one of
        // those lines into Found and leaves two.
        Assert.Equal(3, clean.Count(l => l == NotFound));
        Assert.DoesNotContain(Found, clean);
        Assert.Contains("ERROR: Internet_Connection_Settings_2 Explorer Extension contenía texto 'KEYWORD'", infected);
        Assert.Single(infected, Found);
        Assert.Equal(2, infected.Count(l => l == NotFound));
    }

    [Fact]
    public void OutlookBlockShowsOutlooksPath()
    {
        using (Scratch scratch = new Scratch())
        {
            // The default value is the full path, as Windows writes it; it holds no version number.
            string outlook = scratch.File("OUTLOOK.EXE");
            scratch.Key(Registry.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE", string.Empty, outlook);
            string[] lines = OfficeRegistryReporter.BuildOfficeReport();
            int block = System.Array.IndexOf(lines, SystemInfo.SubsectionTag + "Información del ejecutable de Outlook");

            // The default value holds no version number, so the block shows version 0 and the
            // unknown-Office label.
            Assert.Equal("Versión de Office: 0 [Microsoft Office (desconocida)]", lines[block + 1]);
            Assert.Equal("Ruta de instalación: " + outlook, lines[block + 2]);
        }
    }

    [Fact]
    public void ClassServerIsLookedUpUnderTheClassesRoot()
    {
        using (Scratch scratch = new Scratch())
        {
            scratch.Key(Registry.ClassesRoot, @"AutoConfigURL\Insertable", string.Empty, scratch.File("srv.exe"));
            string[] lines = OfficeRegistryReporter.BuildSystemReport();

            // The planted class server is reported as found three times.
            Assert.Equal(3, lines.Count(l => l.EndsWith(@" AutoConfigURL\Insertable encontrada.")));
        }
    }
}
