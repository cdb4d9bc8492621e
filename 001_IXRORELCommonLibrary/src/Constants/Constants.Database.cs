namespace IXROREL.CommonLibrary.Constants
{
	public static partial class Constants
	{
		/// <summary>
		/// Names of the tray's preference rows.
		/// </summary>
		public static class Database
		{
			public static class HotKeys
			{
				/// <summary>
				/// The name the tray reads and writes ("True"/"False").
				/// </summary>
				public const string EnableHotKeys = "EnableHotKeys";
			}

			public static class VideoSettings
			{
				public const string EnableACE = DBConstants.EnableACE;
				public const string EnableSTE = DBConstants.EnableSTE;
			}
		}
	}
}
