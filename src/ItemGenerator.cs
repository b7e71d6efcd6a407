using System;
using System.Collections.Generic;
using System.Reflection;

internal static class ItemGenerator
{
    /// <summary>
    /// The identification lines: at start (inicio) the lines alone, in a report run under their
    /// own section heading.
    /// </summary>
    public static object[] Generate(bool inicio)
    {
        List<string> linhas = new List<string>();
        if (!inicio)
        {
            SystemInfo.AddHeading(linhas, 1, "Identificação do equipamento");
        }
        AssemblyName programa = Assembly.GetExecutingAssembly().GetName();
        linhas.Add(SystemInfo.PadColumn("Programa", programa.Name + " " + programa.Version, 20));
        linhas.Add(SystemInfo.PadColumn("Equipamento", Environment.MachineName, 20));
        linhas.Add(SystemInfo.PadColumn("Usuário", Environment.UserName, 20));
        linhas.Add(SystemInfo.PadValueColumn("Win32_OperatingSystem", "Caption", "Sistema operacional", 20));
        linhas.Add(SystemInfo.PadColumn("Data e hora", DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), 20));
        return linhas.ToArray();
    }
}
