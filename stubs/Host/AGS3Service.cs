// Stand-in for the game-settings engine (AGS 3) of the host core library,
// PellaRel.ZALSAREL.CoreLibrary.Game.AGS3Service. It answers each AGS_IGLOO_BridgeType of an
// IGLOORequestPayload (JSON in, IGLOOBridgeReturnPayload JSON out): per-game optimization is kept in
// memory, the generic in-game toggle answers its new state, detection checks the executable named in
// Data, start and run start it; the asset update and the other requests have no asset server here and fail.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Model.Bridge.Game;
using IXROREL.CommonLibrary.Model.Game;
using Newtonsoft.Json;

namespace PellaRel.ZALSAREL.CoreLibrary.Game
{
	public class AGS3Service
	{
		private static readonly HashSet<string> _optimized = new HashSet<string>();

		public Task<string> Invoke(string request)
		{
			IGLOORequestPayload payload = JsonConvert.DeserializeObject<IGLOORequestPayload>(request);
			var result = new IGLOOBridgeReturnPayload { Success = true };
			string game = payload.GameID ?? string.Empty;
			switch (payload.BridgeType)
			{
				case AGS_IGLOO_BridgeType.Detect:
				case AGS_IGLOO_BridgeType.DetectOffline:
				case AGS_IGLOO_BridgeType.ReScan:
					result.Success = !String.IsNullOrEmpty(payload.Data) && File.Exists(payload.Data);
					break;
				case AGS_IGLOO_BridgeType.ApplySettings:
					lock (_optimized) _optimized.Add(game);
					break;
				case AGS_IGLOO_BridgeType.RestoreSettings:
					lock (_optimized) _optimized.Remove(game);
					break;
				case AGS_IGLOO_BridgeType.OptimizationActive:
					lock (_optimized) result.Data = _optimized.Contains(game).ToString();
					break;
				case AGS_IGLOO_BridgeType.StartGame:
				case AGS_IGLOO_BridgeType.RunExecutable:
					try { result.Success = Process.Start(new ProcessStartInfo(payload.Data) { UseShellExecute = false }) != null; }
					catch (Exception e) { result.Success = false; result.ErrorMessage = e.Message; }
					break;
				case AGS_IGLOO_BridgeType.GenericIGTEnable:
				case AGS_IGLOO_BridgeType.GenericIGTDisable:
					result.Data = (payload.BridgeType == AGS_IGLOO_BridgeType.GenericIGTEnable).ToString();
					break;
				default:
					result.Success = false;
					result.ErrorMessage = "No asset server";
					break;
			}
			return Task.FromResult(JsonConvert.SerializeObject(result));
		}
	}
}
