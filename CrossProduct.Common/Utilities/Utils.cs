using System.IO;
using System.Linq;
using System.Reflection;

namespace CrossProduct.Common.Utilities
{
    public static class Utils
    {
        public static string GetEmbeddedResourceString(string name, Assembly assembly)
        {
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The SELECT column list for enum member names: each name in brackets with its
        /// underscores as spaces, ending in a space so that "FROM ..." can follow.
        /// </summary>
        public static string BuildColumnList(string[] names)
        {
            return string.Join(", ", names.Select(name => "[" + name.Replace('_', ' ') + "]")) + " ";
        }

        public static void VerifyIdentifier(string caller, string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new HL7DBException(caller + ": the identifier is blank.");
            }
        }

        /// <summary>
        /// Ten digits become (NNN)NNN-NNNN and seven NNN-NNNN, whatever punctuation is stored;
        /// any other value is kept as it is.
        /// </summary>
        public static string HL7PhoneNumber(string phone)
        {
            string digits = new string(phone.Where(char.IsDigit).ToArray());
            if (digits.Length == 10)
            {
                return "(" + digits.Substring(0, 3) + ")" + digits.Substring(3, 3) + "-" + digits.Substring(6);
            }
            if (digits.Length == 7)
            {
                return digits.Substring(0, 3) + "-" + digits.Substring(3);
            }
            return phone;
        }

        public static bool IsAlphaNumberic(string value)
        {
            return value.All(char.IsLetterOrDigit);
        }
    }
}
