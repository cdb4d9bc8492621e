/*
 * Finds an executable under a folder tree by file name, where the name may list several
 * comma-separated candidates. The recursive search runs synchronously, and its result is wrapped
 * in a completed task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Logging;

namespace MIVOVEX.ML.BackgroundSysTray.RequestHandlers
{
	public class GameHandler
	{
		public async Task<string> GetExePath(string strDirPath, string strFileName)
		{
			if (strFileName == null)
			{
				LoggingServices.Instance.WriteLine<Task<string>>("GetExePath. Null", LogLevel.ERROR);
				throw new ArgumentNullException("strFileName");
			}

			string exePath = null;

			// Sometimes the file name in the json is stored as exename1.exe, exename2.exe 
			// In this case - we look for all 
			string[] strArr = strFileName.Split(',');
			if (strArr == null || !strArr.Any())
			{
				return null;
			}
			// Each trimmed name is used as a Directory.GetFiles search pattern, so wildcards work.
			// For "a.exe, b.exe", every match of both names is logged and the last one found is
			// returned, or null if there is none.
			foreach (string strFile in strArr)
			{
				// Searching all subfolders skips folders that cannot be read.
				string[] exePathList = GetFilesInReadableFolders(strDirPath, strFile.Trim());
				foreach (var item in exePathList)
				{
					exePath = item;
					LoggingServices.Instance.WriteLine<GameHandler>("Exe full path: " + item, LogLevel.INFO);
				}
			}

			return await Task.FromResult<string>(exePath);
		}

		private static string[] GetFilesInReadableFolders(string strDirPath, string strPattern)
		{
			List<string> files = new List<string>();
			try
			{
				// An unreadable folder ends the search in that folder only and keeps the files
				// already collected. Other errors, such as a missing folder, reach the caller.
				files.AddRange(Directory.GetFiles(strDirPath, strPattern));
				foreach (string subDir in Directory.GetDirectories(strDirPath))
				{
					files.AddRange(GetFilesInReadableFolders(subDir, strPattern));
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			return files.ToArray();
		}
	}
}
