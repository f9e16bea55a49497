/*
 * Lists the categories a value can fall into: primitive numbers, strings, dates, custom objects,
 * dictionaries and sequences.
 */
namespace libmpv.Json
{
    internal enum JsTypeCode
    {
        /// <summary>
        /// Nothing is zero and so the default; later values are implicit, so inserting or
        /// reordering members renumbers everything after.
        /// </summary>
        Nothing,
        Char,
        Boolean,
        Int16,
        UInt16,
        Int32,
        Byte,
        UInt32,
        Int64,
        UInt64,
        Single,
        Double,
        Decimal,
        String,
        DateTime,
        CustomObject,
        Dictionary,
        Enumerable,
        Array,
        Ilist,
		GenericDictionary
    }
}
