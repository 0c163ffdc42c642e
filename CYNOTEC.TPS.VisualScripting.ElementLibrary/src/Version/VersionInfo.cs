/*
 * Holds the version, build and product strings as compile-time constants, so referencing code gets
 * the values baked in when it compiles. The composite strings repeat the parts by hand:
 * FILE_VERSION_STRING joins major, minor, micro and build, and PRODUCT_VERSION_STRING appends the
 * changeset to the numeric version.
 */
using System;

namespace CYNOTEC.TPS.Version
{
  sealed class VersionInfo
  {
    public const String VERSION_MAJOR = "16";
    public const String VERSION_MINOR = "1";
    public const String VERSION_MICRO = "2";
    public const String VERSION_BUILD = "2";
    public const String YEAR = "2017";
    public const String PRODUCT_VERSION_NUMERIC = "16.1";
    public const String CHANGESET = "687ebd6a4220f2edc5ea77f051ba45e85affe49a";
    public const String YEAR_STRING = "2017";
    public const String VERSION_STRING = "16.1";
    public const String EDITION_STRING = "2";
    public const String BUILD_STRING = "2";
    public const String FILE_VERSION_STRING = "16.1.2.2";
    public const String CORE_PRODUCT_NAME = "Visual Scripting";
    public const String CORE_COMPANY_NAME = "Example Corp";
    public const String CORE_LEGAL_COPYRIGHT = "Example Corp 2017";
    public const String CORE_LEGAL_TRADEMARKS = "Example Corp 2017";
    public const String PRODUCT_VERSION_STRING = "16.1 (CS687ebd6a4220f2edc5ea77f051ba45e85affe49a)";
  }
}
