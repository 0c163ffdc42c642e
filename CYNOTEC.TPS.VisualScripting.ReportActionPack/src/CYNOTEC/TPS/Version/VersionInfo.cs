/*
 * Compile-time constants for version numbers, build identifiers and product and legal naming.
 * Because they are const, their values are copied into referencing code at compile time, so a
 * change needs the users to be rebuilt.
 */
namespace CYNOTEC.TPS.Version
{
    /// <summary>
    /// A small utility class which just holds version information.
    /// </summary>
    internal sealed class VersionInfo
    {
        /// <summary>
        /// Versioning: Major, Minor, Micro, Build
        /// </summary>
        public const string VERSION_MAJOR = "16";
        public const string VERSION_MINOR = "1";
        public const string VERSION_MICRO = "2";
        public const string VERSION_BUILD = "2";
        public const string YEAR = "2017";
        /// <summary>
        /// The composite strings here and below are separate literals, not built from the part
        /// constants, so each must be edited by hand to stay in step with them.
        /// </summary>
        public const string PRODUCT_VERSION_NUMERIC = "16.1";
        public const string CHANGESET = "687ebd6a4220f2edc5ea77f051ba45e85affe49a";
        public const string YEAR_STRING = "2017";
        public const string VERSION_STRING = "16.1";
        public const string EDITION_STRING = "2";
        public const string BUILD_STRING = "2";
        public const string FILE_VERSION_STRING = "16.1.2.2";
        public const string CORE_PRODUCT_NAME = "Visual Scripting";
        public const string CORE_COMPANY_NAME = "Peltetec Medical Systems Finland Oy";
        public const string CORE_LEGAL_COPYRIGHT = "Peltetec Medical Systems Finland Oy 2017";
        public const string CORE_LEGAL_TRADEMARKS = "Peltetec Medical Systems 2017";

        /// <summary>
        /// Built from PRODUCT_VERSION_NUMERIC and CHANGESET, giving the numeric version followed by
        /// the changeset in parentheses with a CS prefix, so it follows both automatically.
        /// </summary>
        public const string PRODUCT_VERSION_STRING = PRODUCT_VERSION_NUMERIC + " (CS" + CHANGESET + ")";
    }
}
