// Stand-in for the maker's common library (Torritix.Tribbles.Common): only the members the
// programs call.
using System;

namespace Torritix.Tribbles.Common
{
    public static class StringUtil
    {
        public static string Format(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}

namespace Torritix.Tribbles.Common.Logging
{
    public interface ILog
    {
        bool Error(Exception ex);
    }
}
