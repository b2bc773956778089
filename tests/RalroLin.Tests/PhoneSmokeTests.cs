using Xunit;

namespace RalroLin.Tests
{
    public class PhoneSmokeTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture server;
        public PhoneSmokeTests(ServerFixture server) => this.server = server;

        [Fact]
        public void SignInOpensTheLibrary()
        {
            using var phone = new Phone(server.Url);
            Assert.Contains("CoronaCampaignPage", phone.WaitFor("CoronaCampaignPage"));
            Assert.Contains("SENIOR HIGH", phone.SignIn());
        }
    }
}
