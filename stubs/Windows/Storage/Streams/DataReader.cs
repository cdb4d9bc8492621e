// Stand-in for Windows.Storage.Streams IInputStream and DataReader: reads bytes from a stream.
using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.Storage.Streams
{
    public interface IInputStream : IDisposable
    {
    }

    /// <summary>What an IInputStream of this stand-in reads from.</summary>
    internal interface IStreamSource
    {
        Stream Stream { get; }
    }

    public sealed class DataReader : IDisposable
    {
        private readonly IInputStream input;
        private readonly MemoryStream loaded = new MemoryStream();

        public DataReader(IInputStream inputStream) { input = inputStream; }

        /// <summary>Reads up to count more bytes from the stream into the reader; gives the number read.</summary>
        public IAsyncOperation<uint> LoadAsync(uint count)
        {
            return new AsyncOperation<uint>(Task.Run(async () =>
            {
                var source = ((IStreamSource)input).Stream;
                var buffer = new byte[count];
                int total = 0, read;
                while (total < count && (read = await source.ReadAsync(buffer, total, (int)count - total).ConfigureAwait(false)) > 0)
                    total += read;
                var position = loaded.Position;
                loaded.Seek(0, SeekOrigin.End);
                loaded.Write(buffer, 0, total);
                loaded.Position = position;
                return (uint)total;
            }));
        }

        /// <summary>Fills value from the loaded bytes; throws when fewer are loaded.</summary>
        public void ReadBytes(byte[] value)
        {
            if (loaded.Length - loaded.Position < value.Length)
                throw new InvalidOperationException("Not enough bytes have been loaded.");
            loaded.Read(value, 0, value.Length);
        }

        public void Dispose()
        {
            loaded.Dispose();
            input.Dispose();
        }
    }
}
