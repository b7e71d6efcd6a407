using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class OfficeRegistryReporterTests
{
    /// <summary>
    /// Both texts must match the report exactly, curly quotes and accents included.
    /// </summary>
    private const string Found = "Se han encontrado “addins” de Explorer que pueden provocar un mal funcionamiento. Consulte la lista para mas información.";
    private const string NotFound = "No se han encontrado ningún “addins” de Explorer que puedan provocar un mal funcionamiento.";

    [Fact]
    public void ExtensionWarningShowsOnlyForAKeywordExtension()
    {
        // Built before the extension key exists, so it shows the machine without that extension.
        string[] clean = OfficeRegistryReporter.BuildSystemReport();
        string[] infected;
        using (Scratch scratch = new Scratch())
        {
            scratch.Key(Registry.CurrentUser, @"Software\Microsoft\Internet Explorer\Extensions", "WinSock helper", @"C:\Keyword\helper.dll");
            infected = OfficeRegistryReporter.BuildSystemReport();
        }

        // A clean report has the no-addin line three times; one extension turns exactly one of
        // them into the found line.
        Assert.Equal(3, clean.Count(l => l == NotFound));
        Assert.DoesNotContain(Found, clean);
        // The path says Keyword in mixed case while the line names KEYWORD, so the match ignores
        // case.
        Assert.Contains("ERROR: Internet_Connection_Settings_2 Explorer Extension contenía texto 'KEYWORD'", infected);
        Assert.Single(infected, Found);
        Assert.Equal(2, infected.Count(l => l == NotFound));
    }

    [Fact]
    public void OutlookBlockShowsOutlooksPath()
    {
        using (Scratch scratch = new Scratch())
        {
            string outlook = scratch.File("OUTLOOK.EXE");
            // The App Paths default value is a folder with a trailing slash; the report must still
            // show the file's own path.
            scratch.Key(Registry.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\App Paths\OUTLOOK.EXE", string.Empty, scratch.Folder + "/");
            string[] lines = OfficeRegistryReporter.BuildOfficeReport();
            int block = System.Array.IndexOf(lines, SystemInfo.SubsectionTag + "Información del ejecutable de Outlook");

            // The path is the second line below the subsection heading.
            Assert.Equal("Ruta de instalación: " + outlook, lines[block + 2]);
        }
    }
}
