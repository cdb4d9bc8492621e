extern alias svc;
using System.Linq;
using System.ServiceModel;
using IXROREL.CommonLibrary.Model.Bridge;
using MIVOVEX.DataAccessLibrary.Model;
using MIVOVEX.ML.BackgroundSysTray.ServiceModel;
using PellaRel.ZALSAREL.Proxies;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The service track: the service stand-in listens on the tray's IGCCClient endpoint (tests/App.config);
    /// the start ping finds it and a game profile is saved through it; once it stops, the ping records it absent.
    /// </summary>
    public class ServiceTrackTests
    {
        private static ServiceHost OpenService()
        {
            var host = new ServiceHost(new svc::IGCCService.IGCCService(), new IGCCClient().Endpoint.Address.Uri);
            host.AddServiceEndpoint(typeof(IIGCC), new BasicHttpBinding(), "");
            host.Open();
            BaseServiceHandler.CheckServiceAvailabilityAsync().Wait();
            return host;
        }

        [Fact]
        public void GameProfileIsSavedThroughTheServiceThePingFound()
        {
            var host = OpenService();
            try
            {
                var saved = (D3DDriverPayload)TrayRequest.Send(BridgeCommand.D3D_SetGameProfile, new ProgramProfileTable { GameName = "Foo", ExecutableLocation = @"C:\Games\foo.exe" }).Result;

                Assert.True(saved.Status);
                using (var client = new IGCCClient())
                    Assert.Contains(@"C:\\Games\\foo.exe", client.GetD3DSettings("898a4bb5-80e1-4505-b943-1e178c73a950", null));
            }
            finally
            {
                host.Close();
            }
            BaseServiceHandler.CheckServiceAvailabilityAsync().Wait();
            Assert.False(BaseServiceHandler.ServiceAvailableAsync().Result);
        }

        [Fact]
        public void TigerLakeAdapterIsNamedFromTheServicesSysmanData()
        {
            TrayRequest.LoadTigerLakeMachine();
            PlatformInfo info;
            using (var host = OpenService())
                info = (PlatformInfo)TrayRequest.Send(BridgeCommand.System_GetPlatformInfo, new PlatformPayload { LocalizedDualChannel = "Dual channel" }).Result;
            TrayRequest.ResetMachine();
            BaseServiceHandler.CheckServiceAvailabilityAsync().Wait();

            // 96 EUs on a 128-bit memory bus (stubs/IGCCService/settings.json) give the dual-channel name.
            Assert.Equal("Dual channel", info.GraphicsInfo.Keys.Single());
        }
    }
}
