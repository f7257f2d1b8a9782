/*
 * Checks that GenerateLicenseKey and ParseLicenseInfo carry a key's trial flag and three codes
 * through unchanged, and that ParseLicenseInfo marks malformed or altered keys as not valid.
 */
using DMSLicenseManager;
using Xunit;

namespace MIREVEX.Tests
{
    public class LicenseManagerTests
    {
        [Fact]
        public void KeyMadeFromLicenseInfoParsesBackToTheSameInfo()
        {
            var info = new LicenseInfo { IsTrial = true, ProductCode = 5, DistributorCode = 17, CountryCode = 82 };

            string key = LicenseManager.GenerateLicenseKey(info);
            LicenseInfo parsed = LicenseManager.ParseLicenseInfo(key);

            // A key is two groups of four upper-case hex digits joined by a hyphen.
            Assert.Matches("^[0-9A-F]{4}-[0-9A-F]{4}$", key);
            Assert.True(parsed.IsValid);
            Assert.True(parsed.IsTrial);
            Assert.Equal(5, parsed.ProductCode);
            Assert.Equal(17, parsed.DistributorCode);
            Assert.Equal(82, parsed.CountryCode);
        }

        [Theory]
        [InlineData("ZZZZ-ZZZZ")]
        [InlineData("")]
        public void MalformedKeyIsNotValid(string key)
        {
            // Non-hex characters and the empty string both parse to an info whose IsValid is
            // false.
            Assert.False(LicenseManager.ParseLicenseInfo(key).IsValid);
        }

        [Fact]
        public void KeyWithAChangedDigitFailsItsChecksum()
        {
            string key = LicenseManager.GenerateLicenseKey(new LicenseInfo { ProductCode = 3, DistributorCode = 1, CountryCode = 1 });
            char last = key[key.Length - 1];
            // Replaces the last digit with 0, or with 1 when it already is 0, so the key always
            // differs in exactly one character.
            string tampered = key.Substring(0, key.Length - 1) + (last == '0' ? '1' : '0');

            Assert.False(LicenseManager.ParseLicenseInfo(tampered).IsValid);
        }
    }
}
