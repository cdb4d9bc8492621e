/*
 * Declares, as static data, the schema that the detection step expects in its local database. It
 * covers three tables, each with its name, its mandatory columns with type and nullability,
 * whether a mismatch is marked fixable, and the return code tied to that table.
 * DetectionRequiredTables gathers these descriptions keyed by table name so they can be looked up
 * by name.
 */
using AGS.CommonLib;
using System.Collections.Generic;

namespace Detection 
{
    /// <summary>
    /// Describes one expected column. The type holds the declared type as text, "INTEGER" or "TEXT"
    /// in these lists, and nullable true means the column may hold NULL.
    /// </summary>
    internal class TableColumnDefinition
    {
        public string name;
        public string type;
        public bool nullable;
    }

    /// <summary>
    /// Bundles a table's expected columns with a fixable flag and the return code used for that
    /// table. In the shown data only AgsGameInfo is marked not fixable.
    /// </summary>
    internal class TableDescription
    {
        public string name;
        public bool fixable;
        public ReturnCode returnCode;

        public List<TableColumnDefinition> mandatoryColumns;
    }

    internal static class DetectionTablesDefinition
    {
        /// <summary>
        /// These names serve both as dictionary keys and as the name field of each description,
        /// which keeps the two identical.
        /// </summary>
        internal static string GAME_INFO_TABLE_NAME = "AgsGameInfo";
        internal static string GAME_AVAILABLE_PROFILE_TABLE_NAME = "AgsGameAvailableProfile";
        internal static string GAME_DETECTION_TABLE_NAME = "AgsGameDetection";

        internal static List<TableColumnDefinition> AgsGameAvailableProfile = new List<TableColumnDefinition>
        {
            new TableColumnDefinition { name = "TitleID", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "ProfileID", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "LocationPath", type = "TEXT", nullable = false}
        };

        /// <summary>
        /// In this table TitleID, DetectionStatus, ActionID and ActionArguments must be non-null,
        /// while ExecutableLocation, StartupParameters and GamesVersion may be NULL.
        /// </summary>
        internal static List<TableColumnDefinition> AgsGameDetecion = new List<TableColumnDefinition>
        {            
            new TableColumnDefinition { name = "TitleID", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "DetectionStatus", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "ActionID", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "ActionArguments", type = "TEXT", nullable = false},
            new TableColumnDefinition { name = "ExecutableLocation", type = "TEXT", nullable = true},
            new TableColumnDefinition { name = "StartupParameters", type = "TEXT", nullable = true},
            new TableColumnDefinition { name = "GamesVersion", type = "TEXT", nullable = true},
        };

        internal static List<TableColumnDefinition> AgsGameInfo = new List<TableColumnDefinition>
        {
            new TableColumnDefinition { name = "TitleID", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "AGSStatus", type = "INTEGER", nullable = false},
            new TableColumnDefinition { name = "Name", type = "TEXT", nullable = false},
            new TableColumnDefinition { name = "GameJSON", type = "TEXT", nullable = false}
        };

        /// <summary>
        /// Static field initializers run in textual order, so the name fields and column lists must
        /// stay above this dictionary. If they were moved below it, they would still be null when
        /// it is built, and the dictionary would throw on a null key.
        /// </summary>
        internal static Dictionary<string, TableDescription> DetectionRequiredTables = new Dictionary<string, TableDescription>
        {
            { GAME_INFO_TABLE_NAME, new TableDescription
                {
                    name = GAME_INFO_TABLE_NAME,
                    fixable = false,
                    mandatoryColumns = AgsGameInfo,
                    returnCode = ReturnCode.ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_INFO
                }
            },
            { GAME_AVAILABLE_PROFILE_TABLE_NAME, new TableDescription
                {
                    name = GAME_AVAILABLE_PROFILE_TABLE_NAME,
                    fixable = true,
                    mandatoryColumns = AgsGameAvailableProfile,
                    returnCode = ReturnCode.ERR_LOCAL_DATABASE_SCHEME_GAME_AVAILABLE_PROFILE
                }
            },
            { GAME_DETECTION_TABLE_NAME, new TableDescription
                {
                    name = GAME_DETECTION_TABLE_NAME,
                    fixable = true,
                    mandatoryColumns = AgsGameDetecion,
                    returnCode = ReturnCode.ERR_LOCAL_DATABASE_SCHEME_AGS_GAME_DETECTION
                }
            },
        };
    }
}
