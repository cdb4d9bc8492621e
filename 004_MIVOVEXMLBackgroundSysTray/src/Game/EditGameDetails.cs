/*
 * Copies a file named by a payload into a target directory with the Windows.Storage API and
 * reports whether it worked. CopyFileToLocalFolderAsync checks the payload, runs CopyFileAsync on
 * a task it blocks on, and wraps the resulting bool in a ChangeGameArtResult. CopyFileAsync looks
 * up the folder and the file and makes an overwriting copy. It turns any failure into false plus a
 * log line.
 */
using IXROREL.CommonLibrary.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using MIVOVEX.ML.BackgroundSysTray;
using IXROREL.CommonLibrary.Model.Bridge;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray.Game
{
    public class EditGameDetails
    {
        /// <summary>
        /// Copy file to local foilder
        /// </summary>
        /// <returns></returns>
        public async Task<ChangeGameArtResult> CopyFileToLocalFolderAsync(ChangeGameArtPayload payload)
        {
            ChangeGameArtResult returnPayload = new ChangeGameArtResult();

            // If any of the three is null, no copy is attempted and IsSuccess keeps whatever value
            // it had after construction.
            if (payload != null && payload.SourcePath != null && payload.Directory != null)
            {
                // StartNew runs CopyFileAsync on a pool thread, and both .Result reads block, so
                // the caller's thread waits here until the copy has ended.
                var result = Task<bool>.Factory.StartNew(() => CopyFileAsync(payload.Directory, payload.SourcePath).Result);
                returnPayload.IsSuccess = result.Result;

            }
            else
            {
                LoggingServices.Instance.WriteLine($"CopyFileToLocalFolderAsync - Request Payload error", LogLevel.Error);
            }

            return await Task.FromResult(returnPayload);
        }

        /// <summary>
        /// Copy file to local folder
        /// </summary>
        /// <param name="payloadDir"></param>
        /// <param name="payloadFile"></param>
        /// <returns></returns>
        public async Task<bool> CopyFileAsync(string payloadDir, string payloadFile)
        {
            bool fileCopied = false;

            try
            {
                StorageFolder destinationFolder;

                destinationFolder = await StorageFolder.GetFolderFromPathAsync(payloadDir);

                // Failures such as a missing path or denied access throw from these lookups or the
                // copy and land in the catch, which returns false.
                var sourceFile = await StorageFile.GetFileFromPathAsync(payloadFile);

                //copy over the file
                var getOriginalSourceFile = await sourceFile.CopyAsync(destinationFolder, sourceFile.Name, Windows.Storage.NameCollisionOption.ReplaceExisting);

                if (getOriginalSourceFile != null)
                {
                    fileCopied = true;
                }
                else
                {

                    LoggingServices.Instance.WriteLine($"CopyFileAsync - CopyAsync failed.", LogLevel.Error);
                    destinationFolder = null;
                }

            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine($"CopyFileAsync - Request Payload error", LogLevel.Error);
            }

            return fileCopied;
        }

    }
}
