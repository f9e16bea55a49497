using System;
using System.Text;
using libmpv.Ude.Probers;

namespace libmpv.Ude.Backend
{
    /// <summary>
    /// Detection result pairing an encoding name with its confidence and, when known, the prober
    /// that produced it.
    /// </summary>
    public class DetectionDetail
    {
        /// <summary>
        ///    http://msdn.microsoft.com/en-us/library/system.text.encoding(v=vs.110).aspx
        ///    http://msdn.microsoft.com/en-us/library/system.text.encoding.webname(v=vs.110).aspx
        ///    IE8 encoding names search "<meta charset=" for iana string token value
        ///    http://www.iana.org/assignments/character-sets/character-sets.xml
        /// </summary>
        public string EncodingName { get; }
        public Encoding Encoding { get; set; }
        public float Confidence { get; set; }

        public CharsetProber Prober { get; set; }

        public DetectionDetail(string encodingShortName, float confidence, CharsetProber prober = null)
        {
            // Set first so the requested name is kept when GetEncoding succeeds; the catch branch
            // overwrites it.
            EncodingName = encodingShortName;
            Confidence = confidence;

            try
            {
                // Throws for names the runtime does not recognise, which sends construction into
                // the UTF-8 fallback.
                Encoding = Encoding.GetEncoding(encodingShortName);
            }
            catch (Exception)
            {
                // For cases where an encoding name is not detected by Encoding.GetEncoding (eg. under Linux)
                Encoding = Encoding.UTF8;
                // Name, encoding and confidence are all reset together so the three never disagree
                // after a fallback.
                EncodingName = "UTF-8";
                // A fallback result reports full confidence, so callers cannot tell it from a real
                // detection by this value.
                Confidence = 1.0f;
            }

            Prober = prober;
        }

        /// <summary>
        /// Reads name and confidence from the prober; a null prober throws here rather than
        /// reaching the main constructor.
        /// </summary>
        public DetectionDetail(CharsetProber prober) : this(prober.GetCharsetName,
            prober.GetConfidence(), prober)
        {
        }
    }
}
