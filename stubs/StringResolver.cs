// Stand-in for the released build's table of hidden strings. Nothing is decoded: every id comes
// back as its own number, as text, from both Get and Resolve (one table), so the program's hidden
// captions, headings, separators and file names show as numbers.
using System.Globalization;
using System.Text;

internal static class StringResolver
{
    static StringResolver()
    {
        // SystemInfo.FileEncoding asks for an encoding by a hidden name; a placeholder name gets
        // the system's default encoding instead of an exception.
        Encoding.RegisterProvider(new PlaceholderEncodingProvider());
    }

    public static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    public static string Resolve(int id)
    {
        return Get(id);
    }

    private sealed class PlaceholderEncodingProvider : EncodingProvider
    {
        public override Encoding GetEncoding(string name)
        {
            int id;
            return int.TryParse(name, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out id) ? Encoding.Default : null;
        }

        public override Encoding GetEncoding(int codepage)
        {
            return null;
        }
    }
}
