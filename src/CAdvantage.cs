/*
 * Holds the host's SharedDb and hands out copies of its settings and mappings, filtered by library
 * name and product name, for code mapping. Newly made codes come back through SetSmackValue. The
 * returned tables are fresh, so changes to them never reach SharedDb.
 */
using CrossProduct.Common;
using CrossProduct.Common.DataSets;

namespace HL7.DataLayer.AdvantageDL
{
    /// <summary>
    /// The host's side of the practice data layer: the target system, and the code mapping
    /// settings and mappings that the host keeps in SharedDb.
    /// </summary>
    public class CAdvantage
    {
        public eTargetSystem ConnectionType { get; set; }

        public bool? EnableMapping { get; set; }

        public SharedDb SharedDb { get; } = new SharedDb();

        public SharedDb.HL7SmackSettingsDataTable GetSmackSettings(eLibraries library)
        {
            SharedDb.HL7SmackSettingsDataTable settings = new SharedDb.HL7SmackSettingsDataTable();
            foreach (SharedDb.HL7SmackSettingsRow row in SharedDb.HL7SmackSettings.Rows)
            {
                // ImportRow copies the row and its values into the new table. Matching is on the
                // enum's name, for example ProviderLib.
                if (row.Library == library.ToString())
                    settings.ImportRow(row);
            }
            return settings;
        }

        public SharedDb.HL7SmackDataTable GetSmackValue(eLibraries library, EProducts product)
        {
            SharedDb.HL7SmackDataTable smacks = new SharedDb.HL7SmackDataTable();
            foreach (SharedDb.HL7SmackRow row in SharedDb.HL7Smack.Rows)
            {
                if (row.Library == library.ToString() && row.Product == product.ToString())
                    smacks.ImportRow(row);
            }
            return smacks;
        }

        public void SetSmackValue(string value, string smackValue, eLibraries library)
        {
            // The product is always Advantage, whatever the caller maps, so GetSmackValue finds
            // these rows only when asked for EProducts.Advantage.
            SharedDb.HL7Smack.AddHL7SmackRow(library.ToString(), EProducts.Advantage.ToString(), value, smackValue);
        }
    }
}
