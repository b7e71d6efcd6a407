// Stand-in declarations of the COM interop types that OfficeRegistryReporter casts to, with only
// the members it uses. There is no COM under Mono: the objects are never created, and the
// reporter writes the failure into the report as lines.
using System.Collections;
using System.Runtime.InteropServices;

public enum IComPropertySet
{
    BinaryAddin,
    HtmlDocument,
    DataExchange,
    ObjectEmbedding
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A01")]
public interface IComItemCollection
{
    int Count { get; }
    ListItem GetItem(ref object index);
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A02")]
public interface ListItem
{
    object ModuleName { get; }
    string Subject { get; }
    string Keywords { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A03")]
public interface IComDocumentProperties
{
    string Caption { get; }
    IComPropertySet Owner { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A04")]
public interface ComObjectInfo
{
    string Caption { get; }
    string Url { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A05")]
public interface IHostWindow
{
    bool IsVisible { get; }
    IComWorkbook Parent { get; }
    IComItemCollection Document { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A06")]
public interface IComFolder
{
    string Path { get; }
    string Title { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A07")]
public interface IComAppInfo
{
    int LocaleId { get; }
    bool IsVisible { get; }
    IComFolder Parent { get; }
    IComItemCollection Items { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A08")]
public interface ComAppHandle
{
    string Comment { get; }
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A09")]
public interface IComWorkbook
{
    string Location { get; }
    IComItemCollection Sheets { get; }
    object Workbook { get; }
    object FindItem(string name);
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A0A")]
public interface IComCommandHost
{
    IComPageSetup Toolbars { get; }
    void ExecuteCommand(string command, string arguments, bool wait, object options);
}

[ComImport, Guid("7B2D6E51-3C0A-4F8E-9A61-2E5C9D1F0A0B")]
public interface IComPageSetup : IEnumerable
{
}
