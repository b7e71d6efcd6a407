using System;
using System.Collections.Generic;

internal static class ExtraItems
{
    public static object[] Build()
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Atualizações do Windows");
        try
        {
            SystemInfo.AddHotFixes(linhas, "  ");
        }
        catch (Exception e)
        {
            // A WMI failure leaves the heading and one error line, not an empty section.
            linhas.Add("Não foi possível consultar o WMI: " + e.GetType().Name + " " + e.Message);
        }
        return linhas.ToArray();
    }
}
