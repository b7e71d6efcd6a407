using System;
using System.Collections.Generic;

internal static class SummaryItems
{
    public static object[] Build()
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Resumo do sistema");
        SystemInfo.AddHeading(linhas, 2, "Sistema operacional");
        // Each query has its own try, so a failed OS query still gives the Hardware heading and
        // table, one error line under each heading.
        try
        {
            linhas.AddRange(SystemInfo.GetOsTable());
        }
        catch (Exception e)
        {
            linhas.Add("Não foi possível consultar o WMI: " + e.GetType().Name + " " + e.Message);
        }
        SystemInfo.AddHeading(linhas, 2, "Hardware");
        try
        {
            linhas.AddRange(SystemInfo.GetHardwareTable());
        }
        catch (Exception e)
        {
            linhas.Add("Não foi possível consultar o WMI: " + e.GetType().Name + " " + e.Message);
        }
        return linhas.ToArray();
    }
}
