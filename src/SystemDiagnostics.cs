/*
 * Builds report sections from the registry, from a command's output and from ToolchainDetector's
 * shared entry list. Initialize fills the static OfficeProducts table once, and code that reads
 * the table sees only what the last call found. BuildUnclassifiedReport reads
 * ToolchainDetector.ListedEntries, which must be set and not null before it runs, because the
 * foreach throws on null.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

internal static class SystemDiagnostics
{
    /// <summary>
    /// The installed Microsoft Office products, keyed by name.
    /// </summary>
    public static SortedList<string, string> OfficeProducts = new SortedList<string, string>();

    /// <summary>
    /// Fills OfficeProducts from the Uninstall keys of both registry views.
    /// </summary>
    public static void Initialize()
    {
        // The table is cleared first, so a second call reflects only the keys present now and not
        // products that have since been removed.
        OfficeProducts.Clear();
        // The 64-bit view is read first, then the 32-bit view. A product listed with the same
        // DisplayName in both views ends with the 32-bit entry, because the indexer overwrites the
        // earlier value.
        foreach (bool registry64 in new[] { true, false })
        {
            using (RegistryKey chave = SystemInfo.OpenRegistryKey(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", registry64))
            {
                // A view that cannot be opened gives null and is skipped.
                if (chave == null)
                {
                    continue;
                }
                foreach (string nomeSubChave in chave.GetSubKeyNames())
                {
                    using (RegistryKey subChave = chave.OpenSubKey(nomeSubChave, false))
                    {
                        // A subkey that cannot be opened gives a null subChave, and the
                        // null-conditional then makes nome null, so that subkey is skipped.
                        string nome = subChave?.GetValue("DisplayName") as string;
                        if (nome != null && nome.StartsWith("Microsoft Office"))
                        {
                            // Keys are product names in a SortedList, so the report comes out in
                            // name order. For example, "Microsoft Office Access Runtime" comes
                            // before "Microsoft Office Standard 2016" whatever the registry order.
                            OfficeProducts[nome] = SystemInfo.PadColumn(nome, subChave.GetValue("DisplayVersion") as string, 60);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The mapped network drives, as "net use" lists them.
    /// </summary>
    public static object[] BuildReport()
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Unidades de rede mapeadas");
        try
        {
            SystemInfo.AddLines(linhas, SystemInfo.RunProcess("net", "use"), "  ");
        }
        catch (Exception e)
        {
            // Any failure of the command becomes one report line holding the exception type and
            // message, so the rest of the report still gets built.
            linhas.Add("Não foi possível executar \"net use\": " + e.GetType().Name + " " + e.Message);
        }
        return linhas.ToArray();
    }

    /// <summary>
    /// The installations found in the registry whose kind is still Unknown.
    /// </summary>
    public static object[] BuildUnclassifiedReport()
    {
        List<string> linhas = new List<string>();
        SystemInfo.AddHeading(linhas, 1, "Instalações não classificadas");
        int cabecalho = linhas.Count;
        foreach (FolderItem instalacao in ToolchainDetector.ListedEntries)
        {
            if (instalacao.Tipo == EntryKind.Unknown)
            {
                linhas.Add(SystemInfo.PadColumn(instalacao.Descricao, instalacao.Caminho, 40));
            }
        }
        if (linhas.Count == cabecalho)
        {
            linhas.Add("Não há instalações não classificadas.");
        }
        return linhas.ToArray();
    }
}
