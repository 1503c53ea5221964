namespace CrossProduct.Common
{
    /// <summary>
    /// The system that the HL7 interface sends to.
    /// </summary>
    public enum eTargetSystem
    {
        Other,
        COTIVITI
    }

    /// <summary>
    /// The code libraries that can be mapped to shorter codes.
    /// </summary>
    public enum eLibraries
    {
        ProviderLib
    }

    /// <summary>
    /// The practice programs that the mappings are kept for.
    /// </summary>
    public enum EProducts
    {
        Advantage
    }
}
