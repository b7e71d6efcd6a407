using System;
using System.IO;

internal static class PathValidator
{
    /// <summary>
    /// True when the folder lies under Program Files (either view), where Windows keeps a user's
    /// own copies of settings under APPDATA.
    /// </summary>
    public static bool IsUnderProgramFiles(string folder)
    {
        string pasta = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        foreach (Environment.SpecialFolder raiz in new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 })
        {
            string programas = Environment.GetFolderPath(raiz);
            if (!string.IsNullOrEmpty(programas) && pasta.StartsWith(programas.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }
}
