// Sign-in state, the sign-in call and the China check, as MainWindow's login and logout use them.
// No sign-in service is reached here; nothing signs in for real.
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

namespace DisplayWidgetCenter.Tests.Account
{
    [CollectionDefinition(nameof(AccountTests), DisableParallelization = true)]
    public class AccountTestsCollection { }

    [Collection(nameof(AccountTests))]
    public class AccountTests
    {
        private const string Key = @"SOFTWARE\BRIVERIA\DisplayWidgetCenter";

        static AccountTests()
        {
            // .NET Framework maps this name to its AES provider (StringCipher asks for it); Mono does not.
            CryptoConfig.AddAlgorithm(typeof(AesCryptoServiceProvider), "AesCryptoServiceProvider");
        }

        [Fact]
        public void SignedInUser_IsStoredEncryptedAndReadBack()
        {
            using (new RegistryScope(Registry.LocalMachine, Key))
            {
                RegistryHelper.Ticket = "ticket-1";
                RegistryHelper.RefreshToken = "refresh-1";
                RegistryHelper.CustId = "cus-1";
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
                {
                    Assert.NotEqual("ticket-1", key.GetValue("ticket"));
                }
                Assert.Equal("ticket-1", RegistryHelper.Ticket);
                Assert.Equal("refresh-1", RegistryHelper.RefreshToken);
                Assert.Equal("cus-1", RegistryHelper.CustId);
            }
        }

        [Fact]
        public void SignIn_WithNoServiceReached_LeavesNoUser()
        {
            using (new RegistryScope(Registry.LocalMachine, Key))
            {
                RegistryHelper.UserName = "";
                Assert.False(BriveriaAccountHelper.GetCusId("ticket-1"));
                Assert.Equal("", RegistryHelper.UserName);
                // A failed check is not "Ticket Expired", so MainWindow does not log the user out.
                Assert.Equal("", BriveriaAccountHelper.CheckTicket("ticket-1"));
            }
        }

        // Outside the CN time zone the check stops there; inside it, Google unreachable and no
        // WinHTTP redirect here also give false: no CN evidence is never China, in any zone.
        [Fact]
        public async Task GeoLocation_WithoutCNEvidence_IsNotChina()
        {
            Assert.False(await GeoLocationChecker.CheckIsLocatedCN());
        }
    }
}
