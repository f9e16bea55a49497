namespace libmpv.OSDB.Models
{
    /// <summary>
    /// A search language: the code the search takes and the name shown in the language box.
    /// </summary>
    public class SubtitleLanguage
    {
        public SubtitleLanguage(string code, string name)
        {
            Code = code;
            Name = name;
        }

        public string Code { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
