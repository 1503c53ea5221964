using Advantage.Data.Provider;

namespace CrossProduct.Common.Utilities
{
    public static class SQLUtilityFunctions
    {
        /// <summary>
        /// "" for NULL, else the column's text without its trailing blanks.
        /// </summary>
        public static string GetNullableStringAdv(AdsDataReader reader, int column)
        {
            return reader.IsDBNull(column) ? "" : reader.GetString(column).TrimEnd();
        }
    }
}
