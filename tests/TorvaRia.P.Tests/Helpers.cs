using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// Mono's WinForms wants one UI thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Registry keys, files and folders that a test makes; all are removed when it ends.
/// </summary>
internal sealed class Scratch : IDisposable
{
    private readonly List<KeyValuePair<RegistryKey, string>> keys = new List<KeyValuePair<RegistryKey, string>>();
    public readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

    public void Key(RegistryKey root, string path, params string[] nameValuePairs)
    {
        keys.Add(new KeyValuePair<RegistryKey, string>(root, path));
        using (RegistryKey key = root.CreateSubKey(path))
        {
            for (int i = 0; i < nameValuePairs.Length; i += 2)
            {
                key.SetValue(nameValuePairs[i], nameValuePairs[i + 1]);
            }
        }
    }

    public string File(string relativePath)
    {
        string path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        System.IO.File.WriteAllText(path, "x");
        return path;
    }

    public void Dispose()
    {
        foreach (KeyValuePair<RegistryKey, string> key in keys)
        {
            key.Key.DeleteSubKeyTree(key.Value, false);
        }
        Directory.Delete(Folder, true);
    }
}

/// <summary>
/// Drives the window as a user does: its menus, its list and its message boxes.
/// </summary>
internal static class Window
{
    public static readonly string LogPath = Path.Combine(Path.GetDirectoryName(typeof(OutlineExportForm).Assembly.Location), StringResolver.Resolve(-1280047460));

    public static OutlineExportForm Open()
    {
        OutlineExportForm form = new OutlineExportForm(new string[0]);
        ReportWriter.Form = form;
        form.Show();
        for (int i = 0; i < 200 && List(form).Items.Count == 0; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(10);
        }
        return form;
    }

    public static void Close(OutlineExportForm form, int expectedMessages = 0)
    {
        Answering(form, form.Close, Enumerable.Repeat(DialogResult.OK, expectedMessages).ToArray());
        form.Dispose();
        ReportWriter.Form = null;
    }

    public static ListBox List(Form form)
    {
        return form.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<ListBox>().Single();
    }

    public static string[] Lines(Form form)
    {
        return List(form).Items.Cast<string>().ToArray();
    }

    public static ToolStripItem Menu(Form form, int index, int subIndex = -1)
    {
        ToolStripMenuItem item = (ToolStripMenuItem)form.MainMenuStrip.Items[index];
        return subIndex < 0 ? item : item.DropDownItems[subIndex];
    }

    /// <summary>
    /// Runs the action while a timer answers each message box in turn; returns the window's title
    /// as it was when each box was answered. A box beyond the answers is closed and fails the test.
    /// </summary>
    public static List<string> Answering(Form form, Action action, params DialogResult[] answers)
    {
        List<string> titles = new List<string>();
        HashSet<Form> answered = new HashSet<Form>();
        using (Timer timer = new Timer { Interval = 50 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open.GetType().Name == "MessageBoxForm" && answered.Add(open))
                    {
                        titles.Add(form.Text);
                        open.DialogResult = titles.Count <= answers.Length ? answers[titles.Count - 1] : DialogResult.OK;
                    }
                }
            };
            timer.Start();
            action();
        }
        Assert.Equal(answers.Length, titles.Count);
        return titles;
    }

    public static void Click(Form form, int index, int subIndex = -1, params DialogResult[] answers)
    {
        Answering(form, Menu(form, index, subIndex).PerformClick, answers);
    }
}
