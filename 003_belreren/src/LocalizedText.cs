// Stand-in for the program's hidden string table. The first commit reads its own strings through
// obfuscated calls (LocalizedText.alh/Get, dp.alh, bg.va, dr.ate) whose table is not part of it.
// This class decodes nothing: every lookup returns an empty string.
public static class LocalizedText
{
    public static string alh(int id) => string.Empty;

    public static string Get(int id) => string.Empty;
}
