/*
 * Holds a country code and name pair that the constructor sets once, and declares an empty generic
 * collection type, CountryRegistry.
 */
using System.Collections.ObjectModel;

namespace BatchActions
{
    public class CountryInfo
    {
        public CountryInfo(string countryCode, string countryName)
        {
            this.CountryCode = countryCode;
            this.CountryName = countryName;
        }

        public string CountryCode { get; }

        public string CountryName { get; }
    }

    public class CountryRegistry<T> : Collection<T>
    {
    }
}
