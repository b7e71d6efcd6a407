/*
 * Collects machine information as report text: numbered headings, WMI query results laid out as
 * aligned tables or title/value blocks, hotfix lines, registry values, the ends of text files and
 * the outcome of starting or stopping a service. Most helpers append to a List<string> the caller
 * passes in, while the table builders return arrays. AddHeading keeps section numbering in the
 * static Counters and Numbering fields, so headings must be added in document order and for one
 * report at a time. QueryWmiValue, ReadWmiValue and PadValueColumn all go through
 * QueryWmiCollections, which swallows every failure and returns what it has collected. File
 * contents pass through ReadFileLines, which returns nothing until IsEnabled is set and cuts large
 * files down to their last lines.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Security.AccessControl;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;

static class SystemInfo
{
    /// <summary>
    /// Encoding used by ReadFileLines when useFileEncoding is set and unicode is not; it is looked
    /// up once, when the type is first used.
    /// </summary>
    public static readonly System.Text.Encoding FileEncoding = System.Text.Encoding.GetEncoding(StringResolver.Get(-1280027219));
    /// <summary>
    /// Put in front of every file line that ReadFileLines copies into the report.
    /// </summary>
    public static readonly string TextPrefix = StringResolver.Get(-1280027206);
    /// <summary>
    /// Level 1 headings start with SectionTag, level 2 with SubsectionTag, and level 3 and deeper
    /// with ItemTag.
    /// </summary>
    public static readonly string SectionTag = StringResolver.Get(-1280027264);
    public static readonly string SubsectionTag = StringResolver.Get(-1280027242);
    public static readonly string ItemTag = StringResolver.Get(-1280027235);

    /// <summary>
    /// While false, ReadFileLines returns an empty array, so CheckFile still writes the heading,
    /// date and size but no contents.
    /// </summary>
    public static bool IsEnabled = false;
    /// <summary>
    /// Heading counters by level: index 0 for level 1 up to index 3 for level 4 and deeper. Each
    /// heading resets the counters of every deeper level.
    /// </summary>
    public static int[] Counters = new int[4];
    /// <summary>
    /// Number prefix of the latest level 1 to 3 heading. Level 4 headings add their own counter to
    /// it without storing the result.
    /// </summary>
    public static string Numbering = string.Empty;

    public static void AddHeading(List<string> list, int level, string title)
    {
        // Example: after two level 1 headings and one level 2 heading, Counters is {2,1,0,0}. A
        // level 3 heading then makes it {2,1,1,0}, and Numbering becomes 2, 1 and 1, each followed
        // by the same StringResolver separator. Any level other than 1 to 3, including 0 or a
        // negative value, goes to the default branch.
        switch (level)
        {
            case 1:
                Counters[0]++;
                Counters[1] = 0;
                Counters[2] = 0;
                Counters[3] = 0;
                Numbering = Counters[0].ToString() + StringResolver.Get(-1280043751);

                // Progress moves in steps of ten per top-level section. Level 2 adds its own
                // counter, so section 3, subsection 4 reports 34.
                ReportWriter.ShowProgress(Counters[0] * 10);
                ReportWriter.ShowProgress(StringResolver.Get(-1280027551) + title.ToLower());
                // A blank line goes before every heading, at every level.
                list.Add(string.Empty);
                list.Add(SectionTag + StringResolver.Get(-1280047872) + Numbering + StringResolver.Get(-1280047872) + title.ToUpper());
                break;

            case 2:
                Counters[1]++;
                Counters[2] = 0;
                Counters[3] = 0;
                Numbering = Counters[0].ToString() + StringResolver.Get(-1280043751) + Counters[1].ToString() + StringResolver.Get(-1280043751);

                // Above nine subsections the value would reach the next section's band of ten, so
                // progress is not reported.
                if (Counters[1] < 10)
                {
                    ReportWriter.ShowProgress(Counters[0] * 10 + Counters[1]);
                }
                list.Add(string.Empty);
                list.Add(SubsectionTag + StringResolver.Get(-1280047872) + Numbering + StringResolver.Get(-1280047872) + title.ToUpper());
                break;

            case 3:
                Counters[2]++;
                Counters[3] = 0;
                Numbering = Counters[0].ToString() + StringResolver.Get(-1280043751) + Counters[1].ToString() + StringResolver.Get(-1280043751) +
                    Counters[2].ToString() + StringResolver.Get(-1280043751);
                list.Add(string.Empty);
                // Level 3 and 4 titles keep their case, while level 1 and 2 titles are
                // upper-cased.
                list.Add(ItemTag + StringResolver.Get(-1280047872) + Numbering + StringResolver.Get(-1280047872) + title);
                break;

            default:

                // Numbering is left as it is here, so level 4 headings under one level 3 heading
                // share its prefix and differ only by Counters[3]. For example, the third of them
                // gets the 2.1.1 prefix followed by 3.
                Counters[3]++;
                list.Add(string.Empty);
                list.Add(ItemTag + StringResolver.Get(-1280047872) + Numbering + Counters[3].ToString() + StringResolver.Get(-1280027521) + title);
                break;
        }
    }

    /// <summary>Executes a command and returns console output</summary>
    public static string RunProcess(string fileName, string arguments)
    {
        // Only standard output is redirected; standard error is not captured. The window is
        // suppressed by CreateNoWindow, because UseShellExecute is false.
        Process process = new Process()
        {
            StartInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                FileName = fileName,
                Arguments = arguments,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true
            }
        };

        // Exceptions from Start, such as an unknown file name, are not caught and reach the
        // caller.
        process.Start();
        // Output is read to the end before WaitForExit, so the child cannot stall on a full output
        // pipe while this thread waits.
        string result = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        process.Close();
        return result;
    }

    /// <summary>
    /// Adds one line per hotfix record found by the StringResolver query, ordered by date text and
    /// then id, with each line starting with indent.
    /// </summary>
    public static void AddHotFixes(List<string> list, string indent)
    {
        string p;
        int i;
        SortedList<string, string> sl = new SortedList<string, string>();
        ManagementObjectSearcher ms = new ManagementObjectSearcher(new ObjectQuery(StringResolver.Get(-1280027580)));
        foreach (ManagementObject mo in ms.Get())
        {
            // These defaults are kept when a record has no date property.
            string ds = StringResolver.Get(-1280027643);
            string dt = StringResolver.Get(-1280027630);
            string inf = mo[StringResolver.Get(-1280027421)]?.ToString() ?? string.Empty;
            p = mo[StringResolver.Get(-1280027406)]?.ToString() ?? string.Empty;
            if (!string.IsNullOrEmpty(p))
            {
                // The date text is split from the right: the last part is the year, the middle
                // part the day and the first part the month. For example, parts 3, 14 and 2021
                // give DateTime(2021, 3, 14). A date without two separators, or with a non-numeric
                // part, throws, and nothing here catches it.
                i = p.LastIndexOf(StringResolver.Get(-1280027456));
                string year = p.Substring(i + 1);
                p = p.Substring(0, i);
                i = p.LastIndexOf(StringResolver.Get(-1280027456));
                string day = p.Substring(i + 1);
                string month = p.Substring(0, i);
                DateTime dt1 = new DateTime(int.Parse(year), int.Parse(month), int.Parse(day));
                // ds is only used in the sort key, and dt is the date shown in the line.
                ds = dt1.ToString(StringResolver.Get(-1280027448));
                dt = dt1.ToString(StringResolver.Get(-1280027431));
            }
            // The key starts with the date text, so SortedList orders entries by that text first.
            // Two records with the same date and id make Add throw.
            sl.Add(ds + StringResolver.Get(-1280047872) + inf, inf + StringResolver.Get(-1280027466) + dt);
        }

        foreach (KeyValuePair<string, string> kv in sl)
        {
            list.Add(indent + kv.Value);
        }
    }

    /// <summary>
    /// Fresh arrays of property names and column titles are built on every call because BuildTable
    /// overwrites both.
    /// </summary>
    public static string[] GetOsTable()
    {
        // Indexes 3 and 5 name the properties that BuildTable converts specially: the first is
        // code-to-text mapping and the second is 1000-based scaling.
        string[] properties = { StringResolver.Get(-1280027517), StringResolver.Get(-1280027502), StringResolver.Get(-1280039030), StringResolver.Get(-1280027796), StringResolver.Get(-1280027838), StringResolver.Get(-1280027821) };
        string[] titles = { StringResolver.Get(-1280027865), StringResolver.Get(-1280027864), StringResolver.Get(-1280030279), StringResolver.Get(-1280027842), StringResolver.Get(-1280027901), StringResolver.Get(-1280027895) };
        return BuildTable(properties, titles, StringResolver.Get(-1280027879));
    }

    public static string[] GetHardwareTable()
    {
        // Indexes 4 and 5 are the properties that BuildTable scales in steps of 1024.
        string[] properties = { StringResolver.Get(-1280027517), StringResolver.Get(-1280027739), StringResolver.Get(-1280027723), StringResolver.Get(-1280027776), StringResolver.Get(-1280027759), StringResolver.Get(-1280028060) };
        string[] titles = { StringResolver.Get(-1280027865), StringResolver.Get(-1280039300), StringResolver.Get(-1280028044), StringResolver.Get(-1280028094), StringResolver.Get(-1280028076), StringResolver.Get(-1280028124) };
        return BuildTable(properties, titles, StringResolver.Get(-1280028120));
    }

    public static string[] GetNetworkTable()
    {
        // BuildList sorts on the first property and shows it under titles[0]. The remaining
        // properties follow in this order.
        string[] properties = { StringResolver.Get(-1280039030), StringResolver.Get(-1280028142), StringResolver.Get(-1280027933), StringResolver.Get(-1280027918) };
        string[] titles = { StringResolver.Get(-1280027965), StringResolver.Get(-1280027938), StringResolver.Get(-1280027987), StringResolver.Get(-1280027976) };
        return BuildList(properties, titles, StringResolver.Get(-1280028009));
    }

    /// <summary>
    /// properties are the WMI property names and titles the column titles. Returns the
    /// title row, a dash row and one row per instance. Both input arrays are overwritten.
    /// </summary>
    private static string[] BuildTable(string[] properties, string[] titles, string queryKeys)
    {
        // Each column width starts at its title length and grows to fit the widest converted
        // value.
        int c = properties.Length;
        int[] maxlength = new int[c];
        for (int i = 0; i < c; i++)
            maxlength[i] = titles[i].Length;

        List<List<string>> data = new List<List<string>>();
        ManagementScope ms = new ManagementScope(ManagementPath.DefaultPath);
        ObjectQuery oq = new ObjectQuery(queryKeys);
        ManagementObjectSearcher ser = new ManagementObjectSearcher(ms, oq);
        // One row per instance, with exactly c cells in each row, so the later padding loop can
        // index every column.
        foreach (ManagementObject mo in ser.Get())
        {
            List<string> list = new List<string>();
            for (int i = 0; i < c; i++)
            {
                string key = properties[i];
                string value = string.Empty;
                try
                {
                    // A missing property, or a null value whose ToString throws, leaves the cell
                    // empty.
                    value = mo[key].ToString();
                }
                catch (Exception) { }

                string property = properties[i];
                // Three specific raw values of this property are replaced by display text; any
                // other value passes through unchanged.
                if (property == StringResolver.Get(-1280027796))
                {
                    if (value == StringResolver.Get(-1280028289))
                        value = StringResolver.Get(-1280028345);
                    if (value == StringResolver.Get(-1280028329))
                        value = StringResolver.Get(-1280028321);
                    if (value == StringResolver.Get(-1280028371))
                        value = StringResolver.Get(-1280028363);
                }
                else if (property == StringResolver.Get(-1280027821))
                {
                    // Values of 1 to 12 characters are divided by 1000 up to three times, each
                    // step only while the value is strictly above 1000. For example, 5000000
                    // becomes 5000 and then 5, with the second unit suffix. Integer division
                    // truncates, so 1999 shows as 1. Empty or longer text becomes the placeholder,
                    // and non-numeric text makes long.Parse throw out of BuildTable.
                    if (value.Length > 0 && value.Length <= 12)
                    {
                        string index = StringResolver.Get(-1280028416);
                        long factor = 1000;
                        long fSpace = long.Parse(value);
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028393);
                        }
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028389);
                        }
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028177);
                        }
                        value = fSpace.ToString() + index;
                    }
                    else
                        value = StringResolver.Get(-1280035802);
                }
                else if (property == StringResolver.Get(-1280027759) || property == StringResolver.Get(-1280028060))
                {
                    // The same scaling with a factor of 1024 for up to 15 characters. For example,
                    // 8589934592 becomes 8388608, then 8192, then 8, with the third suffix.
                    if (value.Length > 0 && value.Length <= 15)
                    {
                        string index = StringResolver.Get(-1280028173);
                        long factor = 1024;
                        long fSpace = long.Parse(value);
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028220);
                        }
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028214);
                        }
                        if (fSpace > factor)
                        {
                            fSpace /= factor;
                            index = StringResolver.Get(-1280028208);
                        }
                        value = fSpace.ToString() + index;
                    }
                    else
                        value = StringResolver.Get(-1280035802);
                }
                // Widths are measured after conversion, so they fit the text actually shown.
                if (value.Length > maxlength[i])
                    maxlength[i] = value.Length;
                list.Add(value);
            }
            data.Add(list);
        }

        // Each cell is padded to its column width plus one space, which keeps at least one space
        // between columns. For example, width 7 turns abc into abc followed by five spaces.
        for (int i = 0; i < data.Count; i++)
        {
            List<string> d = data[i];
            for (int j = 0; j < c; j++)
            {
                string s = d[j];
                s += new string(' ', 1 + maxlength[j] - s.Length);
                d[j] = s;
            }
        }

        // properties is reused to hold the dash row: a run of dashes as wide as the column plus
        // the StringResolver separator. This is why callers must pass arrays they will not use
        // again.
        for (int i = 0; i < properties.Length; i++)
        {
            string h = titles[i];
            titles[i] += new string(' ', 1 + maxlength[i] - h.Length);
            properties[i] = new string('-', maxlength[i]) + StringResolver.Get(-1280047872);
        }

        // The first two entries are the title and dash rows. With no instances the result holds
        // only those two lines.
        string[] output = new string[data.Count + 2];
        output[0] = string.Join(string.Empty, titles);
        output[1] = string.Join(string.Empty, properties);
        for (int i = 0; i < data.Count; i++)
            output[i + 2] = string.Join(string.Empty, data[i]);

        return output;
    }

    /// <summary>
    /// Returns an empty string when the property is missing or its value is null.
    /// </summary>
    private static string GetProperty(ManagementObject hp, string propname)
    {
        string v = string.Empty;
        try
        {
            v = hp[propname].ToString();
        }
        catch (Exception) { }
        return v;
    }

    /// <summary>
    /// Builds one block per instance: titles[0] with the first property's value, then titles[i]
    /// with each other value, then a blank line. Blocks are sorted by the first value, and two
    /// instances with the same first value make SortedList.Add throw.
    /// </summary>
    private static string[] BuildList(string[] properties, string[] titles, string queryKeys)
    {
        int c = 0;
        SortedList<string, string> data = new SortedList<string, string>();
        ManagementScope ms = new ManagementScope(ManagementPath.DefaultPath);
        ObjectQuery oq = new ObjectQuery(queryKeys);
        ManagementObjectSearcher ser = new ManagementObjectSearcher(ms, oq);
        ManagementObjectCollection moc = ser.Get();
        c = properties.Length;
        foreach (ManagementObject mo in moc)
        {
            // The first property is the sort key and is not part of rowresult. With four
            // properties, rowresult holds three values.
            string rowsort = GetProperty(mo, properties[0]);
            string rowresult = string.Empty;
            for (int i = 1; i < c; i++)
            {
                string propvalue = GetProperty(mo, properties[i]);
                // The row is split back on '|' below. Titles line up with values only if this
                // appended separator splits that way and no value contains '|'.
                rowresult += propvalue + StringResolver.Get(-1280028250);
            }
            data.Add(rowsort, rowresult);
        }

        List<string> result = new List<string>();
        for (int j = 0; j < data.Count; j++)
        {
            string rowkey = data.Keys[j];
            // rowvalues[i - 1] maps title i to the i-th value after the key, so title 1 gets the
            // first stored value.
            string[] rowvalues = data.Values[j].Split('|');
            result.Add(titles[0] + rowkey);
            for (int i = 1; i < c; i++)
                result.Add(titles[i] + rowvalues[i - 1]);
            result.Add(string.Empty);
        }
        return result.ToArray();
    }

    public static void AddLines(List<string> list, string text, string indent)
    {
        // Splitting on both characters turns every CRLF into an extra empty piece, and empty
        // pieces are skipped.
        string[] lines = text.Split('\r', '\n');
        string prevline = string.Empty;
        // The last split piece is never added: it is empty when text ends with a line break, and
        // otherwise any text after the final break is dropped.
        for (int i = 0; i < lines.Length - 1; i++)
        {
            string line = lines[i];
            // prevline changes only when a line is added, so repeats are dropped even when only
            // blank lines separate them. For example, A, blank, A adds A once.
            if (!string.IsNullOrEmpty(line) && line != prevline)
            {
                prevline = line;
                list.Add(indent + line);
            }
        }
    }

    /// <summary>
    /// left is padded with spaces or cut to exactly length characters, then the StringResolver
    /// separator and right follow. A null or blank right becomes the placeholder. For example,
    /// length 10 turns Name into Name plus six spaces.
    /// </summary>
    public static string PadColumn(string left, string right, int length)
    {
        string pad = new string(' ', length);
        string res;
        int len = left.Length;
        if (len < length)
            res = left + pad.Substring(0, length - len);
        else
            res = left.Substring(0, length);
        res += StringResolver.Get(-1280029057);
        res += string.IsNullOrWhiteSpace(right) ? StringResolver.Get(-1280048647) : right;
        return res;
    }

    public static string ReadWmiValue(string queryKey, string propname)
    {
        // The order of the arguments is swapped for QueryWmiValue, and the query runs on the local
        // machine.
        return QueryWmiValue(propname, queryKey, null);
    }

    /// <summary>
    /// Same layout as PadColumn, with indent as the left text and the WMI value on the right. A
    /// failed or empty query shows the placeholder.
    /// </summary>
    public static string PadValueColumn(string queryKey, string propname, string indent, int indentLength)
    {
        string pad = new string(' ', indentLength);
        string val = QueryWmiValue(propname, queryKey, null);
        string res;
        int len = indent.Length;
        if (len < indentLength)
            res = indent + pad.Substring(0, indentLength - len);
        else
            res = indent.Substring(0, indentLength);
        res += StringResolver.Get(-1280029057);
        res += string.IsNullOrWhiteSpace(val) ? StringResolver.Get(-1280048647) : val;
        return res;
    }

    /// <summary>
    /// Returns the property sets of every instance the query yields. Any failure in connecting,
    /// querying or enumerating is swallowed, and whatever was collected before it is returned,
    /// possibly an empty list.
    /// </summary>
    public static List<PropertyDataCollection> QueryWmiCollections(string propname, string queryKey, string machine)
    {
        ManagementScope scope;
        List<PropertyDataCollection> results = new List<PropertyDataCollection>();
        try
        {
            // A null or empty machine means the local default path; otherwise the text is used as
            // the scope path.
            if (string.IsNullOrEmpty(machine))
                scope = new ManagementScope(ManagementPath.DefaultPath);
            else
                scope = new ManagementScope(machine);
            scope.Connect();

            if (string.IsNullOrEmpty(propname))
                propname = StringResolver.Get(-1280032484);

            // The query text is a StringResolver prefix, the property list, a StringResolver
            // middle part and then queryKey. queryKey therefore has to supply the rest of the
            // query after the property list.
            var query = new ObjectQuery(StringResolver.Get(-1280028242) + propname + StringResolver.Get(-1280028240) + queryKey);
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
            {
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    results.Add(queryObj.Properties);
                }
            }
        }
        catch { }
        return results;
    }

    /// <summary>
    /// Returns the first non-null value of propname among the instances, or null when there are
    /// none, every value is null, or reading fails.
    /// </summary>
    public static string QueryWmiValue(string propname, string queryKey, string machine)
    {
        List<PropertyDataCollection> pdcs = QueryWmiCollections(propname, queryKey, machine);
        string result;
        try
        {
            foreach (PropertyDataCollection pdc in pdcs)
            {
                if (pdc != null)
                {
                    PropertyData pd = pdc[propname];
                    if (pd.Value != null)
                    {
                        // DateTime values are read as CIM datetime text and rearranged as day,
                        // month and year, then hour, minute and second. For example,
                        // 20210314153045.000000+000 gives 14, 03 and 2021, then 15, 30 and 45,
                        // joined by StringResolver separators.
                        if (pd.Type == CimType.DateTime)
                        {
                            string dt = pd.Value.ToString();
                            string yr = dt.Substring(0, 4);
                            string mo = dt.Substring(4, 2);
                            string da = dt.Substring(6, 2);
                            string ho = dt.Substring(8, 2);
                            string mi = dt.Substring(10, 2);
                            string se = dt.Substring(12, 2);
                            result = da + StringResolver.Get(-1280027456) + mo + StringResolver.Get(-1280027456) + yr + StringResolver.Get(-1280047872) + ho + StringResolver.Get(-1280040839) + mi + StringResolver.Get(-1280040839) + se;
                        }
                        else
                        {
                            result = pd.Value.ToString();
                        }
                        return result;
                    }
                }
            }
            result = null;
        }
        catch (Exception)
        {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Returns null when the key or value is missing or reading fails. registry64 selects the 64-bit
    /// registry view, otherwise the 32-bit view.
    /// </summary>
    public static string ReadRegistryValue(RegistryHive root, string path, string key, bool registry64)
    {
        string result = null;
        try
        {
            // OpenRegistryKey returns null both when the path is missing and when opening it
            // fails, and both lead to a null result.
            using (RegistryKey hKLM = OpenRegistryKey(root, path, registry64))
            {
                if (hKLM != null)
                {
                    Object value = hKLM.GetValue(key);
                    if (value != null)
                    {
                        result = value.ToString();
                    }
                    hKLM.Close();
                }
            }
        }
        catch { }
        return result;
    }

    /// <summary>
    /// Opens path read-only under root in the chosen registry view. The caller owns the returned
    /// key and must dispose it. Returns null when the key is missing or opening throws.
    /// </summary>
    public static RegistryKey OpenRegistryKey(RegistryHive root, string path, bool registry64)
    {
        RegistryKey hKLM = null;
        RegistryView view = registry64 ? RegistryView.Registry64 : RegistryView.Registry32;
        try
        {
            RegistryKey localKey = RegistryKey.OpenBaseKey(root, view);
            hKLM = localKey.OpenSubKey(path, false);
        }
        catch { }
        return hKLM;
    }

    /// <summary>
    /// Walks the subkeys of rk depth first. When verbose is set, it writes each key and value to
    /// buff, indented two spaces per level. When reqkey or reqval is given, it returns the data of
    /// a value whose name equals reqval exactly and whose key's last name segment equals reqkey,
    /// ignoring case.
    /// </summary>
    public static string ScanRegistryKey(RegistryKey rk, int level, List<string> buff, bool verbose, string reqkey, string reqval)
    {
        RegistryKey rk1;
        string name, buf;
        string result = string.Empty;
        int i;
        string[] keys = rk.GetSubKeyNames();
        for (i = 0; i < keys.Length; i++)
        {
            if (verbose)
                buff.Add(new string(' ', level * 2) + StringResolver.Get(-1280028283) + keys[i]);
            rk1 = rk.OpenSubKey(keys[i]);
            try
            {
                string[] values = rk1.GetValueNames();
                int j;
                for (j = 0; j < values.Length; j++)
                {
                    name = values[j];
                    buf = null;
                    try
                    {
                        // String and DWord data become text directly. Other kinds are prefixed by
                        // the kind name and a StringResolver separator, and a null value leaves
                        // buf null.
                        RegistryValueKind rKind = rk1.GetValueKind(name);
                        if (rKind == RegistryValueKind.String)
                            buf = rk1.GetValue(name).ToString();
                        else if (rKind == RegistryValueKind.DWord)
                            buf = rk1.GetValue(name).ToString();
                        else
                        {
                            Object rValue = rk1.GetValue(name);
                            if (rValue != null)
                                buf = rKind.ToString() + StringResolver.Get(-1280029057) + Convert.ToString(rValue);
                        }
                    }
                    catch (Exception)
                    {
                        // A read error ends this call with an empty string, discarding any match
                        // found so far. Callers higher up keep their own results.
                        if (verbose)
                            buff.Add(StringResolver.Get(-1280028278) + name);
                        result = string.Empty;
                        return result;
                    }

                    // The placeholders are for the printed lines only; the match below still
                    // compares the original name in values[j].
                    if (string.IsNullOrWhiteSpace(name))
                        name = StringResolver.Get(-1280028602);
                    if (string.IsNullOrWhiteSpace(buf))
                        buf = StringResolver.Get(-1280028591);
                    if (verbose)
                        buff.Add(new string(' ', level * 2) + StringResolver.Get(-1280038513) + name + StringResolver.Get(-1280040223) + buf);
                    if (reqkey != null || reqval != null)
                    {
                        // rk1.Name is the full key path, so only the part after the last
                        // StringResolver separator is compared with reqkey.
                        int a = rk1.Name.LastIndexOf(StringResolver.Get(-1280040887));
                        string k = rk1.Name.Substring(a + 1);
                        // A later match in the same key overwrites an earlier one. A match stays
                        // until another direct value match replaces it, even across siblings.
                        if (string.Compare(reqkey, k, true) == 0 && (reqval == values[j]))
                            result = buf;
                    }
                }

                string reply = ScanRegistryKey(rk1, level + 1, buff, verbose, reqkey, reqval);
                // A deeper result only fills an empty result, so a match in this key wins over one
                // found below it.
                if (string.IsNullOrEmpty(result))
                    result = reply;
            }
            finally
            {
                // Each subkey is disposed once its whole subtree has been scanned, including when
                // the scan throws.
                if (rk1 != null)
                    rk1.Dispose();
            }
        }
        return result;
    }

    /// <summary>Writes data to file</summary>
    public static bool WriteBytesToFile(byte[] bytes, string astr)
    {
        // Any existing file at astr is deleted first, so CreateNew can succeed. Any error returns
        // false, and a deleted file stays deleted even if the write then fails.
        try
        {
            if (File.Exists(astr))
                File.Delete(astr);
            using (FileStream fs = new FileStream(astr, FileMode.CreateNew))
            {
                fs.Write(bytes, 0, bytes.Length);
                fs.Flush();
                fs.Close();
            }
            return true;
        }
        catch { }

        return false;
    }

    public static string[] ReadFileLines(string path, bool useFileEncoding, bool unicode)
    {
        string[] lines;
        List<string> result = new List<string>();
        if (!IsEnabled)
            return result.ToArray();

        try
        {
            int start;
            int ls_limit = 20480;   // 20Kb limit
            int li_limit = 400;     // 400 lines

            // unicode takes precedence over useFileEncoding, and with neither set the file is read
            // as UTF-8.
            Encoding enc = unicode ? System.Text.Encoding.Unicode : (useFileEncoding ? FileEncoding : System.Text.Encoding.UTF8);
            lines = System.IO.File.ReadAllLines(path, enc);
            start = 0;
            int lineCount = 0;

            FileInfo fi = new FileInfo(path);
            // For files over 20480 bytes, the loop walks back from the last line and adds up the
            // character counts of non-empty lines. It stops once the sum exceeds the limit or 400
            // non-empty lines are counted. The line that crosses the limit is still kept: with
            // 100-character lines, 205 lines remain.
            if (fi.Length > ls_limit)
            {
                long bytecount = 0;
                start = lines.Length - 1;
                while (start >= 0 && bytecount <= ls_limit)
                {
                    if (lines[start].Length > 0)
                    {
                        bytecount += lines[start].Length;
                        lineCount++;
                    }
                    start--;
                    // Forcing bytecount over the limit ends the loop after the 400th non-empty
                    // line. With 1000 such lines, start ends at index 600.
                    if (lineCount >= li_limit)
                        bytecount = ls_limit + 1;
                }
                // The loop leaves start one below the last line it counted, so this moves it back
                // to the first kept line.
                start++;
            }
            // Only trimmed files get this count line, because lineCount stays zero for files
            // within the size limit.
            if (lineCount > 0)
                result.Add(StringResolver.Get(-1280028634) + lineCount.ToString() + StringResolver.Get(-1280028617));
            if (enc == System.Text.Encoding.UTF8)
            {
                for (int j = start; j < lines.Length; j++)
                {
                    if (lines[j].Length > 0)
                        result.Add(TextPrefix + lines[j]);
                }
            }
            else
            {
                // Lines read with a non-UTF-8 encoding go through bytes and are converted to UTF-8
                // before they are added.
                for (int j = start; j < lines.Length; j++)
                {
                    if (lines[j].Length > 0)
                    {
                        byte[] uc = enc.GetBytes(lines[j]);
                        byte[] utf = Encoding.Convert(enc, System.Text.Encoding.UTF8, uc);
                        string str = System.Text.Encoding.UTF8.GetString(utf);
                        result.Add(TextPrefix + str);
                    }
                }
            }
        }
        catch (Exception e) // Exception while reading file, e.g. not found
        {
            // A failed read adds the path and the exception's type and message in place of the
            // contents. A blank line follows in both cases.
            result.Add(StringResolver.Get(-1280040382) + path);
            result.Add(StringResolver.Get(-1280042809) + e.GetType().Name + StringResolver.Get(-1280042793) + e.Message);
        }
        result.Add(string.Empty);
        return result.ToArray();
    }

    /// <summary>
    /// Prefers an item whose GetChave value equals p, ignoring case. Otherwise it returns the first
    /// item whose value starts with p, or null. An empty p with no exact match returns the first
    /// item, because every string starts with the empty string.
    /// </summary>
    public static FolderItem FindFolderItem(List<FolderItem> ap, string p)
    {
        foreach (FolderItem item in ap)
        {
            if (string.Compare(item.GetChave(), p, true) == 0)
                return item;
        }

        foreach (FolderItem item in ap)
        {
            if (item.GetChave().StartsWith(p, StringComparison.OrdinalIgnoreCase))
                return item;
        }
        return null;
    }

    /// <summary>
    /// Each pattern is expanded against folder and split into a directory and a file-name mask for
    /// Directory.GetFiles. A missing directory, or a mask with no matches, only adds a heading and
    /// a message. result turns false only when CheckFile fails, and it stays true when nothing is
    /// found.
    /// </summary>
    public static bool CheckFiles(FolderItem folder, List<string> list, string[] patterns, bool useFileEncoding, bool unicode)
    {
        bool result = true;
        string v;

        foreach (string ds in patterns)
        {
            v = ComponentKeys.ExpandPath(ds, folder);
            string dir = Path.GetDirectoryName(v);
            if (!Directory.Exists(dir))
            {
                AddHeading(list, 4, StringResolver.Get(-1280028659) + v);
                list.Add(StringResolver.Get(-1280028644));
            }
            else
            {
                string[] files = Directory.GetFiles(dir, Path.GetFileName(v));
                if (files.Length == 0)
                {
                    AddHeading(list, 4, StringResolver.Get(-1280028659) + v);
                    list.Add(StringResolver.Get(-1280028432));
                }
                else
                {
                    foreach (string f in files)
                        result &= CheckFile(f, list, useFileEncoding, unicode);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Adds a level 4 heading for f, then its last write time, its size and its contents through
    /// ReadFileLines. Returns false only when the file no longer exists.
    /// </summary>
    public static bool CheckFile(string f, List<string> list, bool useFileEncoding, bool unicode)
    {
        AddHeading(list, 4, StringResolver.Get(-1280028659) + f);
        if (!File.Exists(f))
        {
            list.Add(StringResolver.Get(-1280028450));
            return false;
        }

        FileInfo fi = new FileInfo(f);
        list.Add(StringResolver.Get(-1280028493) + fi.LastWriteTime.ToString(StringResolver.Get(-1280028526)));
        list.Add(StringResolver.Get(-1280024728) + string.Format(StringResolver.Get(-1280024757), fi.Length));
        list.AddRange(ReadFileLines(f, useFileEncoding, unicode));
        return true;
    }

    /// <summary>
    /// Starts or stops the service, issuing the command only when it is not already in or moving
    /// toward the requested state. It then waits with no timeout for the final status.
    /// </summary>
    public static string ControlService(string service, bool start)
    {
        bool ret;
        string result;
        try
        {
            using (ServiceController sc = new ServiceController(service))
            {
                if (start)
                {
                    ret = (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.StartPending);
                    if (ret)
                    {
                        sc.Start();
                    }
                    sc.WaitForStatus(ServiceControllerStatus.Running);
                }
                else
                {
                    ret = (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending);
                    if (ret)
                    {
                        sc.Stop();
                    }
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
            // Success is reported whether or not a command was sent, so a service already in the
            // requested state gives the success message.
            ret = true;
        }
        catch (Exception)
        {
            // Any exception, such as an unknown service name or a denied request, selects the
            // failure message.
            ret = false;
        }
        if (start)
        {
            result = (ret ? StringResolver.Get(-1280024776) : StringResolver.Get(-1280024742));
        }
        else
        {
            result = (ret ? StringResolver.Get(-1280024589) : StringResolver.Get(-1280024815));
        }
        // The message is chosen from four StringResolver texts, by action and outcome, and is
        // followed by a separator and the service name.
        return result + StringResolver.Get(-1280024628) + service;
    }
}
