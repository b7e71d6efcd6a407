/// <summary>
/// One installation or folder found on the machine.
/// </summary>
internal sealed class FolderItem
{
    public string Descricao;        // Nome da instalação.
    public string Caminho;          // Pasta da instalação.
    public string PastaExes;        // Pasta EXES.
    public string Versao;           // Versão.
    public string Arquivo;          // Arquivo indicado na instalação.
    public bool AdgdprPresente;     // ADGDPR.SYS presente na pasta EXES.
    public bool Completa;           // Resultado da última verificação.
    public EntryKind Tipo;          // Tipo da instalação.

    /// <summary>
    /// The name upper-cased, as SystemInfo.FindFolderItem matches it.
    /// </summary>
    public string GetChave()
    {
        return Descricao.ToUpperInvariant();
    }

    /// <summary>
    /// The database family, read from the start of the name; empty when the name tells none.
    /// </summary>
    public string GetBanco()
    {
        if (Descricao.StartsWith("SQLEXPRESS"))
        {
            return "SQLEXPRESS";
        }
        if (Descricao.StartsWith("PowerSoft_MSSQL"))
        {
            return "MSSQLSERVER";
        }
        if (Descricao.StartsWith("PowerSoft-3.0"))
        {
            return "PowerSoft-3.0";
        }
        return string.Empty;
    }

    /// <summary>
    /// The folder searched for the MSSQL Server installer: the EXES folder.
    /// </summary>
    public string GetPastaInstalador()
    {
        return PastaExes;
    }
}
