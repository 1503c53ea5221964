using System.Linq;
using CrossProduct.Common.DataSets;

namespace CrossProduct.Common
{
    /// <summary>
    /// Maps codes that are too long for a target system to shorter ones.
    /// </summary>
    public static class Smacker
    {
        /// <summary>
        /// A value that smacks already maps for the product is replaced by its code, and false is
        /// returned. A value longer than the settings' MaxLength becomes a new code of MaxLength
        /// characters: its first characters, made unique among the codes in smacks by a counter in
        /// place of its last characters. True tells the caller to store that new mapping.
        /// </summary>
        /// <param name="reverse">look up from code back to value</param>
        /// <param name="lookupOnly">never make a new code</param>
        public static bool SmackLibrary(ref string value,
                                        ref SharedDb.HL7SmackDataTable smacks,
                                        SharedDb.HL7SmackSettingsDataTable settings,
                                        EProducts product,
                                        bool reverse,
                                        bool lookupOnly)
        {
            SharedDb.HL7SmackRow[] mappings = smacks.Rows.Cast<SharedDb.HL7SmackRow>().ToArray();
            foreach (SharedDb.HL7SmackRow mapping in mappings)
            {
                if (mapping.Product == product.ToString() && (reverse ? mapping.SmackValue : mapping.Value) == value)
                {
                    value = reverse ? mapping.Value : mapping.SmackValue;
                    return false;
                }
            }
            if (lookupOnly || settings.Rows.Count == 0)
            {
                return false;
            }
            int maxLength = ((SharedDb.HL7SmackSettingsRow)settings.Rows[0]).MaxLength;
            if (value.Length <= maxLength)
            {
                return false;
            }
            string code = value.Substring(0, maxLength);
            for (int counter = 1; mappings.Any(mapping => mapping.SmackValue == code); counter++)
            {
                code = value.Substring(0, maxLength - counter.ToString().Length) + counter;
            }
            value = code;
            return true;
        }
    }
}
