using System;

namespace PelriNo.Sys.Attributes
{
    /// <summary>
    /// Country codes (semicolon separated) for which the marked class or member is offered.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CountryAttribute : Attribute
    {
        public string Countries { get; private set; }

        public CountryAttribute(string valueCountryCode)
        {
            Countries = valueCountryCode;
        }
    }
}
