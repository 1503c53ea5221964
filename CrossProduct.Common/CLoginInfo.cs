namespace CrossProduct.Common
{
    /// <summary>
    /// What it takes to log in to a database; Server is the database's path.
    /// </summary>
    public class CLoginInfo
    {
        public string User { get; set; }
        public string Pass { get; set; }
        public string Server { get; set; }
        public string ServerType { get; set; }
    }
}
