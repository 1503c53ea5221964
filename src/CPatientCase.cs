/*
 * A plain data holder for one case, with no behavior; its fields parallel the CaseColumns members.
 */
using System;

namespace HL7.DataLayer.AdvantageDL
{
    /// <summary>
    /// One case of a patient, as read from MWCAS. Strings start as "", dates as
    /// DateTime.MinValue and the case number as 0, which the case choice relies on.
    /// </summary>
    public class CPatientCase
    {
        public string ChartNumber = "";
        public int CaseNumber = 0;
        /// <summary>
        /// DateTime.MinValue is earlier than any real date, so an unread modification date compares
        /// below every dated case.
        /// </summary>
        public DateTime DateModified = DateTime.MinValue;
        public string Guarantor = "";
        public string AssignedProvider = "";
        public string ReferringProvider = "";
        public string InsuranceCarrier1 = "";
        public string InsuranceCarrier2 = "";
        public string InsuranceCarrier3 = "";
        public string PolicyNumber1 = "";
        public string PolicyNumber2 = "";
        public string PolicyNumber3 = "";
        /// <summary>
        /// A policy date still at MinValue can be told apart from a real one by comparing against
        /// DateTime.MinValue.
        /// </summary>
        public DateTime PolicyNumber1StartDate = DateTime.MinValue;
        public DateTime PolicyNumber2StartDate = DateTime.MinValue;
        public DateTime PolicyNumber3StartDate = DateTime.MinValue;
        public DateTime PolicyNumber1EndDate = DateTime.MinValue;
        public DateTime PolicyNumber2EndDate = DateTime.MinValue;
        public DateTime PolicyNumber3EndDate = DateTime.MinValue;
        public string GroupNumber1 = "";
        public string GroupNumber2 = "";
        public string GroupNumber3 = "";
        public string PrimaryInsuredName = "";
        public string PrimaryInsuredRelationship = "";
        public string SecondaryInsuredName = "";
        public string SecondaryInsuredRelationship = "";
        public string TertiaryInsuredName = "";
        public string TertiaryInsuredRelationship = "";
    }
}
