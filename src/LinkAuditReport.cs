/*
 * Builds a text report that checks each link-type folder item against the entries of a link list
 * file kept on the system drive. BuildLinkReport finds the system drive item, checks the list file
 * through SystemInfo, and parses it with ReadLinks into fixed-column entries. For each link item
 * it takes the first enabled entry with the same key. MatchesTarget then checks the entry's target
 * against the item's path, and MatchesLinkFile checks that an ini file inside the target points
 * back to the system drive. Findings are appended as lines and returned as an array.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Checagens de Mapeamento
/// </summary>
internal sealed class LinkAuditReport
{
    /// <summary>
    /// Obter checagens de mapeamento
    /// </summary>
    ///<param name="listDrive">Lista de Drives obtidos do sistema</param>
    public static string[] BuildLinkReport(List<FolderItem> listDrive)
    {
        List<string> lstResult = new List<string>();

        SystemInfo.AddHeading(lstResult, 1, "1.0.Mapeamento de Loja");
        SystemInfo.AddHeading(lstResult, 2, "1.1.Parâmetro: 2 (Versão 7.53.01 - Ctech) - (69 Ctech Drivers) " +
                        "- (0 = External Drivers) (1 = Algorithm Backup) (2 = Drivers Sector)  (3 = CTech G)");

        // The system drive item anchors the rest of the checks: its path locates the list file,
        // supplies the drive letter for relative targets in ReadLinks, and is the path each ini
        // file must lead back to.
        FolderItem drvSys = SystemInfo.FindFolderItem(listDrive, StringResolver.Resolve(-1280047262));
        if (drvSys == null)
        {
            // Without a system drive no link checks run, so the result holds only the two headings
            // and this line.
            lstResult.Add("[33,20,80,255,0,0]Drive do Sistema [SAT Ctech] não identificado.");
        }
        else
        {
            string fileCtechLoja = Path.Combine(drvSys.Caminho, @"etc\loja.sz");
            // CheckFile also receives the result list; only when it returns false is the extra
            // line with the file path added and all link checks skipped.
            if (!SystemInfo.CheckFile(fileCtechLoja, lstResult, true, false))
            {
                lstResult.Add(StringResolver.Resolve(-1280040382) + fileCtechLoja);
            }
            else
            {
                // Any finding below sets this flag; it decides whether the closing line at the end
                // of this block is written.
                bool problemFound = false;
                List<LinkEntry> links = ReadLinks(drvSys, fileCtechLoja);
                SystemInfo.AddHeading(lstResult, 2, "1.2.Drivers do Sistema na Loja");
                // Items of other kinds are skipped; for a link item, entries are compared by
                // exact, case-sensitive key, and disabled entries are ignored.
                foreach (FolderItem item in listDrive)
                {
                    if (item.Tipo == EntryKind.Link)
                    {
                        string itemKey = item.GetChave();
                        foreach (LinkEntry link in links)
                        {
                            // Every path through this block ends in a break, so only the first
                            // enabled entry with this key is checked for each item, and later
                            // duplicates are never looked at.
                            if (link.Name == itemKey && link.IsEnabled)
                            {
                                // A target mismatch is reported but does not stop the ini checks
                                // that follow, so one item can produce several findings.
                                if (!MatchesTarget(item, link))
                                {
                                    lstResult.Add(StringResolver.Resolve(-1280047842) + link.Name + StringResolver.Resolve(-1280040223) + item.Descricao);
                                    lstResult.Add(StringResolver.Resolve(-1280040201));
                                    lstResult.Add(StringResolver.Resolve(-1280040261) + item.Caminho);
                                    lstResult.Add(StringResolver.Resolve(-1280040294) + link.Target);
                                    lstResult.Add(string.Empty);
                                    problemFound = true;
                                }

                                // For this one key the check ends after the target comparison and
                                // no ini file is looked for.
                                if (itemKey == StringResolver.Resolve(-1280047243))
                                {
                                    break;
                                }

                                // A null target gives a bare relative file name, which File.Exists
                                // resolves against the current directory.
                                string iniFile = Path.Combine(link.Target ?? string.Empty, @"ctech.ini");
                                // When the ini file is missing, MatchesLinkFile below cannot read
                                // it and returns false, so the item also gets the last finding.
                                if (!File.Exists(iniFile))
                                {
                                    lstResult.Add(StringResolver.Resolve(-1280047842) + link.Name + StringResolver.Resolve(-1280040223) + item.Descricao);
                                    lstResult.Add(StringResolver.Resolve(-1280040632));
                                    lstResult.Add(string.Empty);
                                    problemFound = true;
                                }

                                // Passing this check is the only way out of the block without the
                                // final finding.
                                if (MatchesLinkFile(drvSys, link, iniFile))
                                {
                                    break;
                                }

                                lstResult.Add(StringResolver.Resolve(-1280047842) + link.Name + StringResolver.Resolve(-1280040223) + item.Descricao);
                                lstResult.Add(StringResolver.Resolve(-1280040677));
                                lstResult.Add(string.Empty);
                                problemFound = true;
                                break;
                            }
                        }
                    }
                }

                if (!problemFound)
                {
                    lstResult.Add(StringResolver.Resolve(-1280040567));
                    lstResult.Add(string.Empty);
                }
            }
        }

        string[] result = lstResult.ToArray();
        lstResult.Clear();
        return result;
    }

    /// <summary>
    /// A second character equal to the resolved value makes the first line a full path.
    /// Otherwise the first two characters of the system path are prefixed to the line, e.g. "D:" +
    /// "\SIS" gives "D:\SIS". Any read or substring failure gives false.
    /// </summary>
    private static bool MatchesLinkFile(FolderItem drvSys, LinkEntry link, string linkFile)
    {
        bool matches;
        try
        {
            // Only the first line counts; an empty file makes the [0] index throw, which the catch
            // turns into false.
            string firstLine = File.ReadAllLines(linkFile)[0].Trim();
            string fullPath;
            if (firstLine.Substring(1, 1) == StringResolver.Resolve(-1280040839))
            {
                fullPath = Path.GetFullPath(firstLine);
            }
            else
            {
                fullPath = drvSys.Caminho.Substring(0, 2) + firstLine;
                fullPath = Path.GetFullPath(fullPath);
            }
            // True only when the ini line, made absolute, names the system drive path itself,
            // ignoring case; a trailing separator on one side makes them unequal.
            matches = string.Compare(fullPath, drvSys.Caminho, true) == 0;
        }
        catch (Exception)
        {
            matches = false;
        }
        return matches;
    }

    /// <summary>
    /// An exact case-insensitive match passes. For the two keys below, an item path starting with
    /// the target also passes, e.g. target "D:\DADOS" accepts "D:\DADOS\X". A link without a target
    /// never matches.
    /// </summary>
    private static bool MatchesTarget(FolderItem item, LinkEntry link)
    {
        bool matches = true;
        if (string.IsNullOrEmpty(link.Target))
        {
            return false;
        }
        // The two branches differ only in how the target is made absolute; the acceptance rules
        // after that are the same.
        if (link.Target.Substring(1, 1) == StringResolver.Resolve(-1280040839))
        {
            string fullTarget = Path.GetFullPath(link.Target);
            if (string.Compare(fullTarget, item.Caminho, true) != 0)
            {
                if (item.GetChave() == StringResolver.Resolve(-1280047195) || item.GetChave() == StringResolver.Resolve(-1280047157))
                {
                    if (!item.Caminho.StartsWith(fullTarget, StringComparison.OrdinalIgnoreCase))
                    {
                        matches = false;
                    }
                }
                else
                {
                    matches = false;
                }
            }
        }
        else
        {
            // A relative target borrows the drive part of the item's own path, not the system
            // drive's, e.g. item "E:\LOJA" and target "\LOJA" give "E:\LOJA", which matches.
            string fullTarget = item.Caminho.Substring(0, 2) + link.Target;
            fullTarget = Path.GetFullPath(fullTarget);
            if (string.Compare(fullTarget, item.Caminho, true) != 0)
            {
                if (item.GetChave() == StringResolver.Resolve(-1280047195) || item.GetChave() == StringResolver.Resolve(-1280047157))
                {
                    if (!item.Caminho.StartsWith(fullTarget, StringComparison.OrdinalIgnoreCase))
                    {
                        matches = false;
                    }
                }
                else
                {
                    matches = false;
                }
            }
        }
        return matches;
    }

    /// <summary>
    /// Parses the list file as fixed columns: characters 0-9 hold the name, column 11 the enable
    /// flag and column 13 onward the target. A file that cannot be read yields an empty list, so no
    /// link item finds an entry.
    /// </summary>
    private static List<LinkEntry> ReadLinks(FolderItem drvSys, string linkListFile)
    {
        string target;
        // A space marks a system path without a drive letter and turns off the prefixing of
        // relative targets below.
        char driveLetter = drvSys.Caminho[1] == ':' ? drvSys.Caminho[0] : ' ';
        string[] fileLines;
        try
        {
            fileLines = File.ReadAllLines(linkListFile);
        }
        catch (Exception)
        {
            return new List<LinkEntry>();
        }

        List<LinkEntry> links = new List<LinkEntry>();
        foreach (string line in fileLines)
        {
            // Lines shorter than 11 are skipped; a line of exactly 11 reaches Substring(11, 1),
            // which throws, and the empty catch drops it.
            if (line.Length >= 11)
            {
                LinkEntry entry = default(LinkEntry);
                try
                {
                    entry.Name = line.Substring(0, 10).Trim();
                    // The flag column is upper-cased before the comparison, so lower-case flag
                    // letters count the same as upper-case ones.
                    entry.IsEnabled = line.Substring(11, 1).Trim().ToUpperInvariant() == StringResolver.Resolve(-1280040895);
                    // A 12-character line leaves Target null and a 13-character line gives an
                    // empty target; MatchesTarget returns false for both.
                    if (line.Length > 12)
                    {
                        target = line.Substring(13);
                        if (!string.IsNullOrEmpty(target))
                        {
                            target = target.Trim();
                            // A target that trims to fewer than two characters throws on
                            // target[1], and the catch drops the whole line.
                            if (target[1] != ':' && driveLetter != ' ')
                            {
                                // Either resolved format receives the drive letter and the trimmed
                                // target as its two arguments; the target's leading text decides
                                // which format is used.
                                if (target.StartsWith(StringResolver.Resolve(-1280040887)))
                                {
                                    target = string.Format(StringResolver.Resolve(-1280040879), driveLetter, target);
                                }
                                else
                                {
                                    target = string.Format(StringResolver.Resolve(-1280040925), driveLetter, target);
                                }
                            }
                        }
                        entry.Target = target;
                    }
                    links.Add(entry);
                }
                catch (Exception)
                {
                }
            }
        }
        return links;
    }

    /// <summary>
    /// A default value has null Name and Target and IsEnabled false; ReadLinks fills it field by
    /// field.
    /// </summary>
    private struct LinkEntry
    {
        public string Name;
        public bool IsEnabled;
        public string Target;
    }
}
