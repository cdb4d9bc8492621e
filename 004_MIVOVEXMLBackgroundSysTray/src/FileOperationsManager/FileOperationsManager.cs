/*
 * Carries out file requests described by a key-value payload: copying, moving, extracting a zip
 * archive, deleting a file, and deleting a folder. Process is the single public entry point. It
 * first runs ValidatePayload, which both checks the required keys and writes defaults back into
 * the payload's FileInfo. It then dispatches on the operation to one private async helper and
 * blocks until that helper finishes. Each helper reads its paths from FileInfo, catches its own
 * exceptions, logs them and reports failure as false, so Process only sees a boolean;
 * ExtractFileAsync reuses DeleteFileAsync through small payloads it builds itself, which skip
 * validation.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Windows.Storage;

namespace MIVOVEX.ML.BackgroundSysTray.FileOperationsManager
{
    /// <summary>
    /// Holds no fields and every member is static, so concurrent calls share nothing but the file
    /// system and the logger.
    /// </summary>
    public class FileOperationsManager
    {
        /// <summary>
        /// Processes file related operations like copy, move, extract, delete. Required fields for processing requests are to be specified in <paramref name="payload"/>
        /// </summary>
        /// <param name="payload">Request details</param>
        /// <returns>Status of file operation</returns>
        public static FileOperationsResultPayload Process(FileOperationsPayload payload)
        {
            // Created before validation so that every exit, including the invalid-payload one,
            // hands back a result object; on those early exits IsSuccess is not assigned here.
            FileOperationsResultPayload result = new FileOperationsResultPayload();

            // ValidatePayload is not only a check: it writes TargetName, TargetDir and
            // DeleteSourceFile into FileInfo, and the helpers below index those keys directly, so
            // it must run before any of them.
            if (payload == null || !ValidatePayload(payload))
            {
                // Invalid payload
                return result;
            }

            // flag to store status
            bool isSuccess = false;

            // An operation value with no case here leaves isSuccess false. Each helper is awaited
            // synchronously through GetAwaiter().GetResult(), so the calling thread is blocked
            // until the file work completes.
            switch (payload.Operation)
            {
                case FileOperations.Copy:
                    // Copy and Move can index both target keys because validation rejects payloads
                    // missing either of them.
                    isSuccess = CopyFileAsync(payload).GetAwaiter().GetResult();
                    break;

                case FileOperations.Move:
                    isSuccess = MoveFileAsync(payload).GetAwaiter().GetResult();
                    break;

                case FileOperations.Extract:
                    // Extract may arrive without TargetName or TargetDir, since validation
                    // defaults them to the source's FileName and FileDir.
                    isSuccess = ExtractFileAsync(payload).GetAwaiter().GetResult();
                    break;

                case FileOperations.DeleteFile:
                    isSuccess = DeleteFileAsync(payload).GetAwaiter().GetResult();
                    break;

                case FileOperations.DeleteFolder:
                    isSuccess = DeleteFolderAsync(payload).GetAwaiter().GetResult();
                    break;
            }

            result.IsSuccess = isSuccess;

            return result;
        }

        /// <summary>
        /// Copies file from source location to destination location
        /// </summary>
        /// <param name="payload">File details</param>
        /// <returns>Status of copy operation</returns>
        private static async Task<bool> CopyFileAsync(FileOperationsPayload payload)
        {
            // Any failure, such as a path that cannot be resolved or an access error, lands in the
            // catch and yields false, so callers see one outcome for every cause.
            try
            {
                // file details
                string fileName = payload.FileInfo["FileName"];
                string fileDir = payload.FileInfo["FileDir"];
                string targetName = payload.FileInfo["TargetName"];
                // The source path is FileDir and FileName joined with Path.Combine; for example
                // FileDir "in" and FileName "a.txt" give "in\a.txt". TargetName lets the copy be
                // renamed on arrival.
                string targetDir = payload.FileInfo["TargetDir"];

                // get target folder
                StorageFolder target = await StorageFolder.GetFolderFromPathAsync(targetDir);

                // get source file
                StorageFile source = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));

                // copy source file to target folder
                StorageFile result = await source.CopyAsync(target, targetName, NameCollisionOption.ReplaceExisting);

                // ReplaceExisting means a file of the same name already in the target folder is
                // overwritten instead of causing a failure; the returned StorageFile is the new
                // copy.
                if (result != null)
                    return true;
                else
                    LoggingServices.Instance.WriteLine<FileOperationsManager>("CopyFileAsync - CopyAsync failed.", LogLevel.ERROR, filters: LogFilters.Console);
            }
            catch (Exception)
            {
                // Logged to the console filter only, without the exception's own text.
                LoggingServices.Instance.WriteLine<FileOperationsManager>("CopyFileAsync - Request Payload error", LogLevel.ERROR, filters: LogFilters.Console);
            }

            return false;
        }

        /// <summary>
        /// Moves file from source location to destination location
        /// </summary>
        /// <param name="payload">File details</param>
        /// <returns>Status of move operation</returns>
        private static async Task<bool> MoveFileAsync(FileOperationsPayload payload)
        {
            try
            {
                // file details
                string fileName = payload.FileInfo["FileName"];
                string fileDir = payload.FileInfo["FileDir"];
                string targetName = payload.FileInfo["TargetName"];
                // Same key set as copy; after a successful move the file no longer exists under
                // FileDir.
                string targetDir = payload.FileInfo["TargetDir"];

                // get target folder
                StorageFolder target = await StorageFolder.GetFolderFromPathAsync(targetDir);

                // get source file
                StorageFile source = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));

                // move source file to target folder
                await source.MoveAsync(target, targetName, NameCollisionOption.ReplaceExisting);

                // MoveAsync returns no file object, so success is confirmed by checking the file
                // system for TargetDir joined with TargetName; with ReplaceExisting, a file
                // already there is overwritten.
                if (File.Exists(Path.Combine(targetDir, targetName)))
                    return true;
                else
                    LoggingServices.Instance.WriteLine<FileOperationsManager>("MoveFileAsync - MoveAsync failed.", LogLevel.ERROR, filters: LogFilters.Console);
            }
            catch (Exception)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("MoveFileAsync - Request Payload error", LogLevel.ERROR, filters: LogFilters.Console);
            }

            return false;
        }

        /// <summary>
        /// Extracts contents of input file to target folder
        /// </summary>
        /// <param name="payload">File details</param>
        /// <returns>Status of extract operation</returns>
        private static async Task<bool> ExtractFileAsync(FileOperationsPayload payload)
        {
            // Starts true and is cleared only in the catch, so any run that finishes without an
            // exception reports success, whatever the inner deletes return.
            bool success = true;

            try
            {
                // file details
                string fileName = payload.FileInfo["FileName"];
                string fileDir = payload.FileInfo["FileDir"];
                string targetName = payload.FileInfo["TargetName"];
                // TargetName and TargetDir are present here because ValidatePayload defaults them
                // for extract requests.
                string targetDir = payload.FileInfo["TargetDir"];

                // if target file already exists and is not the source file, must delete target file first
                if (File.Exists(Path.Combine(targetDir, targetName)) &&
                    !string.Equals(Path.GetFullPath(Path.Combine(targetDir, targetName)), Path.GetFullPath(Path.Combine(fileDir, fileName)), StringComparison.OrdinalIgnoreCase))
                {
                    // The condition compares full paths case-insensitively so that a target equal
                    // to the archive itself is never deleted. For example, with FileName a.zip,
                    // FileDir "in" and no target keys, validation sets the target to "in\a.zip",
                    // both paths match, and this block is skipped.
                    FileOperationsPayload deletePayload = new FileOperationsPayload(FileOperations.DeleteFile).Add("FileName", targetName).Add("FileDir", targetDir);

                    // The inner payload carries only FileName and FileDir, which is all
                    // DeleteFileAsync reads. The extraction that follows writes the archive's
                    // entries under TargetDir; ZipFile.ExtractToDirectory throws if a destination
                    // file already exists, and the catch turns that into false.
                    await DeleteFileAsync(deletePayload);
                }

                // extract target file
                ZipFile.ExtractToDirectory(Path.Combine(fileDir, fileName), targetDir);

                // DeleteSourceFile is always present after validation, holding either the caller's
                // parseable value or False. bool.TryParse ignores letter case, so "True", "true"
                // and "TRUE" all delete the archive.
                if (bool.TryParse(payload.FileInfo["DeleteSourceFile"], out bool status) && status)
                {
                    // delete source file
                    FileOperationsPayload deletePayload = new FileOperationsPayload(FileOperations.DeleteFile).Add("FileName", fileName).Add("FileDir", fileDir);

                    // Runs only once extraction has returned, so an archive whose extraction threw
                    // is kept.
                    await DeleteFileAsync(deletePayload);
                }
            }
            catch (Exception ex)
            {
                // Logged through the ServiceBridge filter with the message and inner exception
                // text, whereas copy and move log to the console.
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.ERROR, filters: LogFilters.ServiceBridge);

                success = false;
            }

            return success;
        }

        /// <summary>
        /// Deletes the specified file
        /// </summary>
        /// <param name="payload">Input file details</param>
        /// <returns>Status of delete operation</returns>
        private static async Task<bool> DeleteFileAsync(FileOperationsPayload payload)
        {
            try
            {
                // file details
                string fileName = payload.FileInfo["FileName"];
                string fileDir = payload.FileInfo["FileDir"];

                // The file is resolved through the storage API first, so a path that does not
                // exist throws and is reported as false.
                StorageFile source = await StorageFile.GetFileFromPathAsync(Path.Combine(fileDir, fileName));

                await source.DeleteAsync();

                // Success is confirmed by asking the file system whether the path is gone; if it
                // still exists, false is returned without a log line.
                if (!File.Exists(Path.Combine(fileDir, fileName)))
                    return true;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.ERROR, filters: LogFilters.ServiceBridge);
            }

            return false;
        }

        /// <summary>
        /// Deletes the specified folder
        /// </summary>
        /// <param name="payload">Input folder details</param>
        /// <returns>Status of delete operation</returns>
        private static async Task<bool> DeleteFolderAsync(FileOperationsPayload payload)
        {
            try
            {
                // file details
                string fileDir = payload.FileInfo["FileDir"];

                // Only FileDir is read; a folder that cannot be resolved throws here and the
                // method returns false.
                StorageFolder source = await StorageFolder.GetFolderFromPathAsync(fileDir);

                await source.DeleteAsync();

                // Same post-check as file deletion, using Directory.Exists on the folder path.
                if (!Directory.Exists(fileDir))
                    return true;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ExtractFileAsync. Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.ERROR, filters: LogFilters.ServiceBridge);
            }

            return false;
        }

        /// <summary>
        /// Checks whether request payload is valid or not
        /// </summary>
        /// <param name="payload">Request payload</param>
        /// <returns>true, if valid else false</returns>
        private static bool ValidatePayload(FileOperationsPayload payload)
        {
            // Besides checking, this mutates payload.FileInfo, and Process depends on that:
            // extract targets and DeleteSourceFile are written here so the helpers can index them
            // unconditionally. Any exception, for example from a null FileInfo, is logged and
            // treated as invalid.
            try
            {
                // first check all values are set properly in given payload

                if (payload.Operation != FileOperations.DeleteFolder)
                {
                    // all file operations require FileName and FileDir
                    if (!payload.FileInfo.ContainsKey("FileName") || !payload.FileInfo.ContainsKey("FileDir") ||
                        string.IsNullOrEmpty(payload.FileInfo["FileName"]) || string.IsNullOrEmpty(payload.FileInfo["FileDir"]))
                    {
                        // Every operation except DeleteFolder needs a non-empty FileName and
                        // FileDir; an empty string counts as missing.
                        return false;
                    }
                }
                else
                {
                    // only delete folder operation needs FileDir
                    if (!payload.FileInfo.ContainsKey("FileDir") || string.IsNullOrEmpty(payload.FileInfo["FileDir"]))
                    {
                        return false;
                    }
                }

                // next verify TargetName and TargetDir
                switch (payload.Operation)
                {
                    case FileOperations.Copy:
                    case FileOperations.Move:
                        // Copy and Move get no defaults: both target keys must be supplied and
                        // non-empty.
                        if (!payload.FileInfo.ContainsKey("TargetName") || !payload.FileInfo.ContainsKey("TargetDir") ||
                            string.IsNullOrEmpty(payload.FileInfo["TargetName"]) || string.IsNullOrEmpty(payload.FileInfo["TargetDir"]))
                        {
                            return false;
                        }
                        break;

                    case FileOperations.Extract:
                        if (!payload.FileInfo.ContainsKey("TargetName") || string.IsNullOrEmpty(payload.FileInfo["TargetName"]))
                        {
                            // An extract with no usable target falls back to the source's own name
                            // and folder, so the archive's contents land beside the archive.
                            payload.FileInfo["TargetName"] = payload.FileInfo["FileName"];
                        }
                        if (!payload.FileInfo.ContainsKey("TargetDir") || string.IsNullOrEmpty(payload.FileInfo["TargetDir"]))
                        {
                            payload.FileInfo["TargetDir"] = payload.FileInfo["FileDir"];
                        }
                        break;

                    case FileOperations.DeleteFile:
                    case FileOperations.DeleteFolder:
                        // not required
                        break;
                }

                // check DeleteSourceFile
                if (!payload.FileInfo.ContainsKey("DeleteSourceFile") || !bool.TryParse(payload.FileInfo["DeleteSourceFile"], out bool status))
                {
                    // Applies to every operation, not only Extract: a missing or unparseable value
                    // such as "yes" is overwritten with "False", so later reads always parse.
                    payload.FileInfo["DeleteSourceFile"] = false.ToString(CultureInfo.InvariantCulture);
                }

                return true;
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<FileOperationsManager>("ValidatePayload - Exception:" + ex.Message + ex.InnerException?.ToString(), LogLevel.ERROR, filters: LogFilters.Console);
            }

            // Reached only after an exception, since failed checks return false earlier.
            return false;
        }
    }
}
