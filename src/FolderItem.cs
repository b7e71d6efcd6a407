using System.IO;

/// <summary>
/// One installation or folder found on the machine.
/// </summary>
internal sealed class FolderItem
{
    public string cw;       // Nome da instalação.
    public string cx;       // Pasta da instalação.
    public string cy;       // Pasta EXES.
    public string cz;       // Versão.
    public string dd;       // Arquivo indicado na instalação.
    public bool da;         // ADGDPR.SYS presente na pasta EXES.
    public bool db;         // Resultado da última verificação.
    public EntryKind dc;    // Tipo da instalação.

    public string Descricao { get { return cw; } }
    public string Caminho { get { return cx; } }
    public EntryKind Tipo { get { return dc; } }

    /// <summary>
    /// The name upper-cased, as SystemInfo.FindFolderItem matches it.
    /// </summary>
    public string _mask { get { return cw.ToUpperInvariant(); } }

    public string GetChave()
    {
        return _mask;
    }

    /// <summary>
    /// The database family, read from the start of the name; empty when the name tells none.
    /// </summary>
    public string de()
    {
        if (cw.StartsWith("SQLEXPRESS"))
        {
            return "SQLEXPRESS";
        }
        if (cw.StartsWith("PowerSoft_MSSQL"))
        {
            return "MSSQLSERVER";
        }
        if (cw.StartsWith("PowerSoft-3.0"))
        {
            return "PowerSoft-3.0";
        }
        return string.Empty;
    }

    /// <summary>
    /// The folder searched for the MSSQL Server installer: the EXES folder.
    /// </summary>
    public string df()
    {
        return cy;
    }
}
