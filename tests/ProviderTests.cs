/*
 * Checks provider lookups in CPatientDemographics and the code shortening done by Smacker.
 * GetProviderInfo reads a physician row into ProviderInfo. When the parent targets COTIVITI with
 * mapping enabled and a ProviderLib length setting exists, longer codes get a unique short code
 * stored in the parent's HL7Smack table, and GetPatient uses it too. With mapping off or unset, or
 * another target, codes stay as they are.
 */
using System.IO;
using System.Linq;
using CrossProduct.Common;
using CrossProduct.Common.DataSets;
using Xunit;

namespace HL7.DataLayer.AdvantageDL.Tests
{
    public class ProviderTests
    {
        /// <summary>
        /// Asserts the lookup succeeds, so callers see only the resulting code.
        /// </summary>
        static string ResourceCode(CPatientDemographics pdem, string code)
        {
            ProviderInfo info = new ProviderInfo();
            Assert.True(pdem.GetProviderInfo(code, ref info));
            return info.ResourceCode;
        }

        [Fact]
        public void GetProviderInfoReadsThePhysician()
        {
            CPatientDemographics pdem = CPatientDemographics.GetPDem();
            Practice.Create(new CAdvantage());
            ProviderInfo info = new ProviderInfo();

            Assert.True(pdem.GetProviderInfo("SMITHJ", ref info));
            Assert.Equal(new[] { "SMITHJ", "Smith", "John", "J", "MD", "5 Clinic Rd", "Suite 1", "Springfield", "IL", "62701" },
                new[] { info.ResourceCode, info.ResourceLastName, info.ResourceFirstName, info.ResourceMiddleInitial, info.ResourceCredentials,
                    info.Address1, info.Address2, info.City, info.State, info.ZipCode });
            Assert.Equal(new[] { "2175551000", "2175552000", "2175553000", "2175554000", "jsmith@example.com" },
                new[] { info.WorkPhone, info.HomePhone, info.FaxNumber, info.CellPhone, info.Email });

            // An unknown code gives false, and a code with a hyphen gives false and writes a
            // warning as the error log's last line.
            Assert.False(pdem.GetProviderInfo("NOBODY", ref info));
            Assert.False(pdem.GetProviderInfo("SMITH-J", ref info));
            Assert.Contains("WARNING: Warning.  A Provider with invalid characters has been detected. SMITH-J", File.ReadAllLines(Resource.HL7ErrorLog).Last());
        }

        [Fact]
        public void MappingGivesEachLongProviderCodeAUniqueShortCode()
        {
            CAdvantage parent = new CAdvantage { ConnectionType = eTargetSystem.COTIVITI, EnableMapping = true };
            // Length 3 for ProviderLib: SMITHJ becomes SMI, SMITHK would cut to SMI as well and so
            // gets SM1, and asking again reuses the stored SM1.
            parent.SharedDb.HL7SmackSettings.AddHL7SmackSettingsRow(eLibraries.ProviderLib.ToString(), 3);
            Practice.Create(parent);
            CPatientDemographics pdem = CPatientDemographics.GetPDem();

            Assert.Equal("SMI", ResourceCode(pdem, "SMITHJ"));
            Assert.Equal("SM1", ResourceCode(pdem, "SMITHK"));
            Assert.Equal("SM1", ResourceCode(pdem, "SMITHK"));
            // Two rows, one per long code; the repeated SMITHK lookup added none.
            Assert.Equal(2, parent.SharedDb.HL7Smack.Rows.Count);

            Patient ds = new Patient();
            pdem.GetPatient("DOEJO000", 1, ds);
            // Case 1's attending provider SMITHJ comes back mapped in both the patient row and the
            // provider table.
            Assert.Equal("SMI", ((Patient.PatientTblRow)ds.PatientTbl.Rows[0]).Attending_Provider);
            Assert.Equal("SMI", ((Patient.ProviderTblRow)ds.ProviderTbl.Rows[0]).ProviderID);
        }

        [Theory]
        [InlineData(eTargetSystem.COTIVITI, null)]
        [InlineData(eTargetSystem.COTIVITI, false)]
        [InlineData(eTargetSystem.Other, true)]
        public void WithoutMappingTheCodesStay(eTargetSystem target, bool? enableMapping)
        {
            // EnableMapping null or false, or a target other than COTIVITI even with mapping on,
            // leaves SMITHJ whole despite the 3-character setting.
            CAdvantage parent = new CAdvantage { ConnectionType = target, EnableMapping = enableMapping };
            parent.SharedDb.HL7SmackSettings.AddHL7SmackSettingsRow(eLibraries.ProviderLib.ToString(), 3);
            Practice.Create(parent);
            CPatientDemographics pdem = CPatientDemographics.GetPDem();

            Assert.Equal("SMITHJ", ResourceCode(pdem, "SMITHJ"));
            Patient ds = new Patient();
            pdem.GetPatient("DOEJO000", 1, ds);
            Assert.Equal("SMITHJ", ((Patient.PatientTblRow)ds.PatientTbl.Rows[0]).Attending_Provider);
        }

        [Fact]
        public void SmackLibraryKeepsACodeThatFitsOrHasNoSetting()
        {
            SharedDb.HL7SmackDataTable smacks = new SharedDb.HL7SmackDataTable();
            SharedDb.HL7SmackSettingsDataTable settings = new SharedDb.HL7SmackSettingsDataTable();
            string code = "SMITHJ";

            // With no ProviderLib setting the call returns false; a limit of 6 equals SMITHJ's
            // length, so it also returns false and the code stays unchanged.
            Assert.False(Smacker.SmackLibrary(ref code, ref smacks, settings, EProducts.Advantage, false, false));
            settings.AddHL7SmackSettingsRow(eLibraries.ProviderLib.ToString(), 6);
            Assert.False(Smacker.SmackLibrary(ref code, ref smacks, settings, EProducts.Advantage, false, false));
            Assert.Equal("SMITHJ", code);
        }
    }
}
