/*
 * Turns a key into spoken audio bytes. It wraps the key's characters in SSML at a slow rate,
 * synthesizes that with the Windows speech synthesizer and copies the whole result stream into a
 * byte array. Any failure, including a null key, returns null.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Media;
using System.IO;

namespace MIVOVEX.ML.BackgroundSysTray.Support
{
	class StreamReader
	{
		public async Task<byte[]> GetVoiceStreamFromKey(string key)
		{
			try
			{
				// Make sure we can audio spell them if they were to appear as single chars.
				var ssmlSpeech = @"<speak version='1.0' xmlns='http://www.w3.org/2001/10/synthesis' xml:lang='en-US'><prosody rate='slow'>" + GetStringWithSpaces(key) + "</prosody></speak>";
				using (Windows.Media.SpeechSynthesis.SpeechSynthesizer speechSynthesizer = new Windows.Media.SpeechSynthesis.SpeechSynthesizer())
				using (Windows.Media.SpeechSynthesis.SpeechSynthesisStream ms = await speechSynthesizer.SynthesizeSsmlToStreamAsync(ssmlSpeech))
				{
					// The buffer is sized to the full stream, and LoadAsync pulls that many bytes
					// before ReadBytes fills it.
					var buffer = new byte[ms.Size];
					using (Windows.Storage.Streams.DataReader reader = new Windows.Storage.Streams.DataReader(ms))
					{
						await reader.LoadAsync((uint)(buffer.Length));
						reader.ReadBytes(buffer);
					}
					return await Task.FromResult(buffer).ConfigureAwait(false);
				}
			}
			catch (Exception)
			{
			}

			return null;
		}

		private string GetStringWithSpaces(string key)
		{
			StringBuilder retString = new StringBuilder();
			foreach(var c in key)
			{
				// Each character gets a trailing space; for example, "AB1" becomes "A B 1 ".
				retString.Append(c + " ");
			}

			return retString.ToString();
		}
	}
}
