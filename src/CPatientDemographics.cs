/*
 * Reads patient demographics, the patient's chosen case, and the related guarantor, provider and
 * insurance records from the MWPAT, MWCAS, MWINS, MWPHY, MWRPH and MWOPT tables into a Patient
 * dataset. One shared instance, obtained from GetPDem, holds the connection set by SetConnection.
 * It can also hold an in-memory copy of all patient rows and of one case per chart, loaded by
 * CachePatientData. GetPatient fills the patient row first and then picks a case, either by its
 * number or by the practice's default case option. It then adds rows for the guarantor, the
 * providers and up to three insurance carriers, blanking any reference whose row can't be found.
 * Provider codes may be rewritten through the Parent's mapping settings before they are stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data;
using CP = CrossProduct.Common;
using System.Collections.Specialized;
using dpd = CrossProduct.Common.DataSets;
using Advantage.Data.Provider;
using CrossProduct.Common;
using CrossProduct.Common.DataSets;
using HL7.DataLayer.AdvantageDL;
using CrossProduct.Common.Utilities;
using CrossProduct.Common.Logging;

namespace HL7.DataLayer.AdvantageDL
{

    /// <summary>
    /// Callers get the instance through GetPDem and must call SetConnection before any query.
    /// Parent must be set before GetPatient or GetProviderInfo reaches a found provider, since both
    /// dereference it at that point. The cache flag, both caches and DefaultCaseCache live on the
    /// one instance, so turning caching on or off changes every later lookup.
    /// </summary>
    public class CPatientDemographics
    {
        /// <summary>
        /// Matches the integer stored in MWOPT [Case Default]. GetDefaultCaseOption returns it as a
        /// plain int, and the selection code compares it against these values cast to int.
        /// GetPatientCase rejects any other value for a default-case lookup, and with such a value
        /// the caching pass keeps only the first case read for each chart.
        /// </summary>
        private enum DefaultCaseOption
        {
            LatestCaseModified = 0,
            NewestCase = 1,
            OldestCase = 2
        }

        /// <summary>
        /// Each query method opens this connection before executing and closes it in its finally
        /// block, so queries on it must not overlap. GetPatientName runs while a reader is open on
        /// it and so builds its own connection from the same string.
        /// </summary>
        private AdsConnection adsPracticeConnection; //advantage connection object
        /// <summary>
        /// Keyed by chart number; each value is the CPatientCase chosen for that chart by the
        /// caching pass. Only CachePatientData(true) fills it, and turning caching off clears it.
        /// </summary>
        private Hashtable CaseCache = new Hashtable();
        /// <summary>
        /// Created by the first GetPDem call and never reassigned afterward.
        /// </summary>
        private static CPatientDemographics Instance;
        /// <summary>
        /// Holds all MWPAT rows while caching is on. GetPatientRow scans it row by row for the
        /// PatientID on each cached lookup.
        /// </summary>
        private dpd.Patient PatientdsCache;
        /// <summary>
        /// Chooses between cache and database in GetPatient, GetPatientRow and GetPatientCase. It
        /// is assigned only at the end of CachePatientData, so while it is still false during the
        /// load, GetPatientRow takes its reader branch.
        /// </summary>
        private bool m_CachedPatientData;
        /// <summary>
        /// Stays -1 until caching is first turned on, then holds the option read at that time. It
        /// is not reset when caching is turned off, but it is consulted only while the cache flag
        /// is true.
        /// </summary>
        private int DefaultCaseCache = -1;
		/// <summary>
		/// Supplies the connection type, the mapping switch and the mapping tables used to rewrite
		/// provider codes. It is read only after a provider row has been found.
		/// </summary>
		public CAdvantage Parent { get; set; } 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>This class implements the Singleton Pattern, therefore the 
        /// constructor is private</remarks>
        private CPatientDemographics()
        {
            // Points the shared logging class at the HL7 log files. The constructor is private and
            // is called only from GetPDem, so this runs once, when the instance is first
            // requested.
            CrossProductLogging.ErrorLogFile = CP.Resource.HL7ErrorLog;
            CrossProductLogging.MessageLogFile = CP.Resource.HL7MessageLog;
            CrossProductLogging.EventLogFile = CP.Resource.HL7EventLog;
            CrossProductLogging.ErrorLogViewFile = CP.Resource.HL7ErrorLogView;
            CrossProductLogging.ErrorLogFileArchive = CP.Resource.HL7ErrorLogArchive;
        }

        /// <summary>
        /// Get the single instance of this class
        /// </summary>
        /// <returns>instance</returns>
        public static CPatientDemographics GetPDem()
        {
            // The first call creates the instance and later calls return that same object.
            if (Instance == null)
            {
                Instance = new CPatientDemographics();
            }
            return Instance;
        }

        public void SetConnection(string Con)
        {
            // Replaces the connection object used by the queries. GetPatientName copies its
            // connection string, so this must run before any method touches the database.
            adsPracticeConnection = new AdsConnection(Con);
        }

        /// <summary>
        /// With bOn true, loads the default case option, then every patient row, then every case
        /// row, and finally sets the cache flag. With bOn false, empties both caches. A failure
        /// while reading patients throws and leaves caching off. A failure while reading cases is
        /// only logged, so caching still turns on with the cases stored before the error.
        /// </summary>
        public void CachePatientData(bool bOn)
        {
            AdsDataReader OutputDR = null;

            if (bOn)
            {
                PatientdsCache = new CrossProduct.Common.DataSets.Patient();
                // The default case option is read once when caching starts; it picks the cached
                // cases and every uncached case lookup until caching is turned off.
                DefaultCaseCache = GetDefaultCaseOption();
                PatientdsCache.EnforceConstraints = false;

                StringBuilder sb = new StringBuilder("SELECT ");
                // GetPatientRow's reader ordinals depend on the column order produced here from
                // the PatientColumns names. The uncached query in GetPatient builds the same list,
                // so both paths read the same positions.
                sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(PatientColumns))));
                sb.Append("FROM MWPAT");
                string cmdText = sb.ToString();

                AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
                try
                {
                    cmd.Connection.Open();
                    OutputDR = cmd.ExecuteReader();

                    while (OutputDR.Read())
                    {
                        // While the cache flag is false, GetPatientRow takes its reader branch,
                        // which reads the ID from column 0 and ignores the empty PatientID
                        // argument.
                        GetPatientRow(PatientdsCache, OutputDR, "");
                    }
                }
                catch (Exception e)
                {
                    // The patient cache is now empty, so lookups go back to the database.
                    m_CachedPatientData = false;
                    throw new HL7DBException("CachePatientData", e);
                }
                finally
                {
                    if (OutputDR != null) OutputDR.Close();
                    cmd.Connection.Close();
                    cmd.Dispose();
                }


                sb = new StringBuilder("SELECT ");
                // The case ordinals read below follow CaseColumns: 0 is the chart number, 1 the
                // case number, 18 the modified date, 19 the referring provider and 20 the assigned
                // provider. GetPatientCase reads the same positions.
                sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(CaseColumns))));
                sb.Append("FROM MWCAS");

                cmdText = sb.ToString();

                AdsCommand cmd2 = new AdsCommand(cmdText, adsPracticeConnection);
                try
                {
                    cmd2.Connection.Open();
                    OutputDR = cmd2.ExecuteReader();

                    while (OutputDR.Read())
                    {
                        CPatientCase pCase = new CPatientCase();
                        pCase.ChartNumber = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 0);

                        // One case is cached for each chart number: the one that the practice's
                        // default case option picks, as GetPatientCase does for an uncached lookup.
                        CPatientCase kept = (CPatientCase)CaseCache[pCase.ChartNumber];
                        // A null date is compared as DateTime.MinValue, so under
                        // LatestCaseModified it cannot displace a kept case whose date was read
                        // from the column. For example, rows for one chart dated D1 and then a
                        // later D2 keep D1 first, then replace it with D2.
                        DateTime rowDate = OutputDR.IsDBNull(18) ? DateTime.MinValue : OutputDR.GetDateTime(18);
                        int rowCase = OutputDR.GetInt32(1);
                        // Traced for one chart with case numbers 4, 2, 7 in read order: NewestCase
                        // keeps 4, skips 2 and replaces 4 with 7. OldestCase keeps 4, replaces it
                        // with 2 because 2 <= 4, and skips 7. Because OldestCase uses <=, a
                        // repeated case number replaces the kept copy. With an option outside the
                        // enum, only the first row is kept.
                        if (kept == null
                            || (DefaultCaseCache == (int)DefaultCaseOption.LatestCaseModified && rowDate > kept.DateModified)
                            || (DefaultCaseCache == (int)DefaultCaseOption.NewestCase && rowCase > kept.CaseNumber)
                            || (DefaultCaseCache == (int)DefaultCaseOption.OldestCase && rowCase <= kept.CaseNumber))
                        {
                            if (!OutputDR.IsDBNull(18))
                            {
                                pCase.DateModified = OutputDR.GetDateTime(18);
                            }
                            pCase.CaseNumber = OutputDR.GetInt32(1);
                            pCase.Guarantor = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 2);
                            pCase.InsuranceCarrier1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 3);
                            pCase.InsuranceCarrier2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 4);
                            pCase.InsuranceCarrier3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 5);
                            pCase.GroupNumber1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 15);
                            pCase.GroupNumber2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 16);
                            pCase.GroupNumber3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 17);
                            pCase.PolicyNumber1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 6);
                            pCase.PolicyNumber2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 7);
                            pCase.PolicyNumber3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 8);

                            if (!OutputDR.IsDBNull(9))
                            {
                                pCase.PolicyNumber1StartDate = OutputDR.GetDateTime(9);
                            }
                            if (!OutputDR.IsDBNull(10))
                            {
                                pCase.PolicyNumber2StartDate = OutputDR.GetDateTime(10);
                            }
                            if (!OutputDR.IsDBNull(11))
                            {
                                pCase.PolicyNumber3StartDate = OutputDR.GetDateTime(11);
                            }
                            if (!OutputDR.IsDBNull(12))
                            {
                                pCase.PolicyNumber1EndDate = OutputDR.GetDateTime(12);
                            }
                            if (!OutputDR.IsDBNull(13))
                            {
                                pCase.PolicyNumber2EndDate = OutputDR.GetDateTime(13);
                            }
                            if (!OutputDR.IsDBNull(14))
                            {
                                pCase.PolicyNumber3EndDate = OutputDR.GetDateTime(14);
                            }
                            pCase.AssignedProvider = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 20);
                            pCase.ReferringProvider = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 19);
                            // When both provider codes match, the referring one is blanked, so
                            // GetPatient later adds a single provider row.
                            if (pCase.AssignedProvider == pCase.ReferringProvider)
                            {
                                pCase.ReferringProvider = "";
                            }
                            // Assigning by key replaces any case stored earlier for the same
                            // chart.
                            CaseCache[pCase.ChartNumber] = pCase;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is only logged. The cases stored so far stay in CaseCache and
                    // caching still turns on below, so charts without an entry fall through to a
                    // database read in GetPatientCase.
                    CrossProductLogging.WriteErrorLogFile("Error caching Case data.  Error: " + e.Message);
                }
                finally
                {
                    if (OutputDR != null) OutputDR.Close();
                    cmd2.Connection.Close();
                    cmd2.Dispose();
                }

            }
            else
            {
                // Clears and disposes the dataset but leaves the field pointing at it. A later
                // CachePatientData(true) assigns a fresh dataset before the field is used again.
                PatientdsCache.Clear();
                PatientdsCache.Dispose();
                CaseCache.Clear();
            }

            // Reached only when the patient load did not throw. With bOn false, this sends every
            // later lookup back to the database.
            m_CachedPatientData = bOn;

        }

        /// <summary>
        /// Full lookup that builds the case-dependent rows as well as the patient row. A CaseID of
        /// -1 picks the case through the default case option; any other value reads that case
        /// number directly.
        /// </summary>
        public void GetPatient(string PatientID, int CaseID, dpd.Patient Patientds)
        {
            GetPatient(PatientID, CaseID, Patientds, false);
        }

        /// <summary>
        /// Retrieves a patient
        /// </summary>
        /// <param name="PatientID">Chart Number</param>
        /// <param name="CaseID">Case ID</param>
        /// <param name="Patientds">Patient dataset</param>
        private void GetPatient(string PatientID,
                                int CaseID,
                                dpd.Patient Patientds,
                                bool RootInfoOnly)
        {
            // The dataset is cleared first, so on return it holds only this patient's rows. A
            // missing patient ends the call with an exception. A missing guarantor is only logged,
            // and providers or carriers that can't be found are blanked on the patient row.
            AdsDataReader OutputDR = null;


            // Stays -1 when a specific CaseID is given. GetPatientCase reads DefaultCase only for
            // CaseID -1, so the value is then unused.
            int CaseChosen = -1;
            Utils.VerifyIdentifier("GetPatient", PatientID);
            Patientds.Clear();
            Patientds.EnforceConstraints = false;

            dpd.Patient.PatientTblRow prow = null;

            // Start by getting the PIDInfo
            //--------------------------------------------------------------------------
            if (m_CachedPatientData)
            {
                // The cached branch throws HL7DBException when the chart isn't in the cache, so an
                // unknown patient ends the call here just as it does in the database branch.
                prow = GetPatientRow(Patientds, null, PatientID);
            }
            else
            {

                StringBuilder sb = new StringBuilder("SELECT ");
                sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(PatientColumns))));
                sb.Append("FROM MWPAT where [Chart Number] = ?");
                string cmdText = sb.ToString();
                AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
                // The chart number is bound as a parameter, and only the first matching row is
                // read.
                cmd.Parameters.Add(0, PatientID);

                try
                {
                    cmd.Connection.Open();
                    OutputDR = cmd.ExecuteReader();

                    if (OutputDR.Read())
                    {
                        prow = GetPatientRow(Patientds, OutputDR, PatientID);
                    }
                    else
                    {
                        // The first catch below rethrows this exception unchanged, so the caller
                        // sees the not-found message rather than a wrapped GetPatient error.
                        throw new HL7DBException("Patient not found. ID: " + PatientID);
                    }
                }
                catch (HL7DBException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    throw new HL7DBException("GetPatient", e);
                }
                finally
                {
                    if (OutputDR != null) OutputDR.Close();
                    cmd.Connection.Close();
                    cmd.Dispose();
                }
            }

            // GetGuarantorRow calls with RootInfoOnly true to fetch only the guarantor's own
            // patient row, which stops here before any case, provider or insurance work.
            if (RootInfoOnly) return;

            if (CaseID == -1)
            {
                if (m_CachedPatientData)
                {
                    // Reuses the option read when caching was turned on, so no MWOPT query runs on
                    // each lookup.
                    CaseChosen = DefaultCaseCache;
                }
                else
                {
                    // Without the cache, each default-case lookup queries MWOPT again.
                    CaseChosen = GetDefaultCaseOption();
                }
            }

            CPatientCase pCase = new CPatientCase();
            // The boolean result is not checked. If no case row is read, pCase keeps its
            // constructed values, except that under OldestCase its CaseNumber has already been set
            // to Int32.MaxValue, and that value then lands in prow.CaseID.
            GetPatientCase(PatientID, CaseID, CaseChosen, pCase);

            prow.Attending_Provider = pCase.AssignedProvider;
            prow.Referring_Provider = pCase.ReferringProvider;
            prow.Primary_Insurance = pCase.InsuranceCarrier1;
            prow.Secondary_Insurance = pCase.InsuranceCarrier2;
            prow.Tertiary_Insurance = pCase.InsuranceCarrier3;
            prow.Guarantor = pCase.Guarantor;
            prow.CaseID = pCase.CaseNumber;

            // Removes repeated carriers so each code appears once. With codes A, A, A, the first
            // check blanks the secondary and the second blanks the tertiary. With A, B, B, only
            // the third check fires and blanks the tertiary. Two empty codes compare equal, which
            // only reassigns an empty string.
            if (prow.Primary_Insurance == prow.Secondary_Insurance)
            {
                prow.Secondary_Insurance = "";
            }
            if (prow.Primary_Insurance == prow.Tertiary_Insurance)
            {
                prow.Tertiary_Insurance = "";
            }
            if (prow.Secondary_Insurance == prow.Tertiary_Insurance)
            {
                prow.Tertiary_Insurance = "";
            }


            // Any exception from the guarantor lookup is logged as a warning, and the guarantor
            // row is left out of the dataset. This includes the not-found error for a guarantor
            // chart missing from MWPAT or from the cache. The patient row's Guarantor field still
            // holds the code.
            if (pCase.Guarantor != "") // get the guarantor row
            {
                dpd.Patient.GuarantorTblRow grow = Patientds.GuarantorTbl.NewGuarantorTblRow();
                try
                {
                    GetGuarantorRow(prow, grow, pCase.Guarantor);
                    Patientds.GuarantorTbl.Rows.Add(grow);
                }
                catch (Exception)
                {
                    CrossProductLogging.WriteErrorLogFile("Warning. Guarantor not found: " + pCase.Guarantor, true);
                }
            }

            if (pCase.AssignedProvider != "")
            {
                dpd.Patient.ProviderTblRow drow = Patientds.ProviderTbl.NewProviderTblRow();
                // set the info to find
                drow.ProviderID = pCase.AssignedProvider;
                // The row is added before the mapping step. The later assignment to
                // drow.ProviderID changes that same row object, so the table ends up holding the
                // mapped code.
                if (GetPrimaryProviderRow(drow))
                {
                    Patientds.ProviderTbl.AddProviderTblRow(drow);
                    string providerId = drow.ProviderID;
                    // Mapping applies only for this connection type with EnableMapping set to
                    // true. Otherwise providerId keeps the assigned-provider code from the case.
                    if (Parent.ConnectionType == eTargetSystem.COTIVITI)
                    {
                        if (Parent.EnableMapping != null && Parent.EnableMapping.Value == true)
                        {
                            var prevProviderId = providerId;
                            var pSettings = Parent.GetSmackSettings(eLibraries.ProviderLib);
                            var pSmacker = Parent.GetSmackValue(eLibraries.ProviderLib, EProducts.Advantage);

                            // SmackLibrary rewrites providerId in place; on success the
                            // original code is stored against the mapped one and the mapping table
                            // is re-read so later lookups see the new entry.
                            if (Smacker.SmackLibrary(ref providerId, ref pSmacker, pSettings, EProducts.Advantage, false, false))
                            {
                                Parent.SetSmackValue(prevProviderId, providerId, eLibraries.ProviderLib);
                                pSmacker = Parent.GetSmackValue(eLibraries.ProviderLib, EProducts.Advantage);
                            }
                        }
                    }
                    drow.ProviderID = providerId;

                    // The attending provider is overwritten with the code stored on the provider
                    // row, so the two match whenever the row was found.
                    prow.Attending_Provider = providerId;
                }
                else
                {
                    // Couldn't find this provider so take it out of the PIDInfo
                    prow.Attending_Provider = "";
                }
            }
            // Compares the unmapped case codes, so a referring provider equal to the assigned one
            // is skipped even after the assigned code has been mapped. Referring providers are
            // looked up in MWRPH and are not passed through the mapping.
            if (pCase.ReferringProvider != "" && pCase.ReferringProvider != pCase.AssignedProvider)
            {
                dpd.Patient.ProviderTblRow drow = Patientds.ProviderTbl.NewProviderTblRow();
                drow.ProviderID = pCase.ReferringProvider;
                if (GetReferringProviderRow(drow))
                    Patientds.ProviderTbl.AddProviderTblRow(drow);
                else
                    prow.Referring_Provider = "";
            }
            // Each insurance row takes its carrier code from the deduplicated patient row, and
            // takes both PlanID and Policy_Number from the policy number at the same position.
            // Unlike the provider lookups, a database error in GetInsuranceRow throws instead of
            // blanking the carrier.
            if (prow.Primary_Insurance != "")
            {
                dpd.Patient.InsuranceTblRow irow = Patientds.InsuranceTbl.NewInsuranceTblRow();
                irow.Code = prow.Primary_Insurance;
                irow.PlanID = pCase.PolicyNumber1;
                irow.Plan_Effective_Date = pCase.PolicyNumber1StartDate;
                irow.Plan_Expiration_Date = pCase.PolicyNumber1EndDate;
                irow.Group_Number = pCase.GroupNumber1;
                irow.Policy_Number = pCase.PolicyNumber1;

                if (GetInsuranceRow(irow))
                {
                    Patientds.InsuranceTbl.AddInsuranceTblRow(irow);
                }
                else
                {
                    prow.Primary_Insurance = "";
                }


            }
            // The secondary carrier uses the second set of policy, group and date fields. A
            // carrier blanked by the deduplication above skips this block.
            if (prow.Secondary_Insurance != "")
            {
                dpd.Patient.InsuranceTblRow irow = Patientds.InsuranceTbl.NewInsuranceTblRow();
                irow.Code = prow.Secondary_Insurance;
                irow.PlanID = pCase.PolicyNumber2;
                irow.Plan_Effective_Date = pCase.PolicyNumber2StartDate;
                irow.Plan_Expiration_Date = pCase.PolicyNumber2EndDate;
                irow.Group_Number = pCase.GroupNumber2;
                irow.Policy_Number = pCase.PolicyNumber2;

                if (GetInsuranceRow(irow))
                {
                    Patientds.InsuranceTbl.AddInsuranceTblRow(irow);
                }
                else
                {
                    prow.Secondary_Insurance = "";
                }
            }
            // The tertiary carrier uses the third set of fields. It reaches this block only if its
            // code survived both deduplication checks that involve it.
            if (prow.Tertiary_Insurance != "")
            {
                dpd.Patient.InsuranceTblRow irow = Patientds.InsuranceTbl.NewInsuranceTblRow();
                irow.Code = prow.Tertiary_Insurance;
                irow.PlanID = pCase.PolicyNumber3;
                irow.Plan_Effective_Date = pCase.PolicyNumber3StartDate;
                irow.Plan_Expiration_Date = pCase.PolicyNumber3EndDate;
                irow.Group_Number = pCase.GroupNumber3;
                irow.Policy_Number = pCase.PolicyNumber3;
                if (GetInsuranceRow(irow))
                {
                    Patientds.InsuranceTbl.AddInsuranceTblRow(irow);
                }
                else
                {
                    prow.Tertiary_Insurance = "";
                }

            }

            // Put the profile names in the table

            prow.Primary_Insurance_PolicyHolder_Name = pCase.PrimaryInsuredName;
            // These policyholder fields are copied even when the matching carrier was blanked. The
            // names are in the Last^First^Middle form built by GetPatientCase.
            prow.Primary_Insurance_Relation = pCase.PrimaryInsuredRelationship;
            prow.Secondary_Insurance_PolicyHolder_Name = pCase.SecondaryInsuredName;
            prow.Secondary_Insurance_Relation = pCase.SecondaryInsuredRelationship;
            prow.Tertiary_Insurance_PolicyHolder_Name = pCase.TertiaryInsuredName;
            prow.Tertiary_Insurance_Relation = pCase.TertiaryInsuredRelationship;


        }

        /// <summary>
        /// Builds a patient row from the reader, or from the cached patient data,
        /// and adds it to the patient dataset
        /// </summary>
        /// <param name="Patientds"></param>
        /// <param name="Reader"></param>
        /// <param name="PatientID"></param>
        private dpd.Patient.PatientTblRow GetPatientRow(dpd.Patient Patientds, AdsDataReader Reader, string PatientID)
        {
            // On each successful path the row is added to Patientds, so callers must not add it
            // again. A cache miss throws before anything is added.
            dpd.Patient.PatientTblRow prow = Patientds.PatientTbl.NewPatientTblRow();
            // Death_Date and Marital_Status get fixed values on both paths; neither is read from
            // MWPAT.
            prow.Death_Date = DateTime.Now.AddYears(50);
            prow.Marital_Status = 0;

            if (m_CachedPatientData)
            {
                bool bFound = false;

                // The first row whose PatientID equals the argument wins. The comparison is an
                // exact, case-sensitive string match.
                foreach (dpd.Patient.PatientTblRow Row in PatientdsCache.PatientTbl.Rows)
                {
                    if (Row.PatientID == PatientID)
                    {
                        bFound = true;

                        // The cached rows were already formatted by the reader branch, so phones
                        // and sex are copied as stored, without applying HL7PhoneNumber or the sex
                        // mapping again.
                        prow.PatientID = PatientID;
                        prow.Last_Name = Row.Last_Name;
                        prow.First_Name = Row.First_Name;
                        prow.Middle_Initial = Row.Middle_Initial;
                        prow.Address_1 = Row.Address_1;
                        prow.Address_2 = Row.Address_2;
                        prow.City = Row.City;
                        prow.State = Row.State;
                        prow.Zip_Code = Row.Zip_Code;
                        prow.Home_Phone = Row.Home_Phone;
                        prow.Work_Phone = Row.Work_Phone;
                        prow.Birth_Date = Row.Birth_Date;
                        prow.Sex = Row.Sex;
                        prow.Social_Security = Row.Social_Security;
                        prow.Patient_Code = "";
                        prow.Cell_Phone = Row.Cell_Phone;
                        prow.Email = Row.Email;
                        break;
                    }
                }
                if (!bFound)
                {
                    throw new HL7DBException("Patient not found: " + PatientID + ".  It is probable that this patient has " +
                    "been deleted, but is still specified as a Guarantor in another Patient Case.");
                }
            }
            else
            {

                // Column 0 is read with GetString rather than the null-tolerant helper, so a null
                // chart number throws.
                prow.PatientID = Reader.GetString(0);
                prow.Last_Name = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 1);
                prow.First_Name = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 2);
                prow.Middle_Initial = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 3);
                prow.Address_1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 4);
                prow.Address_2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 5);
                prow.City = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 6);
                prow.State = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 7);
                prow.Zip_Code = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 8);
                prow.Home_Phone = Utils.HL7PhoneNumber(CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 9));
                prow.Work_Phone = Utils.HL7PhoneNumber(CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 10));
                prow.Cell_Phone = Utils.HL7PhoneNumber(CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 16));
                prow.Email = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 17);

                if (!Reader.IsDBNull(14))
                {
                    prow.Birth_Date = Reader.GetDateTime(14);
                }
                else
                {
                    // A null birth date is stored as DateTime.MinValue rather than left null.
                    prow.Birth_Date = DateTime.MinValue;
                }

                string Sex = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 13);
                // Only the exact text Male maps to M. Anything else, including an empty or null
                // column, becomes F.
                if (Sex == "Male")
                {
                    prow.Sex = "M";
                }
                else
                {
                    prow.Sex = "F";
                }

                prow.Social_Security = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(Reader, 11);
                prow.Patient_Code = "";

            }

            Patientds.PatientTbl.Rows.Add(prow);
            return prow;
        }

        /// <summary>
        /// Fills the insurance row from the insurance carrier with the row's code
        /// </summary>
        /// <param name="irow"></param>
        private bool GetInsuranceRow(dpd.Patient.InsuranceTblRow irow)
        {
            // Returns false when MWINS has no carrier with this code, which lets GetPatient blank
            // the carrier. A database error is wrapped and thrown instead.
            AdsDataReader OutputDR = null;
            string key = irow.Code;
            StringBuilder sb = new StringBuilder("SELECT ");
            sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(InsuranceColumns))));
            sb.Append("FROM [MWINS] where [Code] = ?");
            string cmdText = sb.ToString();

            AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
            cmd.Parameters.Add(0, key);

            try
            {
                cmd.Connection.Open();
                OutputDR = cmd.ExecuteReader();
                if (OutputDR.Read())
                {
                    // The column ordinals follow InsuranceColumns. Phone is column 6 and contact
                    // is column 7, so they are read out of order here.
                    irow.Name = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 0);
                    irow.Address_1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 1);
                    irow.Address_2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 2);
                    irow.City = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 3);
                    irow.State = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 4);
                    irow.Zip_Code = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 5);
                    irow.Contact = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 7);
                    irow.Phone = Utils.HL7PhoneNumber(CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 6));
                    irow.Group_Name = "";

                    // The insured-person fields are set to empty values rather than read.
                    // GetPatient puts the policyholder names and relationships on the patient row
                    // instead.
                    irow.Insured_Last_Name = "";
                    irow.Insured_First_Name = "";
                    irow.Insured_Middle_Initital = "";
                    irow.Insured_Sex = "";
                    irow.Insured_State = "";
                    irow.Insured_Zip_Code = "";
                    irow.Insured_City = "";
                    irow.Insured_Birth_Date = DateTime.MinValue;
                    irow.Insured_Address_1 = "";
                    irow.Insured_Address_2 = "";

                }
                else
                {
                    return false;
                }

            }
            catch (Exception e)
            {
                throw new HL7DBException("GetInsuranceRow", e);
            }
            finally
            {
                if (OutputDR != null) OutputDR.Close();
                cmd.Connection.Close();
                cmd.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Fills the provider row from the physician table
        /// </summary>
        /// <param name="drow"></param>
        private bool GetPrimaryProviderRow(dpd.Patient.ProviderTblRow drow)
        {
            // Assigned providers come from MWPHY. GetProviderInfo reads the same table directly
            // through GetProviderRow.
            return GetProviderRow(drow, "[MWPHY]");
        }

        /// <summary>
        /// Fills the provider row from the referring provider table
        /// </summary>
        /// <param name="drow"></param>
        private bool GetReferringProviderRow(dpd.Patient.ProviderTblRow drow)
        {

            // Referring providers come from MWRPH, read with the same ProviderColumns layout and
            // ordinals as MWPHY.
            return GetProviderRow(drow, "[MWRPH]");
        }

        /// <summary>
        /// Fills the provider row from the given provider table
        /// </summary>
        /// <param name="drow"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        private bool GetProviderRow(dpd.Patient.ProviderTblRow drow, string TableName)
        {
            // Each failure returns false: an identifier rejected by Utils.IsAlphaNumberic, no
            // matching row, or a database error, which is logged. Callers therefore can't tell a
            // missing provider from a failed query.
            AdsDataReader OutputDR = null;
            string key = drow.ProviderID;
            if (Utils.IsAlphaNumberic(key) == false)
            {
                CrossProductLogging.WriteErrorLogFile("Warning.  A Provider with invalid characters has been detected. " + key, true);
                return false;
            }

            StringBuilder sb = new StringBuilder("SELECT ");
            sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(ProviderColumns))));
            // The table name is placed directly into the SQL text, and the shown callers pass only
            // [MWPHY] or [MWRPH]. The provider code itself is bound as a parameter.
            sb.Append(" from " + TableName + " where [Code] = ?");
            string cmdText = sb.ToString();

            AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
            cmd.Parameters.Add(0, key);
            try
            {
                cmd.Connection.Open();
                OutputDR = cmd.ExecuteReader();

                if (OutputDR.Read())
                {
                    // Last name is column 0 and first name column 1; work phone is column 9 and
                    // home phone column 10. Phones are kept as read, without HL7PhoneNumber
                    // formatting.
                    drow.First_Name = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 1);
                    drow.Last_Name = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 0);
                    drow.Middle_Initial = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 2);
                    drow.Credentials = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 3);
                    drow.Address1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 4);
                    drow.Address2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 5);
                    drow.City = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 6);
                    drow.State = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 7);
                    drow.Zip = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 8);

                    drow.HomePhone = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 10);
                    drow.WorkPhone = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 9);
                    drow.CellPhone = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 12);
                    drow.FaxNumber = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 11);
                    drow.Email = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 13);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                CrossProductLogging.WriteErrorLogFile("Error retrieving Provider " + key + ": " + e.Message);
                return false;
            }
            finally
            {
                if (OutputDR != null) OutputDR.Close();
                cmd.Connection.Close();
                cmd.Dispose();
            }
            return true;
        }

        /// <summary>
        /// Fills the guarantor row from the patient row, or from the guarantor's
        /// own patient record when the guarantor is another patient
        /// </summary>
        /// <param name="prow"></param>
        /// <param name="grow"></param>
        /// <param name="Guarantor"></param>
        private void GetGuarantorRow(dpd.Patient.PatientTblRow prow, dpd.Patient.GuarantorTblRow grow, string Guarantor)
        {
            // Birth date, sex and Social Security number get fixed placeholders on both paths. new
            // DateTime(0) equals DateTime.MinValue.
            grow.GuarantorID = Guarantor;
            grow.Birth_Date = new DateTime(0);
            grow.Sex = "U";
            grow.Social_Security = "";

            // Exact comparison. When the guarantor is the patient, the fields come from the row
            // already built, with no extra query.
            if (Guarantor != prow.PatientID)
            {
                // Need to Find the record for the Guarantor and copy it
                dpd.Patient tempPDS = new dpd.Patient();
                // A nested root-only GetPatient reads the guarantor into a throwaway dataset, so
                // the caller's dataset is not cleared. It uses the cache when caching is on. Its
                // not-found exception propagates to GetPatient, which logs it.
                GetPatient(Guarantor, -1, tempPDS, true);
                // GetPatient clears the dataset and adds one patient row before returning, so
                // index 0 is the guarantor.
                dpd.Patient.PatientTblRow tempPREC = (dpd.Patient.PatientTblRow)tempPDS.PatientTbl.Rows[0];

                grow.Last_Name = tempPREC.Last_Name;
                grow.First_Name = tempPREC.First_Name;
                grow.Middle_Initial = tempPREC.Middle_Initial;
                grow.Address_1 = tempPREC.Address_1;
                grow.Address_2 = tempPREC.Address_2;
                grow.City = tempPREC.City;
                grow.State = tempPREC.State;
                grow.Zip_Code = tempPREC.Zip_Code;
                grow.Home_Phone = tempPREC.Home_Phone;
                grow.Work_Phone = tempPREC.Work_Phone;
                tempPDS.Dispose();
            }
            else
            {

                grow.Address_1 = prow.Address_1;
                grow.Address_2 = prow.Address_2;
                grow.City = prow.City;
                grow.State = prow.State;
                grow.Zip_Code = prow.Zip_Code;
                grow.First_Name = prow.First_Name;
                grow.Last_Name = prow.Last_Name;
                grow.Middle_Initial = prow.Middle_Initial;
                grow.Home_Phone = prow.Home_Phone;
                grow.Work_Phone = prow.Work_Phone;
            }

        }

        /// <summary>
        /// Fills pCase with one case. Returns true when a cached case was copied or at least one
        /// MWCAS row was read, even if every row lost the selection. False means no rows matched.
        /// </summary>
        private bool GetPatientCase(string ID,
                                    int CaseID,
                                    int DefaultCase,
                                    CPatientCase pCase)
        {

            if (m_CachedPatientData && CaseID == -1)
            {
                // The cache holds each chart's default case only, so a specific CaseID is read
                // from the database. The copy leaves the insured names and relationships unset,
                // because the caching pass does not copy them.
                CPatientCase lCase = (CPatientCase)CaseCache[ID];
                if (lCase != null)
                {
                    pCase.AssignedProvider = lCase.AssignedProvider;
                    pCase.CaseNumber = lCase.CaseNumber;
                    pCase.ChartNumber = lCase.ChartNumber;
                    pCase.DateModified = lCase.DateModified;
                    pCase.GroupNumber1 = lCase.GroupNumber1;
                    pCase.GroupNumber2 = lCase.GroupNumber2;
                    pCase.GroupNumber3 = lCase.GroupNumber3;
                    pCase.Guarantor = lCase.Guarantor;
                    pCase.InsuranceCarrier1 = lCase.InsuranceCarrier1;
                    pCase.InsuranceCarrier2 = lCase.InsuranceCarrier2;
                    pCase.InsuranceCarrier3 = lCase.InsuranceCarrier3;
                    pCase.PolicyNumber1 = lCase.PolicyNumber1;
                    pCase.PolicyNumber1EndDate = lCase.PolicyNumber1EndDate;
                    pCase.PolicyNumber1StartDate = lCase.PolicyNumber1StartDate;
                    pCase.PolicyNumber2 = lCase.PolicyNumber2;
                    pCase.PolicyNumber2EndDate = lCase.PolicyNumber2EndDate;
                    pCase.PolicyNumber2StartDate = lCase.PolicyNumber2StartDate;
                    pCase.PolicyNumber3 = lCase.PolicyNumber3;
                    pCase.PolicyNumber3EndDate = lCase.PolicyNumber3EndDate;
                    pCase.PolicyNumber3StartDate = lCase.PolicyNumber3StartDate;
                    pCase.ReferringProvider = lCase.ReferringProvider;
                    return true;
                }
            }
            AdsDataReader OutputDR = null;
            string cmdText = "";
            bool bSet = false;

            StringBuilder sb = new StringBuilder("SELECT ");

            sb.Append(CrossProduct.Common.Utilities.Utils.BuildColumnList(Enum.GetNames(typeof(CaseColumns))));
            sb.Append("FROM MWCAS where");
            // With a specific CaseID, the query filters on the case number alone, concatenated as
            // an integer, and ID is not used. The selection switch is skipped, so each returned
            // row is copied over the last.
            if (CaseID == -1)
            {
                sb.Append(" [Chart Number] = ?");
            }
            else
            {
                sb.Append(" [Case Number] = " + CaseID);
            }
            cmdText = sb.ToString();

            AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
            if (CaseID == -1)
            {
                cmd.Parameters.Add(0, ID);
            }

            try
            {
                cmd.Connection.Open();
                OutputDR = cmd.ExecuteReader();

                DateTime RowDate = System.DateTime.MinValue;
                int RowCaseNum = -1;

                if (DefaultCase == (int)DefaultCaseOption.OldestCase)
                    pCase.CaseNumber = Int32.MaxValue; // set this as default greater than any of the other cases

                // Every row is read, but a row's fields are copied only when it beats the current
                // choice. A row with a null date keeps the previous row's date.
                while (OutputDR.Read())
                {
                    // Set for any row read, before the selection check, so a call in which every
                    // row is skipped still returns true.
                    bSet = true;
                    if (!OutputDR.IsDBNull(18))
                    {
                        RowDate = OutputDR.GetDateTime(18);
                    }
                    RowCaseNum = OutputDR.GetInt32(1);
                    if (CaseID == -1)
                    {
                        // Trace for NewestCase with case numbers 5, 9, 7 and a starting CaseNumber
                        // below 5: 5 is taken, 9 replaces it and 7 is skipped. OldestCase starts
                        // at Int32.MaxValue, so 5 is taken, 9 is skipped and a later 3 replaces 5.
                        // LatestCaseModified compares each row against the date of the last taken
                        // row.
                        switch (DefaultCase)
                        {
                            case (int)DefaultCaseOption.LatestCaseModified:
                                if (RowDate <= pCase.DateModified)
                                {
                                    continue; // not modified after start date
                                }
                                break;
                            case (int)DefaultCaseOption.NewestCase:
                                if (RowCaseNum <= pCase.CaseNumber)
                                {
                                    continue; // not a newer case
                                }
                                break;
                            case (int)DefaultCaseOption.OldestCase:
                                if (RowCaseNum > pCase.CaseNumber)
                                {
                                    continue; // not an "older" (earlier) case
                                }
                                break;
                            default:
                                // An option outside the enum throws only once a row is read, so a
                                // chart with no cases returns false instead. The catch below wraps
                                // this exception in another HL7DBException.
                                throw new HL7DBException("Invalid Default Case found.");
                        }

                    }
                    pCase.ChartNumber = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 0);
                    pCase.Guarantor = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 2);
                    pCase.InsuranceCarrier1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 3);
                    pCase.InsuranceCarrier2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 4);
                    pCase.InsuranceCarrier3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 5);
                    pCase.GroupNumber1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 15);
                    pCase.GroupNumber2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 16);
                    pCase.GroupNumber3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 17);

                    pCase.PolicyNumber1 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 6);
                    pCase.PolicyNumber2 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 7);
                    pCase.PolicyNumber3 = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 8);

                    if (!OutputDR.IsDBNull(9))
                    {
                        pCase.PolicyNumber1StartDate = OutputDR.GetDateTime(9);
                    }
                    if (!OutputDR.IsDBNull(10))
                    {
                        pCase.PolicyNumber2StartDate = OutputDR.GetDateTime(10);
                    }
                    if (!OutputDR.IsDBNull(11))
                    {
                        pCase.PolicyNumber3StartDate = OutputDR.GetDateTime(11);
                    }
                    if (!OutputDR.IsDBNull(12))
                    {
                        pCase.PolicyNumber1EndDate = OutputDR.GetDateTime(12);
                    }
                    if (!OutputDR.IsDBNull(13))
                    {
                        pCase.PolicyNumber2EndDate = OutputDR.GetDateTime(13);
                    }
                    if (!OutputDR.IsDBNull(14))
                    {
                        pCase.PolicyNumber3EndDate = OutputDR.GetDateTime(14);
                    }
                    pCase.AssignedProvider = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 20);
                    pCase.ReferringProvider = CrossProduct.Common.Utilities.SQLUtilityFunctions.GetNullableStringAdv(OutputDR, 19);
                    // These two are assigned after the field copy and become the bar that the next
                    // row must beat.
                    pCase.DateModified = RowDate;
                    pCase.CaseNumber = RowCaseNum;

                    // Columns 21, 23 and 25 hold chart numbers. Their MWPAT names are fetched
                    // through GetPatientName and joined as Last^First^Middle: parts L, F and M
                    // give L^F^M, and an empty middle initial gives L^F^. A chart with no patient
                    // row gives an empty name. A null column leaves the name set by any earlier
                    // taken row.
                    if (!OutputDR.IsDBNull(21))
                    {
                        List<string> name = GetPatientName(OutputDR.GetString(21).Trim());
                        if (name == null)
                            pCase.PrimaryInsuredName = "";
                        else
                            pCase.PrimaryInsuredName = name[0] + "^" + name[1] + "^" + name[2];
                    }

                    // Relationships are stored as trimmed text. As with the names, a null column
                    // keeps whatever an earlier taken row set.
                    if (!OutputDR.IsDBNull(22))
                    {
                        pCase.PrimaryInsuredRelationship = OutputDR.GetString(22).Trim();
                    }
                    if (!OutputDR.IsDBNull(23))
                    {
                        List<string> name = GetPatientName(OutputDR.GetString(23).Trim());
                        if (name == null)
                            pCase.SecondaryInsuredName = "";
                        else
                            pCase.SecondaryInsuredName = name[0] + "^" + name[1] + "^" + name[2];
                    }
                    if (!OutputDR.IsDBNull(24))
                    {
                        pCase.SecondaryInsuredRelationship = OutputDR.GetString(24).Trim();
                    }
                    if (!OutputDR.IsDBNull(25))
                    {
                        List<string> name = GetPatientName(OutputDR.GetString(25).Trim());
                        if (name == null)
                            pCase.TertiaryInsuredName = "";
                        else
                            pCase.TertiaryInsuredName = name[0] + "^" + name[1] + "^" + name[2];
                    }
                    if (!OutputDR.IsDBNull(26))
                    {
                        pCase.TertiaryInsuredRelationship = OutputDR.GetString(26).Trim();
                    }
                }
            }
            catch (Exception e)
            {
                // Any error, including the invalid-option exception above, is wrapped with its
                // message and stack trace appended.
                throw new HL7DBException("Error in GetPatientCase. " + e.Message + e.StackTrace, e);
            }
            finally
            {
                if (OutputDR != null) OutputDR.Close();
                cmd.Connection.Close();
                cmd.Dispose();
            }
            return bSet;
        }

        /// <summary>
        /// Returns the trimmed last name, first name and middle initial, with an empty string for
        /// each null part, from the first matching row. Returns null when no row matches or when
        /// the query fails; a failure is logged.
        /// </summary>
        public List<string> GetPatientName(string ChartNumber)
        {
            //get name
            string Con = adsPracticeConnection.ConnectionString;
            // GetPatientCase calls this while its reader is still open on adsPracticeConnection. A
            // separate connection leaves that connection and reader untouched, because this
            // method's finally block closes and disposes only its own connection.
            AdsCommand cmd2 = new AdsCommand("Select [Last Name], [First Name], [Middle Initial] FROM MWPAT WHERE [Chart Number] = ?", new AdsConnection(Con));
            cmd2.Parameters.Add(0, ChartNumber);
            AdsDataReader OutputRD2 = null;
            try
            {
                cmd2.Connection.Open();

                OutputRD2 = cmd2.ExecuteReader();

                while (OutputRD2.Read())
                {
                    string l = "";
                    string f = "";
                    string m = "";
                    if (!OutputRD2.IsDBNull(0))
                    {
                        l = OutputRD2.GetString(0).Trim();
                    }
                    if (!OutputRD2.IsDBNull(1))
                    {
                        f = OutputRD2.GetString(1).Trim();
                    }
                    if (!OutputRD2.IsDBNull(2))
                    {
                        m = OutputRD2.GetString(2).Trim();
                    }

                    List<string> name = new List<string>();
                    name.Add(l);
                    name.Add(f);
                    name.Add(m);
                    return name;


                }
                return null;
            }
            catch (Exception ex)
            {
                CP.Logging.CrossProductLogging.WriteErrorLogFile("Error getting name for chartNumber: " + ChartNumber + ex.Message + ex.StackTrace);
                return null;
            }
            finally
            {

                if (OutputRD2 != null) OutputRD2.Close();
                cmd2.Connection.Close();
                // The command's connection is disposed as well, because it was created for this
                // call alone.
                cmd2.Connection.Dispose();
                cmd2.Dispose();
                cmd2 = null;
                OutputRD2 = null;
            }
        }

        /// <summary>
        /// Reads a single value from MWOPT. A null or non-int result fails the cast and is rethrown
        /// as HL7DBException. For default-case lookups, GetPatientCase accepts only the
        /// DefaultCaseOption numbers.
        /// </summary>
        private int GetDefaultCaseOption()
        {
            int DefCase = -1;
            string cmdText = "SELECT [Case Default] from MWOPT";
            AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);
            try
            {
                cmd.Connection.Open();
                DefCase = ((int)cmd.ExecuteScalar());
            }
            catch (Exception e)
            {
                throw new HL7DBException("GetDefaultCaseOption", e);
            }
            finally
            {
                cmd.Connection.Close();
                cmd.Dispose();
            }
            return DefCase;
        }

        /// <summary>
        /// Clears the collection, then adds each chart number in the order the reader returns them,
        /// since no ORDER BY is given. On error the collection keeps the numbers read before the
        /// failure.
        /// </summary>
        public void GetPatientList(StringCollection Patients)
        {
            AdsDataReader OutputDR = null;
            Patients.Clear();

            StringBuilder sb = new StringBuilder("SELECT ");
            sb.Append("[Chart Number] from [MWPAT]");
            string cmdText = sb.ToString();

            AdsCommand cmd = new AdsCommand(cmdText, adsPracticeConnection);

            try
            {
                cmd.Connection.Open();
                OutputDR = cmd.ExecuteReader();
                while (OutputDR.Read())
                {
                    Patients.Add(OutputDR.GetString(0));
                }

            }
            catch (Exception e)
            {
                throw new HL7DBException("GetPatientList", e);
            }
            finally
            {
                if (OutputDR != null) OutputDR.Close();
                cmd.Connection.Close();
                cmd.Dispose();
            }

        }


        /// <summary>
        /// Returns false and leaves pi unchanged when GetProviderRow finds nothing or fails.
        /// Otherwise pi gets the MWPHY fields and, as ResourceCode, the code after any mapping.
        /// ProviderID is passed by value, so the caller's string keeps the original code.
        /// </summary>
        public bool GetProviderInfo(string ProviderID, ref CP.ProviderInfo pi)
        {
            // The dataset exists only to create a typed ProviderTblRow for GetProviderRow; the row
            // is never added to it.
            dpd.Patient Patientds = new CrossProduct.Common.DataSets.Patient();
            dpd.Patient.ProviderTblRow drow = Patientds.ProviderTbl.NewProviderTblRow();

            drow.ProviderID = ProviderID;
            bool bFound = GetProviderRow(drow, "[MWPHY]");
            if (bFound == false) return false;

            if (Parent.ConnectionType == eTargetSystem.COTIVITI)
            {
                if (Parent.EnableMapping != null && Parent.EnableMapping.Value == true)
                {
                    string prevProviderID = ProviderID;
                    CrossProduct.Common.DataSets.SharedDb.HL7SmackSettingsDataTable pSettings = Parent.GetSmackSettings(CrossProduct.Common.eLibraries.ProviderLib);
                    CrossProduct.Common.DataSets.SharedDb.HL7SmackDataTable pSmacker = Parent.GetSmackValue(CrossProduct.Common.eLibraries.ProviderLib, EProducts.Advantage);

                    if (Smacker.SmackLibrary(ref ProviderID, ref pSmacker, pSettings, EProducts.Advantage, false, false))
                    {
                        Parent.SetSmackValue(prevProviderID, ProviderID, CrossProduct.Common.eLibraries.ProviderLib);
                        pSmacker = Parent.GetSmackValue(CrossProduct.Common.eLibraries.ProviderLib, EProducts.Advantage);
                    }
                }
            }

            // Unlike GetPatient, drow.ProviderID is not rewritten here; only ResourceCode carries
            // the mapped code.
            pi.ResourceCredentials = drow.Credentials;
            pi.ResourceFirstName = drow.First_Name;
            pi.ResourceLastName = drow.Last_Name;
            pi.ResourceMiddleInitial = drow.Middle_Initial;
            pi.ResourceCode = ProviderID;
            pi.Address1 = drow.Address1;
            pi.Address2 = drow.Address2;
            pi.City = drow.City;
            pi.State = drow.State;
            pi.ZipCode = drow.Zip;
            pi.HomePhone = drow.HomePhone;
            pi.WorkPhone = drow.WorkPhone;
            pi.CellPhone = drow.CellPhone;
            pi.Email = drow.Email;
            pi.FaxNumber = drow.FaxNumber;

            Patientds.Dispose();

            return true;
        }

    }
}
