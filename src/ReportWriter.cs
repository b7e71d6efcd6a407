/// <summary>
/// The report's link to the window: progress and status go to the form that Main hands in.
/// </summary>
internal static class ReportWriter
{
    public static OutlineExportForm Form;

    public static void ShowProgress(int value)
    {
        if (Form != null)
        {
            Form.SetProgress(value);
        }
    }

    public static void ShowProgress(string value)
    {
        if (Form != null)
        {
            Form.SetStatus(value);
        }
    }

    /// <summary>
    /// Lets the window repaint while the report is built on the UI thread.
    /// </summary>
    public static void DoEvents()
    {
        System.Windows.Forms.Application.DoEvents();
    }
}
