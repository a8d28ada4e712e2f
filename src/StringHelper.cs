using System.Globalization;

namespace NordeNex
{
    public static class StringHelper
    {
        /// <summary>
        /// 1234567 gives "1,234,567", whatever the culture.
        /// </summary>
        public static string AddCommas(int value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
