using System;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        Application.EnableVisualStyles();
        OutlineExportForm form = new OutlineExportForm(args);
        // Must be set before Run, which returns only after the form closes.
        ReportWriter.Form = form;
        Application.Run(form);
    }
}
