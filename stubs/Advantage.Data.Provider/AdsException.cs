// Stand-in for the Advantage Database Server data provider's exception, written for this project:
// every SQLite error reaches the caller as an AdsException with SQLite's message.
using System;
using Microsoft.Data.Sqlite;

namespace Advantage.Data.Provider
{
    public class AdsException : Exception
    {
        public AdsException(string message, Exception inner) : base(message, inner) { }

        internal static T Wrap<T>(Func<T> engineCall)
        {
            try
            {
                return engineCall();
            }
            catch (SqliteException e)
            {
                throw new AdsException(e.Message, e);
            }
        }
    }
}
