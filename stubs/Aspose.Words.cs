// Stand-in for Aspose.Words, a paid library that cannot be had here. License.SetLicense always
// refuses, as an invalid licence does, so the Word export stops there. The other members only let
// OutlineExportForm compile: no document writer is built.
using System;
using System.Drawing;

namespace Aspose.Words
{
    public sealed class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No licence: this stand-in refuses every licence (" + licenseName + ").");
        }
    }

    public enum PaperSize { A4 }
    public enum Orientation { Landscape }
    public enum Margins { Narrow }
    public enum Underline { None }
    public enum BreakType { PageBreak }
    public enum HeaderFooterType { FooterPrimary }
    public enum ParagraphAlignment { Center }
    public enum StyleIdentifier { Normal, Heading1, Heading2, Heading3, Toc1, Toc2, Toc3, TocHeading }

    public sealed class PageSetup
    {
        public PaperSize PaperSize { get; set; }
        public Orientation Orientation { get; set; }
        public Margins Margins { get; set; }
    }

    public sealed class Font
    {
        public string Name { get; set; }
        public double Size { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public Color Color { get; set; }
        public Underline Underline { get; set; }
        public void ClearFormatting() { }
    }

    public sealed class ParagraphFormat
    {
        public StyleIdentifier StyleIdentifier { get; set; }
        public ParagraphAlignment Alignment { get; set; }
    }

    public sealed class Style
    {
        public Font Font { get; set; }
    }

    public sealed class StyleCollection
    {
        /// <summary>
        /// Gives null for every identifier, unlike Aspose.Words, which returns the built-in style.
        /// </summary>
        public Style this[StyleIdentifier sti] { get { return null; } }
    }

    public sealed class Document
    {
        public StyleCollection Styles { get; set; }
        public void NormalizeFieldTypes() { }
        public void UpdateFields() { }
        public void UpdatePageLayout() { }
        /// <summary>
        /// Writes no file here, unlike Aspose.Words, which saves the document to that path.
        /// </summary>
        public void Save(string fileName) { }
    }

    public sealed class DocumentBuilder
    {
        public DocumentBuilder(Document doc) { }
        public PageSetup PageSetup { get; } = new PageSetup();
        public Font Font { get; set; }
        public ParagraphFormat ParagraphFormat { get; set; }
        public void InsertImage(Image image) { }
        public void Write(string text) { }
        public void Writeln() { }
        public void Writeln(string text) { }
        public void InsertTableOfContents(string switches) { }
        public void InsertBreak(BreakType breakType) { }
        public void MoveToHeaderFooter(HeaderFooterType headerFooterType) { }
        public void InsertField(string fieldCode, string fieldValue) { }
    }
}
