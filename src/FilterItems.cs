/*
 * Builds report lines for the installations whose path is empty or names no existing directory.
 * The lines sit under a level-1 heading, and the file adds one fallback line when no installation
 * qualifies.
 */
using System.Collections.Generic;
using System.IO;

internal static class FilterItems
{
    /// <summary>
    /// Lists the system installations whose folder is empty or does not exist.
    /// </summary>
    public static object[] Build(List<FolderItem> instalacoes)
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Instalações de sistema sem pasta");
        // The list holds only the heading lines here, so an unchanged count after the loop means
        // no installation was added.
        int cabecalho = linhas.Count;
        foreach (FolderItem instalacao in instalacoes)
        {
            if (string.IsNullOrEmpty(instalacao.Caminho) || !Directory.Exists(instalacao.Caminho))
            {
                linhas.Add(SystemInfo.PadColumn(instalacao.Descricao, instalacao.Caminho, 40));
            }
        }
        if (linhas.Count == cabecalho)
        {
            linhas.Add("Não há instalações de sistema sem pasta.");
        }
        return linhas.ToArray();
    }
}
