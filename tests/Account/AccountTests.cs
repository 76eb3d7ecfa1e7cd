// Sign-in state, the sign-in call and the China check, as MainWindow's login and logout use them.
// No sign-in service is reached here; nothing signs in for real.
using System;
using System.Security.Cryptography;
using Microsoft.Win32;
using Xunit;

namespace DisplayWidgetCenter.Tests.Account
{
    [CollectionDefinition(nameof(AccountTests), DisableParallelization = true)]
    public class AccountTestsCollection { }

    [Collection(nameof(AccountTests))]
    public class AccountTests
    {
        static AccountTests()
        {
            // .NET Framework maps this name to its AES provider (StringCipher asks for it); Mono does not.
            CryptoConfig.AddAlgorithm(typeof(AesCryptoServiceProvider), "AesCryptoServiceProvider");
        }

        [Fact]
        public void SignedInUser_IsStoredEncryptedAndReadBack()
        {
            try
            {
                RegistryHelper.Ticket = "ticket-1";
                RegistryHelper.RefreshToken = "refresh-1";
                RegistryHelper.CustId = "cus-1";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\BRIVERIA\DisplayWidgetCenter"))
                {
                    Assert.NotEqual("ticket-1", key.GetValue("ticket"));
                }
                Assert.Equal("ticket-1", RegistryHelper.Ticket);
                Assert.Equal("refresh-1", RegistryHelper.RefreshToken);
                Assert.Equal("cus-1", RegistryHelper.CustId);
            }
            finally
            {
                RegistryHelper.Ticket = RegistryHelper.RefreshToken = RegistryHelper.CustId = "";
            }
            Assert.Equal("", RegistryHelper.Ticket);
        }

        [Fact]
        public void SignIn_WithNoServiceReached_LeavesNoUser()
        {
            RegistryHelper.UserName = "";
            Assert.False(BriveriaAccountHelper.GetCusId("ticket-1"));
            Assert.Equal("", RegistryHelper.UserName);
            // A failed check is not "Ticket Expired", so MainWindow does not log the user out.
            Assert.Equal("", BriveriaAccountHelper.CheckTicket("ticket-1"));
        }

        [Fact]
        public void GeoLocation_OutsideChinaTimeZone_TakesGlobalBranch()
        {
            Assert.DoesNotContain("China Standard Time", TimeZoneInfo.Local.Id);
            Assert.False(GeoLocationChecker.CheckIsLocatedCN().Result);
        }
    }
}
