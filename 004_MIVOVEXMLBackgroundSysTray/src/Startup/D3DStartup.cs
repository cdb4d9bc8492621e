/*
 * Lists the graphics adapters and runs the global D3D startup step for each adapter whose
 * bIntelAdapter flag is set, passing its AdapterID to a new D3DDriverInterface each time.
 */
using PellaRel.ZALSAREL.CoreLibrary.D3D;
using PellaRel.ZALSAREL.CoreLibrary.Driver.Native;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Startup
{
    public class D3DStartup
    {
        public async Task Invoke()
        {
            List<GraphicsAdapterInfoPayload> graphicsInfo = new EscapeCall().GetGraphicsAdapters(false);

            foreach (GraphicsAdapterInfoPayload payload in graphicsInfo)
            {
                if (payload.bIntelAdapter)
                {
                    new D3DDriverInterface().ProcessD3DStartupGlobal(payload.AdapterID);
                }
            }

            // All the work above runs synchronously; this line only completes the Task.
            await Task.CompletedTask;
        }
    }
}
