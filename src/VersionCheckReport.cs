/*
 * Builds report lines about an installed program's version, read from the file version of an
 * executable found in two folders. Diagnostics_P_Dados looks up the folder item keyed "SISTEMA
 * PDV" and, when it is found, checks the WKpdv folder under its path. It then always checks a
 * folder under the user's ApplicationData. Both checks append headings and result lines to the
 * shared list, which is returned as an array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

internal sealed class VersionCheckReport
{
    public static string[] Diagnostics_P_Dados(List<FolderItem> listDriver)
    {
        List<string> lines = new List<string>();

        SystemInfo.AddHeading(lines, 1, "1.5^Sistema PDV:");

        FolderItem drv = SystemInfo.FindFolderItem(listDriver, "SISTEMA PDV");
        if (drv == null)
        {
            // A missing item does not stop the AppData section from running.
            lines.Add("SISTEMA PDV não encontrado ^0");
        }
        else
        {
            // The bool result is ignored, because its failure lines are already in the list.
            Diagnostics_P_Dados_SisPdvDir(drv.Caminho, lines);
        }
        lines.Add(string.Empty);

        Diagnostics_P_Dados_AppData(lines);
        lines.Add(string.Empty);

        string[] ret = lines.ToArray();
        lines.Clear();
        return ret;
    }

    /// <summary>
    /// Buscar informações do sistema PDV em pasta contida dentro do sistema PDV (\WKpdv)
    /// </summary>
    private static bool Diagnostics_P_Dados_SisPdvDir(string pathWkPdv, List<string> getResult)
    {
        // Each check stops at the first failure, so the report shows only the earliest missing
        // piece: folder, executable, version text or a parsable version.
        SystemInfo.AddHeading(getResult, 2, "2.1.Pasta \\WKpdv (Raiz) ");
        string directoryWkPdv = Path.Combine(pathWkPdv, @"WKpdv");
        getResult.Add("1.1.Pasta: " + directoryWkPdv);
        if (!Directory.Exists(directoryWkPdv))
        {
            getResult.Add("Pasta Inexistente: " + directoryWkPdv);
            return false;
        }

        string pdvEcfShellFile = Path.Combine(directoryWkPdv, @"sys\PdvEcfShell.exe");

        if (!File.Exists(pdvEcfShellFile))
        {
            getResult.Add("Arquivo Inexistente no sistema PDV: " + pdvEcfShellFile);
            return false;
        }

        FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(pdvEcfShellFile);
        // FileVersion is null or blank when the executable carries no version resource; that case
        // gets its own line before parsing is tried.
        if (string.IsNullOrWhiteSpace(fileVersionInfo.FileVersion))
        {
            getResult.Add("Sistema PDV sem versão no arquivo: " + pdvEcfShellFile);
            return false;
        }

        Version version;
        if (!Version.TryParse(fileVersionInfo.FileVersion, out version))
        {
            getResult.Add("Sistema PDV sem versão Valida: " + pdvEcfShellFile + "-Leitura da Versão no arquivo:");
            return false;
        }

        getResult.Add("Versão Sistema PDV: " + version.ToString());
        return true;
    }

    /// <summary>
    /// Buscar informações do sistema PDV na pasta de dados do usuário (AppData)
    /// </summary>
    private static void Diagnostics_P_Dados_AppData(List<string> listResult)
    {
        SystemInfo.AddHeading(listResult, 2, "2.1.Pasta AppData\\Rodando\\WKPServer");
        // Both later paths are built from this one base folder.
        string appDataDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        string directoryWkPdv = Path.Combine(appDataDir, "Rodando\\WKPServer");
        listResult.Add("1.1.Pasta: " + directoryWkPdv);
        if (!Directory.Exists(directoryWkPdv))
        {
            listResult.Add("Pasta Inexistente: " + directoryWkPdv);
            return;
        }

        string pdvEcfShellFile = Path.Combine(directoryWkPdv, @"sys\PdvEcfShell.exe");

        // Unlike the WKpdv check, failures from here on fall through instead of returning, so the
        // 2.2 section is written whenever the WKPServer folder exists.
        if (!File.Exists(pdvEcfShellFile))
        {
            listResult.Add("Arquivo Inexistente no sistema PDV: " + pdvEcfShellFile);
        }
        else
        {
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(pdvEcfShellFile);
            if (string.IsNullOrWhiteSpace(fileVersionInfo.FileVersion))
            {
                listResult.Add("Sistema PDV sem versão no arquivo: " + pdvEcfShellFile);
            }
            else
            {
                Version version;
                if (!Version.TryParse(fileVersionInfo.FileVersion, out version))
                {
                    listResult.Add("Sistema PDV sem versão Valida: " + pdvEcfShellFile + "-Leitura da Versão no arquivo:");
                }
                else
                {
                    listResult.Add("Versão Sistema PDV: " + version.ToString());
                }
            }
        }

        SystemInfo.AddHeading(listResult, 2, "2.2.Pasta AppData\\Rodando");
        // Both paths are passed with false for the two flags and the return values are not used,
        // so any lines here come from CheckFile itself.
        SystemInfo.CheckFile(Path.Combine(appDataDir, "Rodando"), listResult, false, false);
        SystemInfo.CheckFile(Path.Combine(appDataDir, "Local\\WKPServer"), listResult, false, false);
    }
}
