/*
 * Holds shared fixed values: registry type codes and key paths, remote and support addresses,
 * local file and folder names, package asset paths, profile caps, mutex and pipe names,
 * game-service endpoints and format templates, and language tags. Three static classes group them.
 * Most members are const, which the compiler copies into each referencing assembly, so a changed
 * value reaches other assemblies only after they are rebuilt. The static readonly members are read
 * at run time and initialize in declaration order. LanguageMapping, the one table with behaviour,
 * folds many culture tags onto fewer targets.
 */
namespace IXROREL.CommonLibrary.Constants
{

	public static partial class Constants
	{
		/// <summary>
		/// These equal the Win32 registry value type codes of the same names, REG_NONE 0 through
		/// REG_DWORD 4, so they compare directly with the type a registry query reports.
		/// </summary>
		public const int REG_NONE = 0;
		public const int REG_SZ = 1;
		public const int REG_EXPAND_SZ = 2;
		public const int REG_BINARY = 3;
		public const int REG_DWORD = 4;

		/// <summary>
		/// One remote data set in three forms: the JSON, a zip of it and a timestamp text file; the
		/// three local file names below each equal the last path segment of the matching address.
		/// </summary>
		public const string MasterPromotionJSONUrl = "https://gameplay.example/netstorage/IntelMarketingMaterial.json";
		public const string MasterPromotionJSONZipUrl = "https://gameplay.example/netstorage/IntelMarketingMaterial.zip";
		public const string MasterPromotionTimestampTxtUrl = "https://gameplay.example/netstorage/IntelMarketingMaterialTimestamp.txt";

		public const string MasterPromotionJSON = "IntelMarketingMaterial.json";
		public const string MasterPromotionJSONZip = "IntelMarketingMaterial.zip";
		public const string MasterPromotionTimestamp = "IntelMarketingMaterialTimestamp.txt";

		public const string GamePlayPromotionTitleId = "1";

		public const string SupportOpenControlPanelURL = "https://support.example/content/www/us/en/support/articles/000005596/graphics-drivers.htm";
		public const string SupportDisableTrayIconURL = "https://support.example/content/www/us/en/support/articles/000005637/graphics-drivers.htm";
		public const string SupportUseIntelGraphicsProfileURL = "https://support.example/content/www/us/en/support/articles/000005857/graphics-drivers.htm";

		public const string CaptchaBitmapFilename = "captcha.bmp";
		public const string SupportFAQURL = "http://support.example/support/go/gfx/wb.htm?=IGCC";
		public const string SupportDriverDownloadURL = "http://support.example/support/go/gfx/dl.htm?=IGCC";
		public const string SupportIntelCommunityURL = "http://support.example/support/go/gfx/sc.htm?=IGCC";
		public const string SupportGraphicsKnowledgeBaseURL = "http://support.example/support/go/gfx/kb.htm?=IGCC";
		public const string SupportContactIntelSupportURL = "http://support.example/support/go/gfx/em.htm?=IGCC";

		public const string OverWolf_Intel_URL = "http://bit.ly/2V08uf7";

		/// <summary>
		/// The key path goes through WOW6432Node, the registry view where 32-bit programs' keys
		/// appear on 64-bit Windows; the trailing backslash lets a further name be appended by
		/// plain concatenation.
		/// </summary>
		public const string Overwolf_RegFolder = @"SOFTWARE\WOW6432Node\Overwolf\";
		public const string Overwolf_RegKey = "InstallFolder";
		public const string Overwolf_EXEName = "OverwolfLauncher.exe";

		/// <summary>
		/// ms-settings: URIs, which Windows resolves to pages of its Settings app when launched
		/// through the protocol handler.
		/// </summary>
		public const string ControlPanelDisplay = "ms-settings:display";
		public const string ControlPanelGFXSettings = "ms-settings:display-advancedgraphics";
		public const string ControlPanelPower = "ms-settings:powersleep";
		public const string ControlPanelVideoPlayback = "ms-settings:videoplayback";
		public const string ControlPanelAbout = "ms-settings:about";
		public const string ControlPanelAppsFeature = "ms-settings:appsfeatures";
		public const string ControlPanelSignInOptions = "ms-settings:signinoptions";

		/// <summary>
		/// Root paths carry no hive and end in a backslash, so a subkey name is appended by
		/// concatenation: CUI_ROOT_REGKEY + REG_SUBKEY_MEDIA names the same key as
		/// REG_SUBKEY_MEDIAKEYS, since registry names ignore case.
		/// </summary>
		public const string MIVOVEX_ROOT_REGKEY = @"Software\Intel\Display\MIVOVEX\";
		public const string REG_SUBKEY_HOTKEY = "HotKey";
		public const string CUI_ROOT_REGKEY = @"Software\Intel\Display\igfxcui\";
		public const string REG_SUBKEY_MEDIA = "MediaKeys";
		public const string REG_SUBKEY_D3D = "3D";
		public const string REG_SUBKEY_DPP = "DPP";
		public const string REG_SUBKEY_MISC = "MISC";
		public const string REG_SUBKEY_IGFXCFG = "igfxcfg";
		public const string REG_SUBKEY_INST = "Inst";
		public const string REG_SUBKEY_INST_PATH = "InstPath";
		public const string REG_SUBKEY_DRV_PATH = "DriverStorePathForMDF";
		public const string REG_SUBKEY_VERSION = "Version";
		public const string REG_SUBKEY_D3D_GLOBAL = "Global";
		public const string REG_SUBKEY_SHOW_GAMING = "ShowGaming";
		/// <summary>
		/// REG_SUBKEY_DisableRotation and REG_SUBKEY_DISABLE_ROTATION hold the same text, so either
		/// name reaches the same registry entry as long as both are changed together.
		/// </summary>
		public const string REG_SUBKEY_DisableRotation = "DisableRotation";
		public const string REG_SUBKEY_DISABLEPSRINAC = "PSRDisableInAC";
		public const string REG_SUBKEY_ENABLESTE = "EnableSTE";
		public const string REG_SUBKEY_ENABLEACE = "EnableACE";
		public const string REG_SUBKEY_DISABLE_ROTATION = "DisableRotation";
		public const string REG_SUBKEY_IGNOREIGCCMEDIASTARTUP = "IgnoreIGCCMediaStartup";

		/// <summary>
		/// Unlike the root paths above, this path has no trailing backslash, so a separator must be
		/// added before joining a subkey such as REG_SUBKEY_HKR_SVC_DCH.
		/// </summary>
		public const string REG_SUBKEY_HKR_SVC = @"SYSTEM\CurrentControlSet\Services\igfx";
		public const string REG_SUBKEY_HKR_SVC_DCH = "DCHUVen";

		public const string REG_SUBKEY_MEDIAKEYS = @"SOFTWARE\Intel\Display\igfxcui\MediaKeys";
		public const string REG_WIN_VIDEO_SETTINGS = @"Software\Microsoft\Windows\CurrentVersion\VideoSettings";

		public const string MIVOVEX_REG_WIN10XV = @"Software\Microsoft\Windows Media Foundation\Platform\XVP\";
		/// <summary>
		/// Unlike MIVOVEX_REG_WIN10XV, this path starts with a backslash and has no trailing one, so it
		/// cannot be joined to other paths in the same way.
		/// </summary>
		public const string MIVOVEX_REG_WIN10WOW64XVP = @"\Software\Wow6432Node\Microsoft\Windows Media Foundation\Platform\XVP";
		/// <summary>
		/// The fixed DefaultGame asset paths: GAME_PROGRAM_ICON formatted with DefaultGame gives
		/// the same string as DEFAULT_INTEL_PROGRAM_ICON, and likewise for tiles 1 to 3.
		/// </summary>
		public const string DEFAULT_INTEL_PROGRAM_ICON = "ms-appx:///Assets/Content/DefaultGame/program-icon.png";
		public const string DEFAULT_INTEL_PROGRAM_ICON1 = "ms-appx:///Assets/Content/DefaultGame/program-tile-1.png";
		public const string DEFAULT_INTEL_PROGRAM_ICON2 = "ms-appx:///Assets/Content/DefaultGame/program-tile-2.png";
		public const string DEFAULT_INTEL_PROGRAM_ICON3 = "ms-appx:///Assets/Content/DefaultGame/program-tile-3.png";

		/// <summary>
		/// The {0} is one folder name under Assets/Content and is inserted verbatim, so a value
		/// containing a slash adds path levels instead of naming one folder.
		/// </summary>
		public const string GAME_PROGRAM_ICON = "ms-appx:///Assets/Content/{0}/program-icon.png";
		public const string GAME_PROGRAM_ICON1 = "ms-appx:///Assets/Content/{0}/program-tile-1.png";
		public const string GAME_PROGRAM_ICON2 = "ms-appx:///Assets/Content/{0}/program-tile-2.png";
		public const string GAME_PROGRAM_ICON3 = "ms-appx:///Assets/Content/{0}/program-tile-3.png";

		/// <summary>
		/// Four separate caps that each hold 5, so any one category can be changed without touching
		/// the others.
		/// </summary>
		public const int ProgramProfileLimit = 5;
		public const int VideoProfileLimit = 5;
		public const int CaptureProfileLimit = 5;
		public const int DisplayProfileLimit = 5;

		public const string TelemetryDllName = "igdinfo64.dll";

		/// <summary>
		/// Folder names for regular and beta library builds; TitanSDK_RelatedDLLName and its beta
		/// twin start with these same literals, so renaming one here leaves those paths unchanged.
		/// </summary>
		public const string PackageLibPathName = "Libs";
		public const string PackageBetaLibPathName = "BetaLibs";

		public const string AppFirstTimeKey = "AppFirstTimeKey";
		public const string IGCCServiceAvailable = "IGCCServiceAvailable";
		public const string IGCCServiceName = "IGCCService";
		public const string GamePlayTracking = "/?=IGCC";
		public const string DriverUpdate = "Driver";
		public const string NoDSACheck1 = "There was no endpoint listening";
		public const string NoDSACheck2 = "cannot be used for communication because it is in the Faulted state";
		public const string DBKeyMigration = "DBKeyMigration";
		public const string DSALink = "https://support.example/content/www/us/en/support/detect.htm";
		public const string UXSurvey_Mainline_Link = "https://survey.example/jfe/form/SV_MAINLINE_SURVEY_ID";
		public const string UXSurvey_Beta_Link = "https://survey.example/jfe/form/SV_BETA_SURVEY_ID";
		public const string AppSuspendedKey = "AppSuspendedKey";
		// Captures the subsystem id from an upper-cased adapter path such as PCI\VEN_8086&DEV_9A49&SUBSYS_22D817AA.
		public const string SubsystemIdPattern = @"SUBSYS_([0-9A-F]+)";
		public const int DisplayChangeEventDelay = 500;

		public const string TxtFileExtn = ".txt";

		/// <summary>
		/// vulkan-1.dll is the standard file name of the Vulkan loader library.
		/// </summary>
		public const string VulkanDll = "vulkan-1.dll";
		public const string VulkanDll64 = "vulkan-1-64.dll";
		public const string CUIPackageName = "AppUp.IntelGraphicsControlPanel_8j3eq9eme6ctt";

		public const int NONCUI_MAJOR_VERSION_DCH = 3;
		public const int CUI_MAJOR_VERSION_DCH = 2;
		public const int CUI_MAJOR_VERSION_DC = 1;
		public const int CUI_MINOR_VERSION_DCH = 3;
		public const int CUI_BACKEND_VERSION_MAJOR = 0;
		public const int CUI_BACKEND_VERSION_MINOR = 0;
		public const int CUI_MINOR_VERSION_DC = 2;
		/// <summary>
		/// Folder and file names for log and config files. LoggingServices builds its log paths
		/// from identical literals rather than from these constants, so changing a value here does
		/// not move the logs it writes.
		/// </summary>
		public const string IntelPath = "Intel";
		public const string GCCPath = "GCC";
		public const string LogName = "gcc_log_.txt";
		public const string LogNameError = "gcc_log_error_.txt";
		public const string LogNameInfo = "gcc_log_information_.txt";
		public const string ConfigName = "config.json";

		/// <summary>
		/// Each beta name is the regular name with Beta appended, so regular and beta builds open
		/// distinct named mutex and pipe objects.
		/// </summary>
		public const string BSTMutexName = @"IGESystrayExtensionMutex";
		public const string BSTPipeName = @"IGESystrayPipe";
		public const string BSTMutexBetaName = @"IGESystrayExtensionMutexBeta";
		public const string BSTPipeBetaName = @"IGESystrayPipeBeta";

		public const string Space = " ";
		/// <summary>
		/// Holds a non-ASCII registered sign, so the source file's encoding must preserve it.
		/// </summary>
		public const string AppName = "Intel® Graphics Command Center";
		public const int NavViewPaneOpenSize = 1200;
		public const string Click_Yes = "Click_Yes";
		public const string Click_No = "Click_No";
		public const string No_Click = "No_Click";

		/// <summary>
		/// readonly fixes only the reference; any code can still add or remove entries.
		/// List.Contains compares strings case-sensitively, so a candidate must be in the same
		/// upper-case hex form to match.
		/// </summary>
		public static readonly System.Collections.Generic.List<string> ProModeHardwareIds = new System.Collections.Generic.List<string>()
						{
								"56B0",
								"56B1",
            };
		public const string TitanSDK_RelatedDLLName = "Libs\\TitanSDK\\RTGrab.dll";
		public const string TitanSDK_RelatedDLLName_Beta = "BetaLibs\\TitanSDK\\RTGrab.dll";

		public const string FileOperationsFileName = "FileName";
		public const string FileOperationsFileDir = "FileDir";
		public const string FileOperationsTargetName = "TargetName";
		public const string FileOperationsTargetDir = "TargetDir";
		public const string FileOperationsDeleteSourceFile = "DeleteSourceFile";


	}

	/// <summary>
	/// Constants for the game-service side. Members containing {0} or {1} are composite format
	/// templates for string.Format, with arguments inserted verbatim as path or file-name text.
	/// </summary>
	public static class GameConstants
	{
		/// <summary>
		/// Because these are const true, the compiler folds any branch on them in callers, and the
		/// false side cannot run until the value changes and callers are rebuilt.
		/// </summary>
		public const bool EnableIGLOO = true;
		public const bool TestGames = true;

		public const string DATA_PROTECTION_KEY = "DATA_PROTECTION_KEY_PLACEHOLDER";
		public static readonly string[] AGS_Credentials =
		{
			"AGS_CREDENTIAL_1_PLACEHOLDER",
			"AGS_CREDENTIAL_2_PLACEHOLDER"};
		public static readonly string[] AGS3_Credentials =
		{
			"AGS3_CREDENTIAL_1_PLACEHOLDER",
			"AGS3_CREDENTIAL_2_PLACEHOLDER"};
		public const string DLL_HANDSHAKE_TOKEN_KEY = "GCPAGSHANDSHAKETOKENKEY";
		public const string DLL_HANDSHAKE_TOKEN_KEY_1 = "AGSVALUE";
		public const string DLL_HANDSHAKE_TOKEN_KEY_2 = "GCPVALUE";
		/// <summary>
		/// The two standard registry keys where Windows lists installed programs: the native view
		/// and the WOW6432Node view that 32-bit installers write to.
		/// </summary>
		public const string GameUninstallRegPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		public const string GameUninstallRegPathWoW6432 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

		// AGS-specific constants
		public const string AGSApply = "ApplyRecommendedSettings";
		public const string AGSRestore = "RestoreRecommendedSettings";

		public const string AGS_MasterGameFileURL = "https://gameplayapi.example/api/games/getgameinfoes";
		public const string AGS_MasterGamesJSON = "MasterGames.json";
		public const string AGS_MasterGames2JSON = "MasterGames2.json";
		public const string AGS_MasterGames2JSON_Version = "AGSMasterDataVersion.json"; //Note this is the version of the Master Games data not the file version
		public const string AGS_DetectorZip = "Detector.zip";
		public const string AGS_DetectorDLL = "Detector.dll";
		public const string AGS_OfflinePackage = "AgsOfflinePackage.zip";
		public const string AGS_DetectorDLL_Version = "AGSDetectorVersion.json"; //Note this actual file version but not the internal version
		public const string AGS_DebugMasterGamesJSON = "DebugMasterGames.json";
		/// <summary>
		/// Example: string.Format with Constants.GamePlayPromotionTitleId gives 1_Asset.json here
		/// and 1_Version.json with AGS_Game_Version.
		/// </summary>
		public const string ASG_GraphicsAssetsVersions = "{0}_Asset.json"; // {0} = titleId
		public const string AGS_AssetIcon = "program-icon.png";
		/// <summary>
		/// Formatting with 2 gives program-tile-2.png, the file name GAME_PROGRAM_ICON2 points to
		/// inside a game's asset folder.
		/// </summary>
		public const string AGS_AssetTile = "program-tile-{0}.png"; // {0} = version 1-3
		public const string AGS_Game_Version = "{0}_Version.json"; // {0} = titleId

		public const string AGS_PlatformSupportedGamesFileURL = "https://gameplayapi.example/api/games/getagsgames2";
		public const string AGS_GameSettingsFileURL = "https://gameplayapi.example/api/games/getagsgamesettings2";
		public const string AGS_PlatformSupportedGamesJSON = "PlatformSupportedGames.json";
		public const string AGS_GameThumbnailURL = "https://gameplayapi.example/api/games/downloadthumbnail";

		public const string AGS_GameSettingsWebSite = "https://gameplay.example";

		// AGS Telemetry
		public const string AGS_telemetry = "?AGS";

		/// <summary>
		/// Both suffixes start with ?, so each forms a whole query string and fits only a URL that
		/// has none yet; Constants.GamePlayTracking starts with /? instead.
		/// </summary>
		public const string AGS_Gameplay_telemetry = "?AGSView=1";

		public const string SimulationGamesJson = "SimulationGames.json";

		/// <summary>
		/// ProdAGS3Server and AGSServer hold identical text but are separate constants, so each can
		/// be repointed alone.
		/// </summary>
		public const string ProdAGS3Server = "https://gameplayapi.example";
		public const string TestAGS3Server = "http://test-ags-api.example";
		public const string AGSServer = "https://gameplayapi.example";

		// AGS 2.0
		public const string AGS2_GameSettingsFileURL = "https://gameplayapi.example/api/games/getagsgamesettings2/{0}/{1}";

		public const string AGS2_MasterJson = "https://gameplayapi.example/api/games/getdetectiongames";
		public const string AGS2_DetectorPackage = "https://gameplayapi.example/api/games/downloadgamesdetectorzip";
		public const string AGS2_Platform = "https://gameplayapi.example/api/games/getagsgamesextended/{0}";
		public const string AGS2_GetGameGraphicsAssetsVersions = "https://gameplayapi.example/api/games/GetGameGraphicsAssetsVersions/{0}";
		public const string AGS2_DownloadGameGraphicsAsset = "https://gameplayapi.example/api/games/DownloadGameGraphicsAsset/{0}/{1}";
		public const string AGS2_GameDetection_Version = "https://gameplayapi.example/api/games/getAGSConfigurationValue/GamesDetectorVersion";
		public const string AGS2_MasterJson_Version = "https://gameplayapi.example/api/games/getAGSConfigurationValue/AGSDataVersion";
		public const string AGS2_RecommendedSettings_Version = "https://gameplayapi.example/api/games/getAGSConfigurationValue/getagsrecommendedsettingsversion{0}/{1}";

		public const string AGS2_Recommended_Settings_Version = "https://gameplayapi.example/api/recommendedsettings/getversion/{0}/{1}";
	}

	/// <summary>
	/// Language tags are kept in lower case. They are static readonly rather than const, so they
	/// are read at run time and initialize in declaration order.
	/// </summary>
	public static class LocalizationConstants
	{
		/// <summary>
		/// RTL is not a key in LanguageMapping, and neither are ZH_STR, CN_STR, TW_STR or US_STR,
		/// so looking any of them up returns null.
		/// </summary>
		public static readonly string RTL = "RTL";
		public static readonly string EN_STR = "en";
		public static readonly string ENUS_STR = "en-us";

		// mainland spanish
		public static readonly string EU_STR = "eu";
		/// <summary>
		/// Basque and Galician are folded onto es by LanguageMapping.
		/// </summary>
		public static readonly string GL_STR = "gl";
		public static readonly string ES_STR = "es";

		// catelan spanish
		public static readonly string CA_STR = "ca";
		public static readonly string CAES_STR = "ca-es";
		public static readonly string CAESVALENCIA_STR = "ca-es-valencia";

		// norwegian
		public static readonly string NN_STR = "nn";
		public static readonly string NB_STR = "nb";
		public static readonly string NO_STR = "no";

		// arabic
		public static readonly string AR_STR = "ar";
		public static readonly string CS_STR = "cs";
		public static readonly string DA_STR = "da";
		public static readonly string DE_STR = "de";
		public static readonly string DEDE_STR = "de-de";
		public static readonly string EL_STR = "el";
		public static readonly string FI_STR = "fi";
		public static readonly string FR_STR = "fr";
		public static readonly string FRFR_STR = "fr-fr";
		/// <summary>
		/// Holds fr-ca despite the name; LanguageMapping folds it onto fr.
		/// </summary>
		public static readonly string FTCA_STR = "fr-ca";
		public static readonly string HE_STR = "he";
		public static readonly string HR_STR = "hr";
		public static readonly string HU_STR = "hu";
		public static readonly string IT_STR = "it";
		public static readonly string ITIT_STR = "it-it";
		public static readonly string JA_STR = "ja";
		public static readonly string JAJP_STR = "ja-jp";
		public static readonly string KO_STR = "ko";
		public static readonly string KOKR_STR = "ko-kr";
		public static readonly string NL_STR = "nl";
		public static readonly string PL_STR = "pl";
		public static readonly string PLPL_STR = "pl-pl";

		// brazil
		public static readonly string PTBR_STR = "pt-br";
		// portugal
		public static readonly string PT_STR = "pt";
		public static readonly string PTPT_STR = "pt-pt";

		public static readonly string RO_STR = "ro";
		public static readonly string RU_STR = "ru";
		public static readonly string RURU_STR = "ru-ru";
		public static readonly string SK_STR = "sk";
		public static readonly string SL_STR = "sl";
		public static readonly string SV_STR = "sv";
		public static readonly string TH_STR = "th";
		public static readonly string TR_STR = "tr";
		public static readonly string UK_STR = "uk";
		public static readonly string UKUA_STR = "uk-ua";

		//china
		public static readonly string ZHHANS_STR = "zh-hans";
		public static readonly string ZHCN_STR = "zh-cn";
		public static readonly string ZHHANSCN_STR = "zh-hans-cn";
		//singapore
		public static readonly string ZHSH_STR = "zh-sg";
		public static readonly string ZHHANSSH_STR = "zh-hans-sg";
		public static readonly string ZHHANSHK_STR = "zh-hans-hk";

	  //taiwan
		public static readonly string ZHHANT_STR = "zh-hant";
		public static readonly string ZHTW_STR = "zh-tw";
		//hongkong
		public static readonly string ZHHK_STR = "zh-hk";
		//mo
		public static readonly string ZHMO_STR = "zh-mo";

		public static readonly string ZHHANTHK_STR = "zh-hant-hk";
		public static readonly string ZHHANTMO_STR = "zh-hant-mo";

		public static readonly string ZHHANTTW_STR = "zh-hant-tw";

		public static readonly string ZH_STR = "zh";

		public static readonly string CN_STR = "cn";
		public static readonly string TW_STR = "tw";
		public static readonly string US_STR = "us";

		/// <summary>
		/// Maps a culture tag to its target: ca-es-valencia gives es, en gives en-us, pt gives
		/// pt-pt while pt-br stays, zh-hans-hk gives zh-hans but zh-hk gives zh-hant. Hashtable
		/// compares keys case-sensitively by default and its indexer returns null for a missing
		/// key, so callers need lower-case tags and a null check. The initializer calls Add, which
		/// throws on a duplicate or null key, so a repeated entry, or moving this field above the
		/// tags it reads, makes the whole type fail to initialize.
		/// </summary>
		public static readonly System.Collections.Hashtable LanguageMapping = new System.Collections.Hashtable()
		{
			// norwegian
			{NN_STR, NB_STR},
			{NB_STR, NB_STR},
			{NO_STR, NB_STR},

			// spanish
			{ES_STR, ES_STR},
			{CA_STR, ES_STR},
			{CAES_STR, ES_STR},
			{CAESVALENCIA_STR, ES_STR},
			{EU_STR, ES_STR},
			{GL_STR, ES_STR},

			// arabic
			{AR_STR, AR_STR},

			// chinese
			{ZHHANS_STR, ZHHANS_STR},
			{ZHCN_STR, ZHHANS_STR},
			{ZHHANSCN_STR, ZHHANS_STR},
			{ZHSH_STR, ZHHANS_STR},
			{ZHHANSSH_STR, ZHHANS_STR},
			{ZHHANSHK_STR, ZHHANS_STR},

			{ZHHANT_STR, ZHHANT_STR},
			{ZHTW_STR, ZHHANT_STR},
			{ZHHK_STR, ZHHANT_STR},
			{ZHMO_STR, ZHHANT_STR},
			{ZHHANTHK_STR, ZHHANT_STR},
			{ZHHANTMO_STR, ZHHANT_STR},
			{ZHHANTTW_STR, ZHHANT_STR},

			// others
			{CS_STR, CS_STR},
			{DA_STR, DA_STR},
			{EN_STR, ENUS_STR},
			{ENUS_STR, ENUS_STR},
			{DE_STR, DE_STR},
			{DEDE_STR, DE_STR},
			{EL_STR, EL_STR},
			{FI_STR, FI_STR},
			{FR_STR, FR_STR},
			{FRFR_STR, FR_STR},
			{FTCA_STR, FR_STR},
			{HE_STR, HE_STR},
			{HR_STR, HR_STR},
			{HU_STR, HU_STR},
			{IT_STR, IT_STR},
			{ITIT_STR, IT_STR},
			{JA_STR, JA_STR},
			{JAJP_STR, JA_STR},
			{KO_STR, KO_STR},
			{KOKR_STR, KO_STR},
			{NL_STR, NL_STR},
			{PL_STR, PL_STR},
			{PLPL_STR, PL_STR},
			{PTBR_STR, PTBR_STR},
			{PTPT_STR, PTPT_STR},
			{PT_STR, PTPT_STR},
			{RO_STR, RO_STR},
			{RU_STR, RU_STR},
			{RURU_STR, RU_STR},
			{SK_STR, SK_STR},
			{SL_STR, SL_STR},
			{SV_STR, SV_STR},
			{TH_STR, TH_STR},
			{TR_STR, TR_STR},
			{UK_STR, UK_STR},
			{UKUA_STR, UK_STR}

		};
	}
}
