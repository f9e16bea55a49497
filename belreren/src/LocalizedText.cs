// Stand-in for the program's hidden string table. The program reads its own strings through a
// hidden string table (LocalizedText.alh/Get, dp.alh, bg.va, dr.ate) that is not part of this source.
// This class decodes nothing: every lookup returns an empty string.
public static class LocalizedText
{
    public static string alh(int id) => string.Empty;

    public static string Get(int id) => string.Empty;
}
