using System;
using System.Collections.Generic;

internal static class GroupItems
{
    public static object[] Build()
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Rede");
        try
        {
            linhas.AddRange(SystemInfo.GetNetworkTable());
        }
        catch (Exception e)
        {
            // A WMI failure leaves the heading and one error line instead of the network table.
            linhas.Add("Não foi possível consultar o WMI: " + e.GetType().Name + " " + e.Message);
        }
        return linhas.ToArray();
    }
}
