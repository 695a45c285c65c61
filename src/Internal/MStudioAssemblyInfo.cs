using System;

namespace NationalInstruments.Internal
{
    internal class MStudioAssemblyInfo
    {
        public const string Version = "8.5.20.220";

        internal static readonly DateTime StartDate = new DateTime(2007, 10, 15);
        internal static readonly DateTime ExpireDate = new DateTime(2008, 8, 1);

        public static bool IsBetaExpired()
        {
            var now = DateTime.Now;
            return now >= ExpireDate || now < StartDate;
        }
    }
}
