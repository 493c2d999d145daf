/*
 * Compares strings as text or as numbers, and checks values stored under HKEY_LOCAL_MACHINE. The
 * string and numeric checks first reject null or blank input through AreStringsComparable. The
 * numeric checks then turn each string into a double via RemoveInvalidDotsFromString and
 * CastStringToDouble, so text that won't parse counts as 0. CheckForNewerDisplayVersion builds an
 * Uninstall subkey path from the product name and reads its Completed and DisplayVersion values.
 * It reports true only when the prior install is marked complete and its version is at least the
 * given one. Every registry read goes through one helper that returns an empty string when the key
 * or value is absent, and the class holds no state.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Linq;

namespace CompareExtensions.NativeTypes
{
    public class Compare
    {
        /// <summary>
        /// A case-insensitive comparison of the firstString compared to the secondString based on CultureInfo.InvariantCulture.
        /// </summary>
        /// <param name="FirstString">The "first" string to be compared. You should specify this item to compare it against a second string.</param>
        /// <param name="SecondString">The "second" string to be compared. You should specify this item to compare it against a first string.</param>
        public bool IsStringEqualWithInvariantCultureIgnoreCase(string FirstString, string SecondString)
        {
            return IsStringEqual(FirstString, SecondString, StringComparison.InvariantCultureIgnoreCase);
        }
        /// <summary>
        /// A case-insensitive ordinal comparison of the firstString compared to the secondString.
        /// </summary>
        /// <param name="FirstString">The "first" string to be compared. You should specify this item to compare it against a second string.</param>
        /// <param name="SecondString">The "second" string to be compared. You should specify this item to compare it against a first string.</param>
        public bool IsStringEqualWithOrdinalIgnoreCase(string FirstString, string SecondString)
        {
            return IsStringEqual(FirstString, SecondString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Either blank input gives false. Text that won't parse reads as 0.0, so "abc" against
        /// "-1" gives true (0 &gt; -1), and "2.5" against "2.4" gives true.
        /// </summary>
        public bool IsValueGreaterAsDoubles(string SourceComparisonValue, string TargetComparisonValue)
        {
            bool IsValueGreater = false;
            if (AreStringsComparable(SourceComparisonValue, TargetComparisonValue))
            {
                double doubleSourceComparisonValue = CastStringToDouble(SourceComparisonValue);
                double doubleTargetComparisonValue = CastStringToDouble(TargetComparisonValue);
                IsValueGreater = IsGreater(doubleSourceComparisonValue, doubleTargetComparisonValue);
            }
            return IsValueGreater;
        }

        /// <summary>
        /// This takes the same path as IsValueGreaterAsDoubles but uses &gt;=. Extra dots collapse,
        /// so "1.2.3" against "1.23" gives true because both become 1.23.
        /// </summary>
        public bool IsValueGreatherOrEqualAsDoubles(string SourceComparisonValue, string TargetComparisonValue)
        {
            bool IsValueGreaterOrEqual = false;
            if (AreStringsComparable(SourceComparisonValue, TargetComparisonValue))
            {
                double doubleSourceComparisonValue = CastStringToDouble(SourceComparisonValue);
                double doubleTargetComparisonValue = CastStringToDouble(TargetComparisonValue);
                IsValueGreaterOrEqual = IsGreaterOrEqual(doubleSourceComparisonValue, doubleTargetComparisonValue);
            }
            return IsValueGreaterOrEqual;
        }

        public bool CheckForNewerDisplayVersion(string installProductName, string currentDisplayVersion)
        {
            bool bIsNewerDisplayVersion = false;
            // The product name is appended with no separator handling, so it must be the subkey
            // name itself; "Prod" gives SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Prod.
            string uninstRegPath = string.Format("{0}{1}", @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\", installProductName);

            bool bPriorInstallComplete = isPriorInstallComplete(uninstRegPath);
            // Both registry reads run even when the install is incomplete; the version result only
            // counts once Completed equals 1.
            bool bIsDisplayVersionAtLeastCurr = isDisplayVersionAtLeastCurrent(uninstRegPath, currentDisplayVersion);

            if (bPriorInstallComplete)
            {
                if (bIsDisplayVersionAtLeastCurr)
                {
                    bIsNewerDisplayVersion = true;
                }
            }
            return bIsNewerDisplayVersion;
        }

        public bool IsRegistryKeyValueSet(string keyPath, string keyName, string expectedValue)
        {
            bool bIsKeyValueSet = false;
            try
            {
                // Any null argument gives false without touching the registry. Blank path or name
                // text is trimmed before the lookup.
                if ((keyPath != null) && (keyName != null) && (expectedValue != null))
                {
                    string value = getValueFromHKEYLocalMachine(keyPath.Trim(), keyName.Trim());
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        // Matching ignores case by upper-casing both trimmed sides, so " on "
                        // matches "ON".
                        bIsKeyValueSet = value.Trim().ToUpper() == expectedValue.Trim().ToUpper();
                    }
                }
            }
            catch (Exception)
            {
                // Any error while opening or reading the key is reported as not set instead of
                // being thrown.
                bIsKeyValueSet = false;
            }
            return bIsKeyValueSet;
        }

        #region Private Methods.
        private bool isDisplayVersionAtLeastCurrent(string UninstRegPath, string currentDisplayVersion)
        {
            bool bIsNewerVersion = false;
            // A missing key or value gives an empty string, which reads as 0.0 and fails version
            // parsing, so the decimal comparison decides.
            string previousDisplayVersion = getValueFromHKEYLocalMachine(UninstRegPath, "DisplayVersion");

            // Both conversions run up front. The doubles are used only when either string is not a
            // dotted version, e.g. "5" against "4" compares 5.0 with 4.0.
            double doublePreviousDisplayVersion = CastStringToDouble(previousDisplayVersion);
            double doubleCurrentDisplayVersion = CastStringToDouble(currentDisplayVersion);
            Version previousVersion = CastStringToVersion(previousDisplayVersion);
            Version currentVersion = CastStringToVersion(currentDisplayVersion);

            // An installed version equal to the current one also counts. Two dotted versions
            // compare part by part, so "1.10" is newer than "1.9"; any other text compares as a
            // decimal number.
            bIsNewerVersion = ((previousVersion != null) && (currentVersion != null)) ? previousVersion >= currentVersion : IsGreaterOrEqual(doublePreviousDisplayVersion, doubleCurrentDisplayVersion);
            return bIsNewerVersion;
        }

        private bool isPriorInstallComplete(string UninstRegPath)
        {
            bool bIsPriorInstallComplete = false;
            string priorInstallValue = getValueFromHKEYLocalMachine(UninstRegPath, "Completed");
            int iPriorInstallValue;
            // A failed parse sets the out value to 0, so an absent or non-numeric Completed value
            // counts as incomplete. Only text that parses to 1 passes.
            int.TryParse(priorInstallValue, out iPriorInstallValue);
            bIsPriorInstallComplete = (iPriorInstallValue == 1);
            return bIsPriorInstallComplete;
        }
        private string getValueFromHKEYLocalMachine(string keyPath, string KeyName)
        {
            string value = string.Empty;
            // OpenSubKey opens read-only and returns null for an absent subkey, which leaves the
            // empty result.
            RegistryKey hKey = Registry.LocalMachine.OpenSubKey(keyPath);
            if (hKey != null)
            {
                string[] sArrayofKeyValues = hKey.GetValueNames();
                // Contains matches names exactly, including case. The check also keeps GetValue
                // from returning null for an absent name before ToString is called.
                if (sArrayofKeyValues.Contains(KeyName))
                {
                    // A DWORD value comes back as its decimal text, which is the form
                    // isPriorInstallComplete parses.
                    value = hKey.GetValue(KeyName).ToString();
                }
                hKey.Close();
                hKey.Dispose();
            }
            return value;
        }
        private double CastStringToDouble(string valueToCast)
        {
            double doubleValue = 0.0;
            try
            {
                // Null or empty input gives 0.0. Whitespace-only input reaches Convert, fails
                // there, and also ends as 0.0.
                if (!(string.IsNullOrEmpty(valueToCast)))
                {
                    doubleValue = Convert.ToDouble(RemoveInvalidDotsFromString(valueToCast), CultureInfo.InvariantCulture);
                }
                else
                {
                    doubleValue = 0.0;
                }
            }
            catch (Exception ex)
            {
                // The catch takes every exception, and doubleValue still holds its initial 0.0, so
                // any failure returns 0.0.
                if (ex is FormatException || ex is OverflowException)
                {
                    doubleValue = 0.0;
                }
            }
            return doubleValue;
        }
        private Version CastStringToVersion(string valueToCast)
        {
            Version version = null;
            // Two to four whole-number parts; a missing build or revision part counts as 0, so
            // "1.0" equals "1.0.0". Any other text gives null.
            if (Version.TryParse(valueToCast, out version))
            {
                version = new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
            }
            return version;
        }
        private string RemoveInvalidDotsFromString(string stringToClean)
        {
            string cleanedString = string.Empty;
            // Only the first dot is kept: "1.2.3" becomes "1." + "2" + "3" = "1.23", and "5"
            // becomes "5.", which still parses as 5.
            string[] stringArray = stringToClean.Split('.');
            bool bIsFirst = true;
            foreach (string s in stringArray)
            {
                cleanedString += bIsFirst ? string.Format("{0}.", s) : s;
                bIsFirst = false;
            }
            return cleanedString;
        }
        private bool IsGreater(double sourceComparisonValue, double targetComparisonValue)
        {
            if (!(sourceComparisonValue > targetComparisonValue))
            {
                return false;
            }
            return true;
        }
        private bool IsGreaterOrEqual(double sourceComparisonValue, double targetComparisonValue)
        {
            if (!(sourceComparisonValue >= targetComparisonValue))
            {
                return false;
            }
            return true;
        }
        private bool IsStringEqual(string firstString, string secondString, StringComparison comparisonType)
        {
            bool bIsStringEqual = false;
            // Because blank input is rejected here, two whitespace-only strings such as "  " and "
            // " never count as equal.
            if (AreStringsComparable(firstString, secondString))
            {
                bIsStringEqual = firstString.Equals(secondString, comparisonType);
            }
            return bIsStringEqual;
        }
        private bool AreStringsComparable(string firstString, string secondString)
        {
            if (checkForWhiteSpaceOrNulls(firstString) || checkForWhiteSpaceOrNulls(secondString))
            {
                return false;
            }
            return true;
        }
        private bool checkForWhiteSpaceOrNulls(string valueToCheck)
        {
            if (!string.IsNullOrWhiteSpace(valueToCheck))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
