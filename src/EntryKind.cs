/// <summary>
/// The family of an installation; a new entry is Unknown until its registry values say more.
/// </summary>
internal enum EntryKind
{
    Unknown,
    Version30,
    Version31,
    Cloud,
    Version25,
    Firebird,
    WebService,
    ThinWebService,
    App,
    Link
}
