using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The file patterns that SystemInfo.CheckFiles expands, and the database services of the
/// installations.
/// </summary>
internal static class ComponentKeys
{
    // Por instalação, relativos à pasta da instalação.
    public static readonly string[] ConfSys = { "Conf.sys" };
    public static readonly string[] ExesIni = { @"EXES\*.ini" };
    public static readonly string[] InstallationLogs = { "*.log" };
    public static readonly string[] AdgdprSys = { @"EXES\ADGDPR.SYS" };
    public static readonly string[] ExesLogs = { @"EXES\*.log" };

    // Do equipamento, a partir das variáveis de ambiente.
    public static readonly string[] ConfiguraBdeIni = { @"%WINDIR%\ConfiguraBDE.ini" };
    public static readonly string[] FisUtilIni = { @"%WINDIR%\FisUtil.ini" };
    public static readonly string[] TempLogs = { @"%TEMP%\PowerSoft*.log" };
    public static readonly string[] AppDataLogs = { @"%APPDATA%\PowerSoft\*.log" };
    public static readonly string[] PowerSoftIni = { @"%WINDIR%\PowerSoft.ini" };
    public static readonly string[] ProgramDataTxt = { @"%ProgramData%\PowerSoft\*.txt" };

    /// <summary>
    /// Expands the environment variables; a relative pattern is joined to the installation folder
    /// when an installation is given.
    /// </summary>
    public static string ExpandPath(string pattern, FolderItem folder)
    {
        string caminho = Environment.ExpandEnvironmentVariables(pattern);
        if (folder != null && !Path.IsPathRooted(caminho))
        {
            caminho = Path.Combine(folder.Caminho, caminho);
        }
        return caminho;
    }

    /// <summary>
    /// Lists each installation that has a database service, with that service.
    /// </summary>
    public static string[] Apply(List<FolderItem> entries)
    {
        List<string> linhas = new List<string>();
        foreach (FolderItem item in entries ?? new List<FolderItem>())
        {
            string servico = GetService(item);
            if (servico != null)
            {
                linhas.Add(SystemInfo.PadColumn(item.Descricao, servico, 40));
            }
        }
        if (linhas.Count == 0)
        {
            linhas.Add("Não há instalações com serviço de banco de dados.");
        }
        return linhas.ToArray();
    }

    /// <summary>
    /// Starts (start) or stops each distinct database service of the installations once.
    /// </summary>
    public static string[] Apply(List<FolderItem> entries, bool start)
    {
        List<string> linhas = new List<string>();
        List<string> servicos = new List<string>();
        foreach (FolderItem item in entries ?? new List<FolderItem>())
        {
            string servico = GetService(item);
            if (servico != null && !servicos.Contains(servico))
            {
                servicos.Add(servico);
                linhas.Add(SystemInfo.ControlService(servico, start));
            }
        }
        return linhas.ToArray();
    }

    private static string GetService(FolderItem item)
    {
        switch (item.GetBanco())
        {
            case "MSSQLSERVER":
                return "MSSQLSERVER";
            case "SQLEXPRESS":
                return "MSSQL$SQLEXPRESS";
        }
        return null;
    }
}
