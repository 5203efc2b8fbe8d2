namespace LANLAREL.SDK
{
    using System;

    /// <summary>
    /// The Torritix Foundation Services can't be reached.
    /// </summary>
    public class LANLARELUnavailableException : Exception
    {
    }
}
