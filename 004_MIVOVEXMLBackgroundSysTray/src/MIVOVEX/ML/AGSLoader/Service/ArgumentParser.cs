using System.Collections.Generic;

namespace MIVOVEX.ML.AGSLoader.Service
{
	public class ArgumentParser
	{
		public ArgumentParser(string[] args)
		{
			if (args == null)
			{
				Logger.Error($"Null parameters");
				return;
			}

			// Accepts 3 to 6 arguments: database location, library path, method name, then up to
			// three arguments for that method.
			if (args.Length < 3 || args.Length >= 7)
			{
				Logger.Error($"Incorrect number of parameters ({args.Length})");
				return;
			}

			DBLocation = args[0];
			WrapperDllLocationPath = args[1];
			MethodToCall = args[2];
			// Parsed is set before WrapperArg is built, so callers must not assume WrapperArg
			// exists unless Parsed is true.
			Parsed = true;

			// Always non-null after a successful parse; stays empty when exactly three arguments
			// are given.
			WrapperArg = new List<string>();
			if (args.Length < 4)
				return;

			// Arguments from index 3 onward are kept in order as strings; conversion to the target
			// parameter types happens later.
			for (int i = 3; i < args.Length; i++)
			{
				WrapperArg.Add(args[i]);
			}
			Parsed = true;
		}

		/// <summary>
		/// Returns path to DB location
		/// </summary>
		public string DBLocation { get; }

		/// <summary>
		/// Returns DLL path.
		/// </summary>
		public string WrapperDllLocationPath { get; }

		/// <summary>
		/// Returns method to invoke
		/// </summary>
		public string MethodToCall { get; }

		/// <summary>
		/// Returns wrapper arguments
		/// </summary>
		public List<string> WrapperArg { get; set; }
		public List<int> WrapperIntArgs { get; set; }

		/// <summary>
		/// Returns true if parsing was a success. This property has to be checked before every use it.
		/// </summary>
		public bool Parsed { get; }
	}
}
