/*
 * Tests SystemInfo.CheckFiles in a scratch folder. One pattern is found in an installation folder,
 * one is found through the TEMP variable, and two calls miss: one on an absent folder and one on a
 * folder with no matching file. All four calls must return true. A found file appears as a line
 * that ends in a resolved prefix followed by its full path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class FilePatternTests
{
    [Fact]
    public void PatternsFindFilesInTheInstallationAndInTheEnvironmentFolders()
    {
        using (Scratch scratch = new Scratch())
        {
            string conf = scratch.File(@"loja/Conf.sys");
            string log = scratch.File(@"temp/PowerSoft1.log");
            string temp = Environment.GetEnvironmentVariable("TEMP");
            // TEMP points at the log's folder only for the TempLogs check and is restored before
            // the assertions, so a failing assert cannot leave it changed.
            Environment.SetEnvironmentVariable("TEMP", Path.GetDirectoryName(log));
            List<string> found = new List<string>(), notFound = new List<string>();
            bool inInstallation = SystemInfo.CheckFiles(new FolderItem { Caminho = Path.GetDirectoryName(conf) }, found, ComponentKeys.ConfSys, true, false);
            bool inTemp = SystemInfo.CheckFiles(null, found, ComponentKeys.TempLogs, false, false);
            Environment.SetEnvironmentVariable("TEMP", temp);
            bool noFolder = SystemInfo.CheckFiles(new FolderItem { Caminho = Path.Combine(scratch.Folder, "ausente") }, notFound, ComponentKeys.ConfSys, true, false);
            bool noMatch = SystemInfo.CheckFiles(new FolderItem { Caminho = scratch.Folder }, notFound, ComponentKeys.ConfSys, true, false);

            Assert.True(inInstallation && inTemp && noFolder && noMatch);
            Assert.Contains(found, l => l.EndsWith(StringResolver.Get(-1280028659) + conf));
            Assert.Contains(found, l => l.EndsWith(StringResolver.Get(-1280028659) + log));
            // notFound collects lines from both missing-file calls in order, so indexes 2 and 5
            // depend on how many lines each call appends.
            Assert.Equal(new[] { StringResolver.Get(-1280028644), StringResolver.Get(-1280028432) }, new[] { notFound[2], notFound[5] });
        }
    }
}
