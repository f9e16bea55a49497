/*
 * Two JSON text layouts: None is 0 and Indented is 1. The explicit values stay the same if the
 * members are reordered.
 */
namespace libmpv.FastJson.Enums
{
    public enum JsonTextFormatting
    {
        None = 0,
        Indented = 1
    }
}
