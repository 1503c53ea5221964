/*
 * Checks CPatientDemographics against the Practice fixture. Reading a patient by named or default
 * case should fill the patient, insurer, provider and guarantor tables of a Patient data set, and
 * the Case Default option should pick the case. Cached reads should match direct ones, and list
 * and name lookups are checked too. Each test gets a new database because xUnit builds a class
 * instance per test and the connection field calls Practice.Create.
 */
using System.Collections.Specialized;
using System.Linq;
using CrossProduct.Common;
using CrossProduct.Common.DataSets;
using Xunit;

namespace HL7.DataLayer.AdvantageDL.Tests
{
    public class PatientDemographicsTests
    {
        readonly string connection = Practice.Create(new CAdvantage());
        readonly CPatientDemographics pdem = CPatientDemographics.GetPDem();

        /// <summary>
        /// Fills ds and returns its first patient row; a case number of -1 makes the lookup use the
        /// practice's default case.
        /// </summary>
        Patient.PatientTblRow GetPatient(string chartNumber, int caseNumber, Patient ds)
        {
            pdem.GetPatient(chartNumber, caseNumber, ds);
            return (Patient.PatientTblRow)ds.PatientTbl.Rows[0];
        }

        [Fact]
        public void GetPatientFillsThePatientCaseInsurersProvidersAndGuarantor()
        {
            Patient ds = new Patient();
            Patient.PatientTblRow patient = GetPatient("DOEJO000", 1, ds);

            Assert.Equal(new[] { "Doe", "John", "Q", "1 Main St", "Springfield", "M" },
                new[] { patient.Last_Name, patient.First_Name, patient.Middle_Initial, patient.Address_1, patient.City, patient.Sex });
            // Phones stored as 217-555-1234, (217) 555 9876 and 5551234 come back as
            // (217)555-1234, (217)555-9876 and 555-1234.
            Assert.Equal(new[] { "(217)555-1234", "(217)555-9876", "555-1234" }, new[] { patient.Home_Phone, patient.Work_Phone, patient.Cell_Phone });
            Assert.Equal(1, patient.CaseID);
            // Case 1 lists A, A and B as its insurers; the repeated A comes back blank in the
            // secondary slot, and InsuranceTbl holds A and B once each.
            Assert.Equal(new[] { "SMITHJ", "R1", "A", "", "B", "ROEJA000" },
                new[] { patient.Attending_Provider, patient.Referring_Provider, patient.Primary_Insurance, patient.Secondary_Insurance, patient.Tertiary_Insurance, patient.Guarantor });

            // Insurer A's phone 312.555.0100 becomes (312)555-0100, and policy and group numbers
            // come from case 1's first and third slots; B has no phone, so its string ends in a
            // space.
            Assert.Equal(new[] { "A POL1 GRP1 Acme Health (312)555-0100", "B POL3 GRP3 Best Care " },
                ds.InsuranceTbl.Rows.Cast<Patient.InsuranceTblRow>().Select(i => i.Code + " " + i.Policy_Number + " " + i.Group_Number + " " + i.Name + " " + i.Phone));
            Assert.Equal(new[] { "SMITHJ Smith MD", "R1 Jones DO" },
                ds.ProviderTbl.Rows.Cast<Patient.ProviderTblRow>().Select(p => p.ProviderID + " " + p.Last_Name + " " + p.Credentials));

            Patient.GuarantorTblRow guarantor = (Patient.GuarantorTblRow)ds.GuarantorTbl.Rows[0];
            Assert.Equal(new[] { "Roe", "Jane", "9 Elm St", "Shelbyville", "(217)555-0000", "ext 12" },
                new[] { guarantor.Last_Name, guarantor.First_Name, guarantor.Address_1, guarantor.City, guarantor.Home_Phone, guarantor.Work_Phone });

            // Holders are joined as Last^First^Middle; the tertiary holder NOBODY has no patient
            // row, so the name is empty while the relation is kept.
            Assert.Equal(new[] { "Doe^John^Q", "Self", "Roe^Jane^A", "Spouse", "", "Other" },
                new[] { patient.Primary_Insurance_PolicyHolder_Name, patient.Primary_Insurance_Relation,
                    patient.Secondary_Insurance_PolicyHolder_Name, patient.Secondary_Insurance_Relation,
                    patient.Tertiary_Insurance_PolicyHolder_Name, patient.Tertiary_Insurance_Relation });
        }

        [Theory]
        [InlineData(0, 2)]
        [InlineData(1, 3)]
        [InlineData(2, 1)]
        public void GetPatientWithoutACaseTakesThePracticesDefaultCase(int caseDefault, int caseNumber)
        {
            // With Case Default 0 the expected case is 2, with 1 it is 3 and with 2 it is 1, for
            // the three DOEJO000 cases in the fixture.
            Practice.Run(connection, "UPDATE MWOPT SET [Case Default] = " + caseDefault);
            Assert.Equal(caseNumber, GetPatient("DOEJO000", -1, new Patient()).CaseID);
        }

        [Fact]
        public void GetPatientRejectsUnknownAndBlankChartNumbersAndAnUnknownCaseDefault()
        {
            Assert.Throws<HL7DBException>(() => pdem.GetPatient("NOBODY", -1, new Patient()));
            // A blank chart number fails like an unknown one, and a Case Default of 3, outside the
            // values tested above, fails as well.
            Assert.Throws<HL7DBException>(() => pdem.GetPatient(" ", -1, new Patient()));
            Practice.Run(connection, "UPDATE MWOPT SET [Case Default] = 3");
            Assert.Throws<HL7DBException>(() => pdem.GetPatient("DOEJO000", -1, new Patient()));
        }

        [Fact]
        public void CachedPatientDataGivesTheSamePatientAndTheDefaultOrNamedCase()
        {
            Patient.PatientTblRow read = GetPatient("DOEJO000", -1, new Patient());
            pdem.CachePatientData(true);
            try
            {
                Patient ds = new Patient();
                Patient.PatientTblRow cached = GetPatient("DOEJO000", -1, ds);
                // The cache follows Case Default 0 like the direct read above, so it gives case 2.
                Assert.Equal(2, cached.CaseID);
                Assert.Equal(new[] { read.Last_Name, read.First_Name, read.Address_1, read.Zip_Code, read.Home_Phone, read.Work_Phone, read.Cell_Phone, read.Attending_Provider },
                    new[] { cached.Last_Name, cached.First_Name, cached.Address_1, cached.Zip_Code, cached.Home_Phone, cached.Work_Phone, cached.Cell_Phone, cached.Attending_Provider });
                // Naming case 1 through the cache gives that case's attending provider SMITHJ, not
                // case 2's SMITHK, and its guarantor Roe.
                Assert.Equal("SMITHJ", GetPatient("DOEJO000", 1, ds).Attending_Provider);
                Assert.Equal("Roe", ((Patient.GuarantorTblRow)ds.GuarantorTbl.Rows[0]).Last_Name);
            }
            finally
            {
                pdem.CachePatientData(false);
            }
            // The default is changed while caching is off, so turning caching on again must see 2
            // and give case 1.
            Practice.Run(connection, "UPDATE MWOPT SET [Case Default] = 2");
            pdem.CachePatientData(true);
            try
            {
                Assert.Equal(1, GetPatient("DOEJO000", -1, new Patient()).CaseID);
            }
            finally
            {
                pdem.CachePatientData(false);
            }
        }

        [Fact]
        public void CachePatientDataThrowsWhenThePatientsCannotBeRead()
        {
            // Dropping the patient table makes filling the cache fail, which must surface as
            // HL7DBException.
            Practice.Run(connection, "DROP TABLE MWPAT");
            Assert.Throws<HL7DBException>(() => pdem.CachePatientData(true));
        }

        [Fact]
        public void GetPatientListAndGetPatientName()
        {
            StringCollection patients = new StringCollection();
            pdem.GetPatientList(patients);
            // Both fixture chart numbers in this order; GetPatientName gives last name, first name
            // and middle initial, or null for an unknown chart.
            Assert.Equal(new[] { "DOEJO000", "ROEJA000" }, patients.Cast<string>());
            Assert.Equal(new[] { "Roe", "Jane", "A" }, pdem.GetPatientName("ROEJA000"));
            Assert.Null(pdem.GetPatientName("NOBODY"));
        }
    }
}
