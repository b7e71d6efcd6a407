using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Aspose.Words;

public sealed class OutlineExportForm : System.Windows.Forms.Form
{
    private bool pendingRestore;
    private bool isBold;
    private System.Drawing.Color textColor = System.Drawing.Color.Black;

    private float fontSize = 9F;

    // required by designer
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.ListBox logListBox;

    private System.Windows.Forms.SplitContainer splitContainer;
    private System.Windows.Forms.Button expandButton;
    private System.Windows.Forms.Button collapseButton;
    private System.Windows.Forms.Button searchButton;
    private System.Windows.Forms.TreeView outlineTreeView;
    private System.Windows.Forms.TextBox searchTextBox;
    private System.Windows.Forms.Label searchLabel;
    private string progressText = string.Empty;

    // (last status text shown in the title)
    private string statusText = string.Empty;

    private System.Windows.Forms.Label outlineLabel;
    private System.Windows.Forms.MenuStrip mainMenu;
    private System.Windows.Forms.ToolStripMenuItem listMenuItem;
    private System.Windows.Forms.ToolStripMenuItem enableMenuItem;
    private System.Windows.Forms.ToolStripMenuItem runTestsMenuItem;
    private System.Windows.Forms.ToolStripMenuItem fileMenuItem;
    private System.Windows.Forms.ToolStripMenuItem saveLogMenuItem;
    private System.Windows.Forms.ToolStripMenuItem exportWordMenuItem;
    private System.Windows.Forms.ToolStripSeparator fileSeparator1;
    private System.Windows.Forms.ToolStripMenuItem loadLogMenuItem;
    private System.Windows.Forms.ToolStripSeparator fileSeparator2;
    private System.Windows.Forms.ToolStripMenuItem outlineMenuItem;
    private System.Windows.Forms.ToolStripMenuItem disableMenuItem;

    public OutlineExportForm(string[] args)
    {
        InitializeComponent();
        // Starts with save, export and outline disabled and the tree panel hidden until a report
        // exists.
        UpdateOutline(false);
        statusText = string.Empty;
        progressText = string.Empty;
        WindowState = System.Windows.Forms.FormWindowState.Maximized;
    }

    private static string appName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
    private static string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
    private static string appDirectory = System.IO.Path.GetDirectoryName(assemblyPath);

    /// <summary>
    /// All report files sit beside the executable.
    /// </summary>
    private static string logFilePath = System.IO.Path.Combine(appDirectory, StringResolver.Resolve(-1280047460));
    private static string secondaryDocumentPath = System.IO.Path.Combine(appDirectory, StringResolver.Resolve(-1280047755));
    private static string wordFilePath = System.IO.Path.Combine(appDirectory, StringResolver.Resolve(-1280047798));
    private static string wordExportCheckPath = System.IO.Path.Combine(appDirectory, StringResolver.Resolve(-1280047840));


    public void SetProgress(int value)
    { /* value = progress percentage */
        int percent = value;
        // Only values above 100 are clamped; negative values pass through.
        if (percent > 100)
        {
            percent = 100;
        }

        progressText = percent.ToString() + StringResolver.Resolve(-1280047813);
        this.Text = appName + StringResolver.Resolve(-1280047872) + progressText + StringResolver.Resolve(-1280047872) + statusText;
        // DoEvents lets the title repaint while long work runs on the UI thread, and it also runs
        // queued input. That is why the menus are disabled during runs.
        System.Windows.Forms.Application.DoEvents();
    }

    public void SetStatus(string value)
    { /* value = any short text */
        statusText = value;
        // An empty status also clears progress, so the title then shows only the app name and
        // separators.
        if (string.IsNullOrEmpty(statusText))
        {
            progressText = string.Empty;
        }

        this.Text = appName + StringResolver.Resolve(-1280047872) + progressText + StringResolver.Resolve(-1280047872) + statusText;
        System.Windows.Forms.Application.DoEvents();
    }

    // W i n d o w   t i g h t l y   c o n t r o l l e d   t o   a l l o w   r u n n i n g   d i a g n o s t i c   t e s t s
    // H o l d   e v e r y t h i n g   w h i l e   w o r k i n g   o n   a   t e s t
    //
    private void SetControlsEnabled(bool enabled)
    {
        listMenuItem.Enabled = enabled;
        enableMenuItem.Enabled = enabled;
        runTestsMenuItem.Enabled = enabled;
        disableMenuItem.Enabled = enabled;
        fileMenuItem.Enabled = enabled;
        logListBox.Enabled = enabled;
        logListBox.Cursor = enabled ? System.Windows.Forms.Cursors.Arrow : System.Windows.Forms.Cursors.WaitCursor;
        // Every toggle clears the status part of the title.
        SetStatus(string.Empty);
    }

    // U p d a t e   m e n u   o p t i o n s   a n d   c o n t r o l   t r e e v i e w
    //
    private void UpdateOutline(bool enabled)
    {
        saveLogMenuItem.Enabled = enabled;
        // Export also needs the check file. Load depends only on whether a saved log exists,
        // whatever enabled is.
        exportWordMenuItem.Enabled = enabled && System.IO.File.Exists(wordExportCheckPath);
        loadLogMenuItem.Enabled = System.IO.File.Exists(logFilePath);
        outlineMenuItem.Enabled = enabled;
        outlineTreeView.Nodes.Clear();
        if (!enabled)
        {
            /* is off */
            splitContainer.Panel1Collapsed = true;
            return;
        }
        /* TREEVIEW TO SHOW TEST MENU STRUCTURE PER HEADER PRESENCE */
        int level;
        string line;
        int start, index;
        System.Windows.Forms.TreeNode node;
        // Indexed by level 1 to 3; slot 0 is never filled.
        System.Windows.Forms.TreeNode[] parents =
        new System.Windows.Forms.TreeNode[4];
        outlineTreeView.ShowRootLines = true;
        string firstHeader = SystemInfo.SectionTag + StringResolver.Resolve(-1280047864);
        // Lines before the first section header (SectionTag plus its suffix) are skipped and never
        // enter the tree.
        for (start = 0; start < logListBox.Items.Count && !logListBox.Items[start].ToString().StartsWith(firstHeader); start++)
        {

        }

        for (index = start; index < logListBox.Items.Count; index++)
        {
            line = logListBox.Items[index].ToString();
            level = 0;
            if (line.StartsWith(SystemInfo.SectionTag))
            {
                level = 1;
            }
            else if (line.StartsWith(SystemInfo.SubsectionTag))
            {
                level = 2;
            }
            else if (line.StartsWith(SystemInfo.ItemTag))
            {
                level = 3;
            }

            // Removes 3 + level leading characters, which is 4, 5 and 6 for the three tags. These
            // are the same counts ApplyLineFormat strips, so tree text matches the drawn text;
            // keep the two in step.
            if (level > 0)
            {
                /* process it */
                line = line.Substring(
                3 + level);
                node = new System.Windows.Forms.TreeNode(line);
                // The list index is stored as text and parsed back by OnOutlineAfterSelect, so the
                // tree only fits the list it was built from and must be rebuilt whenever the items
                // change.
                node.Tag = (index.ToString());
                if (level == 1)
                {
                    outlineTreeView.Nodes.Add(node);
                }
                else
                {
                    // A level 2 or 3 line is attached under the latest node one level up, so the
                    // list is expected to open each subsection inside a section and each item
                    // inside a subsection.
                    parents[level - 1].Nodes.Add(node);
                }

                parents[level] = node;
            }
        }
    }

    /// <summary>
    /// Strips a leading tag and sets the shared fields textColor, fontSize and isBold for this one
    /// line. Drawing and Word export read those fields right after the call, so it must come first
    /// each time. The defaults are reset first so a plain line does not inherit the previous line's
    /// style.
    /// </summary>
    private void ApplyLineFormat(ref string line)
    /* line = text to evaluate */
    {
        textColor = System.Drawing.Color.Black;
        fontSize = 9;
        isBold = false;
        if (line.StartsWith(SystemInfo.SectionTag))
        {
            line = line.Substring(4);
            fontSize = 16;
            isBold = true;
            return;
        }

        if (line.StartsWith(SystemInfo.SubsectionTag))
        {
            line = line.Substring(5);
            fontSize = 14;
            isBold = true;
            return;
        }

        if (line.StartsWith(SystemInfo.ItemTag))
        {
            line = line.Substring(6);
            fontSize = 12;
            isBold = true;
            return;
        }

        // Header tags are tested before TextPrefix, and only a line matching none of them can turn
        // red.
        if (line.StartsWith(SystemInfo.TextPrefix))
        {
            line = line.Substring(3);
            textColor = System.Drawing.Color.Blue;
            return;
        }

        // Leading spaces are ignored for the red test, but the line text itself is left
        // unstripped.
        if (line.Trim().StartsWith(StringResolver.Resolve(-1280047842)))
        {
            textColor = System.Drawing.Color.Red;
        }
    }

    private void OnFormLoad(object sender, System.EventArgs e)
    {
        splitContainer.Panel1Collapsed = true;
        splitContainer.Panel1.Resize += new System.EventHandler(OnTreePanelResize);
        splitContainer.Panel2.Resize += new System.EventHandler(OnLogPanelResize);
        // Called once by hand to fit both panels before any resize event fires.
        OnTreePanelResize(null, null);
        OnLogPanelResize(null, null);
        expandButton.Click += new System.EventHandler(OnExpandClick);
        collapseButton.Click += new System.EventHandler(OnCollapseClick);
        outlineTreeView.AfterSelect += new TreeViewEventHandler(OnOutlineAfterSelect);
        searchButton.Click += new System.EventHandler(OnSearchClick);
    }

    private void OnFormShown(object sender, System.EventArgs e)
    {
        // Runs on Shown, so the window is already visible while the first report is built.
        SetControlsEnabled(false);
        SetStatus(StringResolver.Resolve(-1280047641));
        SystemDiagnostics.Initialize();
        logListBox.Items.Clear();
        logListBox.Items.AddRange(ItemGenerator.Generate(true));
        pendingRestore = false;
        SetControlsEnabled(true);
    }

    private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        // On every close Apply is called with false, whatever the last action was. pendingRestore
        // only decides whether the extra message appears. It is true only when Enable was the
        // later of Enable and Disable.
        ComponentKeys.Apply(ToolchainDetector.ListedEntries, false);
        if (pendingRestore)
        {
            System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280047671));
        }
    }

    private void OnFormResize(object sender, System.EventArgs e)
    {
        // U S E R   F O R M   R E S I Z E   A C T I O N S
        splitContainer.Width = ClientSize.Width - 2 * splitContainer.Left;
        // Keeps equal left and right margins and a 5 pixel bottom gap.
        splitContainer.Height = ClientSize.Height - splitContainer.Top - 5;
    }

    // This event is required for the colored list items
    // This event is required to set the row item height, which is the font height plus a pixel margin at the top and bottom
    //
    private void OnLogMeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
    {
        if (logListBox.Items.Count == 0)
        {
            return;
        }

        string text = logListBox.Items[e.Index].ToString();
        // Heights mirror the header font sizes plus a 4 pixel margin; a section line gets 16 + 4 =
        // 20. The tests are independent, so the last matching tag wins.
        int height = 12; // always has to have a default value
        if (text.StartsWith(SystemInfo.SectionTag))
        {
            height = 16;
        }

        if (text.StartsWith(SystemInfo.SubsectionTag))
        {
            height = 14;
        }

        if (text.StartsWith(SystemInfo.ItemTag))
        {
            height = 12;
        }

        e.ItemHeight = height + 4;
    }

    // This event is required for the colored list items
    //
    private void OnLogDrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
    {
        e.DrawBackground();
        // If no items return
        if (logListBox.Items.Count == 0)
        {
            return;
        }

        if (e.Index == -1)
        {
            return;
        }

        string line = logListBox.Items[e.Index].ToString();
        ApplyLineFormat(ref line);
        int x = 0;
        // Text starts 2 pixels above the row; the icon sits 4 pixels below that.
        int y = e.Bounds.Top - 2;
        System.Drawing.FontStyle style;
        // Compared after the tag is stripped. A matching line gets the form icon, and its text
        // shifts 20 pixels right.
        if (line == StringResolver.Resolve(-1280048028))
        {
            using (System.Drawing.Icon icon = new System.Drawing.Icon(Icon, 16, 16))
            using (System.Drawing.Image image = icon.ToBitmap())
            {
                e.Graphics.DrawImage(image, x + 2, y + 4, 16, 16);
            }
            x = 20;
        }

        style = (isBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular);
        using (System.Drawing.Font font = new System.Drawing.Font(StringResolver.Resolve(-1280048015), fontSize, style))
        using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(textColor))
        {
            e.Graphics.DrawString(line, font, brush,
            x,
            y);
        }
    }

    // when we select a listbox line, remove unwanted "click persisting"
    private void OnLogClick(object sender, System.EventArgs e)
    {
        // The list allows extended multi-selection, so search hits stay selected; a click keeps
        // only the clicked line.
        int selected = logListBox.SelectedIndex;
        logListBox.SelectedItems.Clear();
        if (selected != -1)
        {
            logListBox.SetSelected(selected, true);
        }
    }

    // when the split TreeView is visible pressing the expand button -> expand tree
    private void OnExpandClick(object sender, System.EventArgs e)
    {
        outlineTreeView.ExpandAll();
    }

    // when the split TreeView is visible pressing the collapse button -> collapse tree
    private void OnCollapseClick(object sender, System.EventArgs e)
    {
        outlineTreeView.CollapseAll();
    }

    // U P D A T E   S P L I T P A N E L   C O N T E N T   S I Z E S
    //
    private void OnTreePanelResize(object sender, System.EventArgs e)
    {
        outlineTreeView.Width = splitContainer.Panel1.Width - 2 * outlineTreeView.Left;
        outlineTreeView.Height = splitContainer.Panel1.Height - outlineTreeView.Top - 4;
    }

    private void OnLogPanelResize(object sender, System.EventArgs e)
    {
        logListBox.Width = splitContainer.Panel2.Width;
        logListBox.Height = splitContainer.Panel2.Height;
    }

    private void OnOutlineAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
    {
        int index =
        int.Parse(e.Node.Tag.ToString());

        logListBox.SelectedItems.Clear();
        logListBox.SetSelected(index, true);
        // Scrolls so the chosen header is the top visible row.
        logListBox.TopIndex = index;
        logListBox.Refresh();
    }

    private void OnSearchClick(object sender, System.EventArgs e)
    {
        // Case-insensitive, because both the term and each line are lowered. An empty box leaves
        // the current selection alone; otherwise each search replaces it.
        string term = searchTextBox.Text.ToLower();
        if (string.IsNullOrEmpty(term))
        {
            return;
        }

        // remove current selections
        logListBox.SelectedItems.Clear();
        for (int i = 0; i < logListBox.Items.Count; i++)
        {
            if (logListBox.Items[i].ToString().ToLower().Contains(term))
            {
                logListBox.SetSelected(i, true);
            }
        }
    }

    private void ApplyWordFont(ref Aspose.Words.Font font)
    {
        // Cleared first so no attribute from the previous line carries over.
        font.ClearFormatting();
        font.Name = StringResolver.Resolve(-1280048015);
        font.Size = fontSize;
        font.Italic = false;
        font.Bold = isBold;
        font.Color = textColor;
        font.Underline = Aspose.Words.Underline.None;
    }

    private void SaveLog()
    {
        try
        {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            // Every item is cast to string. A non-string item throws inside the try and is
            // reported as a failed save.
            foreach (string line in logListBox.Items)
            {
                lines.Add(line);
            }

            // Overwrites any earlier log at the same path.
            System.IO.File.WriteAllLines(logFilePath, lines);
            System.Windows.Forms.MessageBox.Show(System.String.Format(StringResolver.Resolve(-1280048064), logFilePath), appName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
        }

        catch (System.Exception ex)
        {
            System.Windows.Forms.MessageBox.Show(System.String.Format(StringResolver.Resolve(-1280048103), logFilePath, ex.Message), appName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
        }
    }

    private void ExportToWord()
    {
        Aspose.Words.DocumentBuilder builder;
        Aspose.Words.Font font;
        string folder;
        Aspose.Words.Document document = new Aspose.Words.Document();
        builder = new Aspose.Words.DocumentBuilder(document);
        builder.PageSetup.PaperSize = Aspose.Words.PaperSize.A4;
        builder.PageSetup.Orientation = Aspose.Words.Orientation.Landscape;
        builder.PageSetup.Margins = Aspose.Words.Margins.Narrow;
        // Set the license for Aspose.Words to enable full functionality.
        Aspose.Words.License license = new Aspose.Words.License();
        int index;
        string licensePath = StringResolver.Resolve(-1280047916);
        // When the relative license path is not found from the current directory, three
        // environment variables are tried in order, and the first existing folder plus a sub-path
        // becomes its base.
        if (!System.IO.File.Exists(licensePath))
        {
            /* manage lack of license file */
            folder = System.Environment.GetEnvironmentVariable(StringResolver.Resolve(-1280047616));
            if (System.IO.Directory.Exists(folder))
            {
                folder = System.IO.Path.Combine(folder, StringResolver.Resolve(-1280047169));
            }
            else
            {
                folder = System.Environment.GetEnvironmentVariable(StringResolver.Resolve(-1280047953));
                if (System.IO.Directory.Exists(folder))
                {
                    folder = System.IO.Path.Combine(folder, StringResolver.Resolve(-1280047999));
                }
                else
                {
                    folder = System.Environment.GetEnvironmentVariable(StringResolver.Resolve(-1280047982));
                    if (System.IO.Directory.Exists(folder))
                    {
                        folder = System.IO.Path.Combine(folder, StringResolver.Resolve(-1280047999));
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280048277) + folder + StringResolver.Resolve(-1280048257));
                    }
                }
            }

            licensePath = System.IO.Path.Combine(folder, licensePath);
        }

        license.SetLicense(licensePath);
        // This is the builder's live font, so every change to it applies to the text written next.
        font = builder.Font;
        System.Drawing.Icon icon = new System.Drawing.Icon(Icon, 16, 16);
        System.Drawing.Image iconImage = new System.Drawing.Bitmap(icon.ToBitmap(), new System.Drawing.Size(16, 16));
        builder.InsertImage(iconImage);
        builder.Write(StringResolver.Resolve(-1280047872));

        string firstHeader = SystemInfo.SectionTag + StringResolver.Resolve(-1280047864);
        float lineSize;
        int firstBodyIndex;
        System.Drawing.Image legendImage;
        System.Drawing.Graphics legendGraphics;
        System.Drawing.Color[] legendColors;
        string line;
        for (index = 0, firstBodyIndex = 0; index < logListBox.Items.Count; index++)
        {
            line = logListBox.Items[index].ToString();
            // Stops on the first header line, which is left for the body loop. Lines above it go
            // before the contents table without heading styles. On an empty list firstBodyIndex
            // stays 0 and no body is written.
            firstBodyIndex = index;
            if (line.StartsWith(firstHeader))
            {
                break;
            }

            ApplyLineFormat(ref line);
            ApplyWordFont(ref font);
            builder.Writeln(line);
        }

        // Resets the builder font after the preface lines so the contents heading does not take
        // the last line's style.
        font.Name = StringResolver.Resolve(-1280048015);
        font.Size = 10;
        font.Bold = false;
        font.Color = System.Drawing.Color.Black;
        builder.Writeln();

        builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.TocHeading;
        builder.Writeln(StringResolver.Resolve(-1280048311));

        // TOC entry styles are set before the field is inserted; all three levels use 9 pt in the
        // list font.
        document.Styles[Aspose.Words.StyleIdentifier.Toc1].Font.Size = 9;
        document.Styles[Aspose.Words.StyleIdentifier.Toc1].Font.Name = StringResolver.Resolve(-1280048015);
        document.Styles[Aspose.Words.StyleIdentifier.Toc2].Font.Size = 9;
        document.Styles[Aspose.Words.StyleIdentifier.Toc2].Font.Name = StringResolver.Resolve(-1280048015);
        document.Styles[Aspose.Words.StyleIdentifier.Toc3].Font.Size = 9;
        document.Styles[Aspose.Words.StyleIdentifier.Toc3].Font.Name = StringResolver.Resolve(-1280048015);
        font.Size = 9;
        // Back to Normal so the TOC field paragraph does not keep the TocHeading style.
        builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Normal;
        builder.InsertTableOfContents(StringResolver.Resolve(-1280048337));
        builder.InsertBreak(Aspose.Words.BreakType.PageBreak);

        index = firstBodyIndex;
        for (; index < logListBox.Items.Count; index++)
        {
            string text = logListBox.Items[index].ToString();
            ApplyLineFormat(ref text);
            ApplyWordFont(ref font);

            // The paragraph style follows the size ApplyLineFormat chose: 16, 14 and 12 become
            // Heading1 to Heading3, which the table of contents lists. All other lines, including
            // 9 pt blue and red ones, are Normal. Changing those sizes there changes the contents
            // table.
            lineSize = fontSize;
            if (lineSize != 12F)
            {
                if (lineSize != 14F)
                {
                    if (lineSize != 16F)
                    {
                        // The builder keeps the last paragraph style across Writeln, so plain
                        // lines must be set back to Normal explicitly.
                        builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Normal;
                    }
                    else
                    {
                        builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Heading1;
                    }
                }
                else
                {
                    builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Heading2;
                }
            }
            else
            {
                builder.ParagraphFormat.StyleIdentifier = Aspose.Words.StyleIdentifier.Heading3;
            }

            builder.Writeln(text);
        }

        /* restore prior Builder default font formatting */
        font.ClearFormatting();
        font.Name = StringResolver.Resolve(-1280048015);
        font.Size = 9;
        font.Italic = false;
        font.Bold = false;
        font.Color = System.Drawing.Color.Black;
        font.Underline = Aspose.Words.Underline.None;

        builder.Writeln();
        // One bitmap is refilled before each insert so each swatch shows its own colour. The
        // colours match the black, blue and red that ApplyLineFormat uses.
        legendImage = new System.Drawing.Bitmap(16, 16);
        legendGraphics = System.Drawing.Graphics.FromImage(legendImage);
        legendColors = new System.Drawing.Color[] { System.Drawing.Color.Black, System.Drawing.Color.Blue, System.Drawing.Color.Red };
        string[] legendTexts = new string[] { StringResolver.Resolve(-1280048328), StringResolver.Resolve(-1280048156), StringResolver.Resolve(-1280048215) };
        for (int i = 0; i < 3; i++)
        {
            legendGraphics.FillRectangle(new System.Drawing.SolidBrush(legendColors[i]), new System.Drawing.Rectangle(0, 0, 16, 16));
            builder.InsertImage(legendImage);
            builder.Write(StringResolver.Resolve(-1280047872));
            font.Color = legendColors[i];
            builder.Writeln(legendTexts[i]);
        }

        legendGraphics.Dispose();
        // The page field goes, centred, into the primary footer after the body is complete.
        builder.MoveToHeaderFooter(Aspose.Words.HeaderFooterType.FooterPrimary);
        builder.ParagraphFormat.Alignment = Aspose.Words.ParagraphAlignment.Center;
        builder.InsertField(StringResolver.Resolve(-1280048229), string.Empty);
        // Fields are computed before saving so the contents table and footer field hold values in
        // the saved file.
        document.NormalizeFieldTypes();
        document.UpdateFields();
        document.UpdatePageLayout();
        document.Save(wordFilePath);
        System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280048530) + wordFilePath + StringResolver.Resolve(-1280048513));
    }

    // U S E R   M E N U   A C T I O N S
    //
    private void OnListClick(object sender, System.EventArgs e)
    {
        UpdateOutline(false);
        logListBox.Items.Clear();
        logListBox.Items.AddRange(ComponentKeys.Apply(ToolchainDetector.ListedEntries));
    }

    private void OnEnableClick(object sender, System.EventArgs e)
    {
        UpdateOutline(false);
        logListBox.Items.Clear();
        logListBox.Items.AddRange(ComponentKeys.Apply(ToolchainDetector.ListedEntries, true));
        pendingRestore = true;
    }

    private void OnDisableClick(object sender, System.EventArgs e)
    {
        UpdateOutline(false);
        logListBox.Items.Clear();
        logListBox.Items.AddRange(ComponentKeys.Apply(ToolchainDetector.ListedEntries, false));
        pendingRestore = false;
    }

    // this option fills up the ListBox
    private void OnRunTestsClick(object sender, System.EventArgs e)
    {
        SystemInfo.IsEnabled = (System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280048564), StringResolver.Resolve(-1280048597), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes);
        SetControlsEnabled(false);
        logListBox.Items.Clear();
        // The counter in slot 0 is zeroed before any rows are generated, so each run starts from
        // zero.
        SystemInfo.Counters[0] = 0;
        // Blocks are appended in this order, which becomes the order of the report, the outline
        // and the Word export.
        logListBox.Items.AddRange(ItemGenerator.Generate(false));
        logListBox.Items.Add(new String('=', 128));
        // Each Refresh repaints the list between blocks, because the whole run stays on the UI
        // thread.
        logListBox.Refresh();
        logListBox.Items.AddRange(SummaryItems.Build());
        logListBox.Refresh();

        logListBox.Items.AddRange(GroupItems.Build());
        logListBox.Refresh();

        logListBox.Items.AddRange(ExtraItems.Build());
        logListBox.Refresh();

        logListBox.Items.AddRange(OfficeRegistryReporter.BuildOfficeReport());
        logListBox.Refresh();

        logListBox.Items.AddRange(ToolchainDetector.BuildReport());
        logListBox.Refresh();

        logListBox.Items.AddRange(SystemDiagnostics.BuildReport());
        logListBox.Refresh();

        logListBox.Items.AddRange(OfficeRegistryReporter.BuildSystemReport());
        logListBox.Refresh();

        logListBox.Items.AddRange(ToolchainDetector.ReportEntries(ToolchainDetector.ListedEntries));
        logListBox.Refresh();

        logListBox.Items.AddRange(LinkAuditReport.BuildLinkReport(ToolchainDetector.ListedEntries));
        logListBox.Refresh();

        logListBox.Items.AddRange(VersionCheckReport.Diagnostics_P_Dados(ToolchainDetector.ListedEntries));
        logListBox.Refresh();

        logListBox.Items.AddRange(FilterItems.Build(ToolchainDetector.ScannedEntries));
        logListBox.Refresh();

        logListBox.Items.AddRange(SystemDiagnostics.BuildUnclassifiedReport());

        logListBox.Items.Add(new String('=', 128));
        logListBox.Items.Add(StringResolver.Resolve(-1280048636) + System.DateTime.Now.ToString(StringResolver.Resolve(-1280048631)));
        logListBox.Refresh();
        SetProgress(100);

        // The tree is built only after the last row is added, since node tags hold list indices.
        UpdateOutline(true);
        if (System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280048416), appName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
        {
            SaveLog(); // do action depending on msgbox Button request
        }

        SetControlsEnabled(true);
        SetStatus(string.Empty); // clear title
    }

    private void OnSaveLogClick(object sender, System.EventArgs e)
    {
        SaveLog();
    }

    private void OnExportWordClick(object sender, System.EventArgs e)
    {
        ExportToWord();
    }

    private void OnLoadLogClick(object sender, System.EventArgs e)
    {
        // Only an explicit No cancels; the current list is then kept.
        if (
            System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-1280048422), StringResolver.Resolve(-1280048501), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
        {
            return;
        }

        string[] lines = System.IO.File.ReadAllLines(logFilePath);
        logListBox.Items.Clear();
        for (int i = 0; i < lines.Length; i++)
        {
            logListBox.Items.Add(lines[i]);
        }

        // Rebuilds the tree from the loaded lines so node indices match them.
        UpdateOutline(true);
    }

    private void OnToggleOutlineClick(object sender, System.EventArgs e)
    {
        splitContainer.Panel1Collapsed = !splitContainer.Panel1Collapsed;
        // Refits both panels' controls to the sizes after the collapse toggle.
        OnTreePanelResize(null, null); // update controls AND splitpanel
        OnLogPanelResize(null, null); // update controls AND splitpanel
    }

    protected override void Dispose(bool disposing)
    { /* disposing = true: this method was called from Dispose */
        if (disposing && (components != null))
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    //          -- don't mess with the lines below --
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlineExportForm));
        logListBox = new System.Windows.Forms.ListBox();
        splitContainer = new System.Windows.Forms.SplitContainer();
        searchLabel = new System.Windows.Forms.Label();
        outlineLabel = new System.Windows.Forms.Label();
        searchTextBox = new System.Windows.Forms.TextBox();
        collapseButton = new System.Windows.Forms.Button();
        expandButton = new System.Windows.Forms.Button();
        searchButton = new System.Windows.Forms.Button();
        outlineTreeView = new System.Windows.Forms.TreeView();
        mainMenu = new System.Windows.Forms.MenuStrip();
        listMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        enableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        runTestsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        saveLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        exportWordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        fileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        loadLogMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        fileSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        outlineMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        disableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
        splitContainer.Panel1.SuspendLayout();
        splitContainer.Panel2.SuspendLayout();
        splitContainer.SuspendLayout();
        mainMenu.SuspendLayout();
        this.SuspendLayout();
        logListBox.Dock = System.Windows.Forms.DockStyle.Fill;
        logListBox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
        logListBox.Font = new System.Drawing.Font(StringResolver.Resolve(-1280048015), 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
        0);
        logListBox.FormattingEnabled = true;
        logListBox.HorizontalScrollbar = true;
        logListBox.ItemHeight = 15;
        logListBox.Location = new System.Drawing.Point(0, 0);
        logListBox.Name = StringResolver.Resolve(-1280048796);
        logListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        logListBox.Size = new System.Drawing.Size(307, 415);
        logListBox.TabIndex = 0;
        logListBox.Click += new System.EventHandler(OnLogClick);
        logListBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(OnLogDrawItem);
        logListBox.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(OnLogMeasureItem);
        splitContainer.Location = new System.Drawing.Point(15, 26);
        splitContainer.Margin = new System.Windows.Forms.Padding(2);
        splitContainer.Name = StringResolver.Resolve(-1280048780);
        splitContainer.Panel1.Controls.Add(searchLabel);
        splitContainer.Panel1.Controls.Add(searchTextBox);
        splitContainer.Panel1.Controls.Add(searchButton);
        splitContainer.Panel1.Controls.Add(outlineLabel);
        splitContainer.Panel1.Controls.Add(collapseButton);
        splitContainer.Panel1.Controls.Add(expandButton);
        splitContainer.Panel1.Controls.Add(outlineTreeView);
        splitContainer.Panel1MinSize = 0;
        splitContainer.Panel2.Controls.Add(logListBox);
        splitContainer.Size = new System.Drawing.Size(571, 415);
        splitContainer.SplitterDistance = 261;
        splitContainer.SplitterWidth = 3;
        splitContainer.TabIndex = 14;
        searchLabel.AutoSize = true;
        searchLabel.Location = new System.Drawing.Point(3, 8);
        searchLabel.Name = StringResolver.Resolve(-1280048828);
        searchLabel.Size = new System.Drawing.Size(40, 13);
        searchLabel.TabIndex = 3;
        searchLabel.Text = StringResolver.Resolve(-1280048823);
        searchTextBox.Location = new System.Drawing.Point(48, 8);
        searchTextBox.Name = StringResolver.Resolve(-1280048806);
        searchTextBox.Size = new System.Drawing.Size(142, 20);
        searchTextBox.TabIndex = 5;
        searchButton.Location = new System.Drawing.Point(196, 8);
        searchButton.Margin = new System.Windows.Forms.Padding(2);
        searchButton.Name = StringResolver.Resolve(-1280048851);
        searchButton.Size = new System.Drawing.Size(21, 23);
        searchButton.TabIndex = 7;
        searchButton.Text = StringResolver.Resolve(-1280048835);
        searchButton.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        searchButton.UseVisualStyleBackColor = true;
        outlineLabel.AutoSize = true;
        outlineLabel.Font = new System.Drawing.Font(StringResolver.Resolve(-1280048893), 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point,
        0);
        outlineLabel.Location = new System.Drawing.Point(33, 38);
        outlineLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
        outlineLabel.Name = StringResolver.Resolve(-1280048666);
        outlineLabel.Size = new System.Drawing.Size(152, 13);
        outlineLabel.TabIndex = 6;
        outlineLabel.Text = StringResolver.Resolve(-1280048311);
        collapseButton.Location = new System.Drawing.Point(196, 33);
        collapseButton.Margin = new System.Windows.Forms.Padding(2);
        collapseButton.Name = StringResolver.Resolve(-1280048661);
        collapseButton.Size = new System.Drawing.Size(21, 23);
        collapseButton.TabIndex = 2;
        collapseButton.Text = StringResolver.Resolve(-1280048647);
        collapseButton.UseVisualStyleBackColor = true;
        expandButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
        expandButton.Location = new System.Drawing.Point(6, 33);
        expandButton.Margin = new System.Windows.Forms.Padding(2);
        expandButton.Name = StringResolver.Resolve(-1280048703);
        expandButton.Size = new System.Drawing.Size(21, 23);
        expandButton.TabIndex = 1;
        expandButton.Text = StringResolver.Resolve(-1280048673);
        expandButton.UseVisualStyleBackColor = true;
        outlineTreeView.Location = new System.Drawing.Point(2, 63);
        outlineTreeView.Margin = new System.Windows.Forms.Padding(2);
        outlineTreeView.Name = StringResolver.Resolve(-1280048729);
        outlineTreeView.Size = new System.Drawing.Size(250, 305);
        outlineTreeView.TabIndex = 0;
        mainMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
        mainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { listMenuItem, enableMenuItem, runTestsMenuItem, fileMenuItem, disableMenuItem });
        mainMenu.Location = new System.Drawing.Point(0, 0);
        mainMenu.Name = StringResolver.Resolve(-1280048724);
        mainMenu.Size = new System.Drawing.Size(728, 24);
        mainMenu.TabIndex = 15;
        mainMenu.Text = StringResolver.Resolve(-1280048724);
        listMenuItem.Name = StringResolver.Resolve(-1280048707);
        listMenuItem.Size = new System.Drawing.Size(79, 20);
        listMenuItem.Text = StringResolver.Resolve(-1280048746);
        listMenuItem.Click += new System.EventHandler(OnListClick);
        enableMenuItem.Name = StringResolver.Resolve(-1280049052);
        enableMenuItem.Size = new System.Drawing.Size(84, 20);
        enableMenuItem.Text = StringResolver.Resolve(-1280049026);
        enableMenuItem.Click += new System.EventHandler(OnEnableClick);
        runTestsMenuItem.Name = StringResolver.Resolve(-1280049075);
        runTestsMenuItem.Size = new System.Drawing.Size(85, 20);
        runTestsMenuItem.Text = StringResolver.Resolve(-1280049116);
        runTestsMenuItem.Click += new System.EventHandler(OnRunTestsClick);
        fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { saveLogMenuItem, exportWordMenuItem, fileSeparator1, loadLogMenuItem, fileSeparator2, outlineMenuItem });
        fileMenuItem.Name = StringResolver.Resolve(-1280049101);
        fileMenuItem.Size = new System.Drawing.Size(61, 20);
        fileMenuItem.Text = StringResolver.Resolve(-1280049151);
        saveLogMenuItem.Name = StringResolver.Resolve(-1280049133);
        saveLogMenuItem.Size = new System.Drawing.Size(304, 22);
        saveLogMenuItem.Text = StringResolver.Resolve(-1280048913);
        saveLogMenuItem.Click += new System.EventHandler(OnSaveLogClick);
        exportWordMenuItem.Name = StringResolver.Resolve(-1280048944);
        exportWordMenuItem.Size = new System.Drawing.Size(304, 22);
        exportWordMenuItem.Text = StringResolver.Resolve(-1280048980);
        exportWordMenuItem.Click += new System.EventHandler(OnExportWordClick);
        fileSeparator1.Name = StringResolver.Resolve(-1280048994);
        fileSeparator1.Size = new System.Drawing.Size(301, 6);
        loadLogMenuItem.Name = StringResolver.Resolve(-1280045196);
        loadLogMenuItem.Size = new System.Drawing.Size(304, 22);
        loadLogMenuItem.Text = StringResolver.Resolve(-1280045248);
        loadLogMenuItem.Click += new System.EventHandler(OnLoadLogClick);
        fileSeparator2.Name = StringResolver.Resolve(-1280045280);
        fileSeparator2.Size = new System.Drawing.Size(301, 6);
        outlineMenuItem.Name = StringResolver.Resolve(-1280045306);
        outlineMenuItem.Size = new System.Drawing.Size(66, 20);
        outlineMenuItem.Text = StringResolver.Resolve(-1280045291);
        outlineMenuItem.Click += new System.EventHandler(OnToggleOutlineClick);
        disableMenuItem.Name = StringResolver.Resolve(-1280045083);
        disableMenuItem.Size = new System.Drawing.Size(101, 20);
        disableMenuItem.Text = StringResolver.Resolve(-1280045062);
        disableMenuItem.Click += new System.EventHandler(OnDisableClick);
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(728, 458);
        this.Controls.Add(splitContainer);
        this.Controls.Add(mainMenu);
        this.Icon = ((System.Drawing.Icon)resources.GetObject(StringResolver.Resolve(-1280045100)));
        this.MainMenuStrip = mainMenu;
        this.Name = StringResolver.Resolve(-1280045147);
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringResolver.Resolve(-1280045133);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(OnFormClosing);
        this.Load += new System.EventHandler(OnFormLoad);
        this.Shown += new System.EventHandler(OnFormShown);
        this.Resize += new System.EventHandler(OnFormResize);
        splitContainer.Panel1.ResumeLayout(false);
        splitContainer.Panel1.PerformLayout();
        splitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
        splitContainer.ResumeLayout(false);
        mainMenu.ResumeLayout(false);
        mainMenu.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
