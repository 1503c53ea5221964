namespace CrossProduct.Common
{
    /// <summary>
    /// The names of the HL7 log files.
    /// </summary>
    public static class Resource
    {
        public const string HL7ErrorLog = "HL7ErrorLog.txt";
        public const string HL7MessageLog = "HL7MessageLog.txt";
        public const string HL7EventLog = "HL7EventLog.txt";
        public const string HL7ErrorLogView = "HL7ErrorLogView.txt";
        public const string HL7ErrorLogArchive = "HL7ErrorLogArchive.txt";
    }
}
