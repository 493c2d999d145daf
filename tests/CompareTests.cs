/*
 * Exercises Compare with xUnit: one class checks string equality and numeric comparison on plain
 * values, the other writes real values under HKEY_LOCAL_MACHINE and checks the registry-reading
 * methods against them. Registry tests use names made unique by a fresh GUID and delete them in
 * Dispose, which xUnit calls after each test, so tests never see each other's keys.
 */
using CompareExtensions.NativeTypes;
using Microsoft.Win32;
using System;
using Xunit;

namespace CompareExtensions.Tests
{
    public class StringAndNumberTests
    {
        private readonly Compare compare = new Compare();

        [Fact]
        public void StringEqualityIgnoresCase()
        {
            Assert.True(compare.IsStringEqualWithInvariantCultureIgnoreCase("Setup", "SETUP"));
            Assert.True(compare.IsStringEqualWithOrdinalIgnoreCase("Setup", "SETUP"));
            Assert.False(compare.IsStringEqualWithOrdinalIgnoreCase("Setup", "Setup2"));
        }

        [Fact]
        public void InvariantCultureAndOrdinalDiffer()
        {
            // This compares U+00E9 against E plus combining acute U+0301. The invariant culture
            // treats the composed and decomposed forms as equal; ordinal compares code units and
            // does not.
            Assert.True(compare.IsStringEqualWithInvariantCultureIgnoreCase("caf\u00e9", "CAFE\u0301"));
            Assert.False(compare.IsStringEqualWithOrdinalIgnoreCase("caf\u00e9", "CAFE\u0301"));
        }

        [Fact]
        public void ValuesCompareAsNumbers()
        {
            Assert.True(compare.IsValueGreaterAsDoubles("2.1", "2"));
            Assert.False(compare.IsValueGreaterAsDoubles("2.0", "2"));
            Assert.True(compare.IsValueGreatherOrEqualAsDoubles("2.0", "2"));
            Assert.False(compare.IsValueGreatherOrEqualAsDoubles("1.9", "2"));
        }

        /// <summary>
        /// A null, empty or whitespace-only argument makes all four methods return false, even when
        /// the other side is a valid number such as 1.
        /// </summary>
        [Theory]
        [InlineData(null, null)]
        [InlineData("", "")]
        [InlineData(" ", "1")]
        [InlineData("1", null)]
        public void NullEmptyOrBlankInputIsFalse(string first, string second)
        {
            Assert.False(compare.IsStringEqualWithInvariantCultureIgnoreCase(first, second));
            Assert.False(compare.IsStringEqualWithOrdinalIgnoreCase(first, second));
            Assert.False(compare.IsValueGreaterAsDoubles(first, second));
            Assert.False(compare.IsValueGreatherOrEqualAsDoubles(first, second));
        }

        [Fact]
        public void UnparsableTextCountsAsZeroAndExtraDotsAreJoined()
        {
            // The text abc fails to parse and is taken as 0, so it is at least 0 and greater than
            // -1.5.
            Assert.True(compare.IsValueGreatherOrEqualAsDoubles("abc", "0"));
            Assert.True(compare.IsValueGreaterAsDoubles("abc", "-1.5"));
            // Dots after the first are dropped, so 10.0.19041 reads as 10.019041. That equals the
            // second value, so greater-or-equal is true and strictly greater false, and it stays
            // below 10.1.
            Assert.True(compare.IsValueGreatherOrEqualAsDoubles("10.0.19041", "10.019041"));
            Assert.False(compare.IsValueGreaterAsDoubles("10.0.19041", "10.019041"));
            Assert.False(compare.IsValueGreaterAsDoubles("10.0.19041", "10.1"));
        }
    }

    public class RegistryTests : IDisposable
    {
        private const string UninstallPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private readonly Compare compare = new Compare();
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own product and key
        /// names.
        /// </summary>
        private readonly string product = "CompareExtensionsTest" + Guid.NewGuid().ToString("N");
        private readonly string keyPath = @"SOFTWARE\CompareExtensionsTest" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // The false argument keeps the delete from throwing when a test never created the key.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallPath + product, false);
            Registry.LocalMachine.DeleteSubKeyTree(keyPath, false);
        }

        /// <summary>
        /// An int completed value is stored as a DWORD and a string as REG_SZ, which lets the
        /// theory below try a non-numeric Completed value.
        /// </summary>
        private void Install(object completed, string displayVersion)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallPath + product))
            {
                key.SetValue("Completed", completed);
                key.SetValue("DisplayVersion", displayVersion);
            }
        }

        [Fact]
        public void NewerDisplayVersionOfCompletedInstall()
        {
            Install(1, "2.5.1");
            Assert.True(compare.CheckForNewerDisplayVersion(product, "2.4"));
        }

        /// <summary>
        /// The installed version counts as newer when it is at least the current one part by part,
        /// not as a double: 1.10 beats 1.9. A Completed value of 0 or a string gives false whatever
        /// the version.
        /// </summary>
        [Theory]
        [InlineData(1, "2.5", "2.5", true)]
        [InlineData(1, "2.4", "2.5", false)]
        [InlineData(1, "1.10", "1.9", true)]
        [InlineData(1, "1.9", "1.10", false)]
        [InlineData(0, "3.0", "2.5", false)]
        [InlineData("yes", "3.0", "2.5", false)]
        public void NewerDisplayVersionNeedsCompletedAndAtLeastVersion(object completed, string installed, string current, bool expected)
        {
            Install(completed, installed);
            Assert.Equal(expected, compare.CheckForNewerDisplayVersion(product, current));
        }

        [Fact]
        public void UnknownProductIsNotNewer()
        {
            Assert.False(compare.CheckForNewerDisplayVersion(product, "0"));
        }

        [Fact]
        public void RegistryValueIsSetIgnoringCaseAndSpaces()
        {
            Registry.LocalMachine.CreateSubKey(keyPath).SetValue("Mode", "  Enabled ");
            // Spaces around the path, value name and stored data are ignored, and the data matches
            // without regard to case.
            Assert.True(compare.IsRegistryKeyValueSet(" " + keyPath, "Mode ", "ENABLED"));
            Assert.False(compare.IsRegistryKeyValueSet(keyPath, "Mode", "Disabled"));
        }

        [Fact]
        public void RegistryValueMissingOrNullArgumentIsFalse()
        {
            Registry.LocalMachine.CreateSubKey(keyPath).SetValue("Mode", "Enabled");
            // A missing value or key gives false, as does any null argument.
            Assert.False(compare.IsRegistryKeyValueSet(keyPath, "Other", ""));
            Assert.False(compare.IsRegistryKeyValueSet(keyPath + @"\Missing", "Mode", "Enabled"));
            Assert.False(compare.IsRegistryKeyValueSet(null, "Mode", "Enabled"));
            Assert.False(compare.IsRegistryKeyValueSet(keyPath, null, "Enabled"));
            Assert.False(compare.IsRegistryKeyValueSet(keyPath, "Mode", null));
        }
    }
}
