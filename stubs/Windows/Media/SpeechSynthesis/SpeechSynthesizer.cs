// Stand-in for Windows.Media.SpeechSynthesis (the Windows text-to-speech engine): hands the SSML on
// to espeak-ng (`espeak-ng -m --stdout`, SSML on its standard input) and gives the WAV it writes.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Media.SpeechSynthesis
{
    public sealed class SpeechSynthesizer : IDisposable
    {
        /// <summary>Speaks the SSML into a WAV stream; fails when espeak-ng is missing or ends in error.</summary>
        public IAsyncOperation<SpeechSynthesisStream> SynthesizeSsmlToStreamAsync(string Ssml)
        {
            return new AsyncOperation<SpeechSynthesisStream>(Task.Run(async () =>
            {
                var start = new ProcessStartInfo("espeak-ng", "-m --stdout")
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                };
                using (var process = Process.Start(start))
                {
                    var wave = new MemoryStream();
                    var copy = process.StandardOutput.BaseStream.CopyToAsync(wave);
                    process.StandardInput.Write(Ssml);
                    process.StandardInput.Close();
                    await copy.ConfigureAwait(false);
                    process.WaitForExit();
                    if (process.ExitCode != 0)
                        throw new InvalidOperationException($"espeak-ng ended with exit code {process.ExitCode}.");
                    wave.Position = 0;
                    return new SpeechSynthesisStream(wave);
                }
            }));
        }

        public void Dispose()
        {
        }
    }

    public sealed class SpeechSynthesisStream : IInputStream, IStreamSource
    {
        private readonly MemoryStream wave;

        internal SpeechSynthesisStream(MemoryStream wave) { this.wave = wave; }

        Stream IStreamSource.Stream => wave;

        public ulong Size => (ulong)wave.Length;

        public void Dispose() => wave.Dispose();
    }
}
