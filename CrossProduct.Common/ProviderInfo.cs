namespace CrossProduct.Common
{
    /// <summary>
    /// A provider's details as the HL7 interface sends them; ResourceCode is the provider's code.
    /// </summary>
    public class ProviderInfo
    {
        public string ResourceCredentials;
        public string ResourceFirstName;
        public string ResourceLastName;
        public string ResourceMiddleInitial;
        public string ResourceCode;
        public string Address1;
        public string Address2;
        public string City;
        public string State;
        public string ZipCode;
        public string HomePhone;
        public string WorkPhone;
        public string CellPhone;
        public string Email;
        public string FaxNumber;
    }
}
