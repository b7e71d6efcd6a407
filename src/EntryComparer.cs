using System.Collections.Generic;

/// <summary>
/// Orders installations by name, ignoring case.
/// </summary>
internal sealed class EntryComparer : IComparer<FolderItem>
{
    public int Compare(FolderItem x, FolderItem y)
    {
        return string.Compare(x.Descricao, y.Descricao, true);
    }
}
