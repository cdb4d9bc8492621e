/*
 * Carries a file operation and its named string arguments, built in a chain such as new
 * FileOperationsPayload(op).Add(key, value).Add(key2, value2); the result payload reports only
 * success or failure.
 */
using System;
using System.Collections.Generic;

namespace IXROREL.CommonLibrary.Model.Bridge
{
  /// <summary>
  /// A file operation and its arguments (FileName, FileDir, TargetName, TargetDir,
  /// DeleteSourceFile).
  /// </summary>
  [Serializable]
  public class FileOperationsPayload
  {
    public FileOperations Operation { get; set; }
    public Dictionary<string, string> FileInfo { get; set; } = new Dictionary<string, string>();

    public FileOperationsPayload()
    {
    }

    public FileOperationsPayload(FileOperations operation)
    {
      Operation = operation;
    }

    public FileOperationsPayload Add(string key, string value)
    {
      // Indexer assignment replaces an existing key rather than throwing, so the last Add for a
      // key wins.
      FileInfo[key] = value;
      return this;
    }
  }

  [Serializable]
  public class FileOperationsResultPayload
  {
    public bool IsSuccess { get; set; }
  }
}
