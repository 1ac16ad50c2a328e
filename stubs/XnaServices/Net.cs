// Stand-in for XNA's Microsoft.Xna.Framework.Net (network sessions), which MonoGame does not have:
// only the exceptions and join errors that the library reads.
using System;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionJoinError
    {
        SessionNotFound,
        SessionNotJoinable,
        SessionFull,
    }

    public class NetworkException : Exception
    {
    }

    public class NetworkNotAvailableException : NetworkException
    {
    }

    public class NetworkSessionJoinException : NetworkException
    {
        public NetworkSessionJoinException(NetworkSessionJoinError joinError) { JoinError = joinError; }

        public NetworkSessionJoinError JoinError { get; }
    }
}
