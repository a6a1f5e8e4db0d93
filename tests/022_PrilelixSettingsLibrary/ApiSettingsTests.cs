using PrilelixSettingsLibrary.Configuration;
using Xunit;

namespace Tests
{
    /// <summary>ApiSettings read from the settings file that the library ships, taken in by this host's config.</summary>
    [Collection("Libraries")]
    public class ApiSettingsTests
    {
        [Fact]
        public void ReadsTheShippedSettings()
        {
            Assert.Equal("http://127.0.0.1:8081/home/index", ApiSettings.GetDashboardHomeAddress());
            Assert.Equal("127.0.0.1;Database=prilelix;", ApiSettings.GetRaldaVoCommandLineDatabase());
            Assert.True(ApiSettings.IsPagingActive());
            Assert.Equal(5, ApiSettings.GetMaxFailedAccessAttemptsBeforeLockout());
            Assert.Equal(300d, ApiSettings.GetDefaultAccountLockoutTimeSpan());
        }
    }
}
