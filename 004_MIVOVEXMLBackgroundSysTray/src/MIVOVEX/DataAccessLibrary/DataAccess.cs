/*
 * The tray's local SQLite database (MIVOVEXApp.db in the app's local folder, shared with the UI app
 * and read by the Detection library). Table names come from DBConstants; row classes map to columns
 * of the same names, except AgsGameInfo, whose columns follow the Detection library's schema. All
 * work is done synchronously and handed back as completed Tasks (see IDataAccess).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using IXROREL.CommonLibrary.Constants;
using IXROREL.CommonLibrary.Logging;
using Microsoft.Data.Sqlite;
using MIVOVEX.DataAccessLibrary.Interface;
using MIVOVEX.DataAccessLibrary.Model;

namespace MIVOVEX.DataAccessLibrary
{
    public class DataAccess : IDataAccess
    {
        /// <summary>
        /// The one table name not taken from DBConstants.
        /// </summary>
        private const string CaptureSettingsTableName = "CaptureSettings";
        private readonly string _connectionString;

        static DataAccess()
        {
            // Registers the SQLitePCL native provider. The static constructor runs before the
            // first DataAccess is built, so this precedes any connection.
            SQLitePCL.Batteries.Init();
        }

        public DataAccess() : this(false)
        {
        }

        /// <summary>
        /// Opens (and creates when missing) the database and its tables; with
        /// <paramref name="seedDefaults"/> also stores the preferences the tray reads without ever
        /// writing them (EnableTrayIcon = True) when they are absent.
        /// </summary>
        public DataAccess(bool seedDefaults)
        {
            var dbPath = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, DBConstants.SQLLiteDBName);
            // The constant is used as a connection-string prefix placed directly before the file
            // path.
            _connectionString = DBConstants.SQLLiteDBFileName + dbPath;
            // Run logs any failure and the returned Task is dropped. A database that cannot be
            // opened or created therefore does not stop construction, and later calls fail on
            // their own.
            Run(() =>
            {
                using (var connection = Open())
                {
                    // IF NOT EXISTS leaves an existing table unchanged, so a property added to a
                    // model later gets no column in an existing database.
                    Execute(connection, CreateTableSql<PreferencesTable>(DBConstants.DBPreferencesSettings));
                    Execute(connection, CreateTableSql<HotKeyTable>(DBConstants.DBHotKeySettings));
                    Execute(connection, CreateTableSql<VideoSettingsTable>(DBConstants.DBVideoSettings));
                    Execute(connection, CreateTableSql<UpdateModel>(DBConstants.DBUpdateSetting));
                    Execute(connection, CreateTableSql<CaptureSettingsTable>(CaptureSettingsTableName));
                    // TitleID is the primary key, which makes the INSERT OR REPLACE in
                    // SaveAGSGameInfoAsync overwrite a title's row instead of adding a second one.
                    Execute(connection, $"CREATE TABLE IF NOT EXISTS {DBConstants.DBAgsGameInfo} (TitleID INTEGER NOT NULL PRIMARY KEY, AGSStatus INTEGER NOT NULL, Name TEXT NOT NULL, GameJSON TEXT NOT NULL)");
                    if (seedDefaults)
                    {
                        // Inserts only when no row has this Name, so a value already stored, such
                        // as False, is kept. @Name and @Value are bound from the PreferencesTable
                        // properties.
                        Execute(connection, $"INSERT INTO {DBConstants.DBPreferencesSettings} (Name, Value) SELECT @Name, @Value WHERE NOT EXISTS (SELECT 1 FROM {DBConstants.DBPreferencesSettings} WHERE Name = @Name)",
                            new PreferencesTable { Name = DBConstants.PreferencesEnableTrayIcon, Value = bool.TrueString });
                    }
                }
                return 0;
            });
        }

        /// <summary>
        /// A missing row returns a new object carrying only the Name, never null. Its Id is 0, so a
        /// later Save matches it by Name.
        /// </summary>
        public Task<PreferencesTable> GetPreferencesSettingAsync(string name) =>
            Run(() => Query<PreferencesTable>($"SELECT * FROM {DBConstants.DBPreferencesSettings} WHERE Name = @Name", new { Name = name }).FirstOrDefault() ?? new PreferencesTable { Name = name });

        public Task SavePreferencesAsync(PreferencesTable item) => Run(() => Save(DBConstants.DBPreferencesSettings, item, "Name = @Name"));

        public Task<HotKeyTable> GetHotKeySettingAsync(string name) =>
            Run(() => Query<HotKeyTable>($"SELECT * FROM {DBConstants.DBHotKeySettings} WHERE Name = @Name", new { Name = name }).FirstOrDefault() ?? new HotKeyTable { Name = name });

        public Task SaveHotKeyAsync(HotKeyTable item) => Run(() => Save(DBConstants.DBHotKeySettings, item, "Name = @Name"));

        public Task<List<VideoSettingsTable>> GetAllVideoSettingsAsync() =>
            Run(() => Query<VideoSettingsTable>($"SELECT * FROM {DBConstants.DBVideoSettings}", null));

        /// <summary>
        /// When the model has no positive Id, rows are matched on Type plus NewVersion.
        /// </summary>
        public Task SaveUpdateModelAsync(UpdateModel model) => Run(() => Save(DBConstants.DBUpdateSetting, model, "Type = @Type AND NewVersion = @NewVersion"));

        /// <summary>
        /// -1 means no row exists for this version.
        /// </summary>
        public Task<int> GetUpdateShowNotificationAsync(string newVersion) =>
            Run(() => Query<UpdateModel>($"SELECT * FROM {DBConstants.DBUpdateSetting} WHERE NewVersion = @NewVersion", new { NewVersion = newVersion }).FirstOrDefault()?.ShowNotification ?? -1);

        /// <summary>
        /// Reads every row and filters in memory; a null filter keeps all rows.
        /// </summary>
        public Task<List<CaptureSettingsTable>> GetAllCaptureSettingsAsync(Func<CaptureSettingsTable, bool> filter) =>
            Run(() => Query<CaptureSettingsTable>($"SELECT * FROM {CaptureSettingsTableName}", null).Where(filter ?? (row => true)).ToList());

        public Task<int> SaveAGSGameInfoAsync(AGSGameInfoModel game) => Run(() =>
        {
            using (var connection = Open())
            {
                // @TitleId, @Status, @TitleName and @GameJson are bound from same-named properties
                // of AGSGameInfoModel. Renaming one of those properties leaves its parameter
                // unbound.
                return Execute(connection, $"INSERT OR REPLACE INTO {DBConstants.DBAgsGameInfo} (TitleID, AGSStatus, Name, GameJSON) VALUES (@TitleId, @Status, @TitleName, @GameJson)", game);
            }
        });

        /// <summary>
        /// Runs the work now and returns its result as a completed Task; a failure is logged and
        /// returned as a faulted Task.
        /// </summary>
        private static Task<T> Run<T>(Func<T> work, [CallerMemberName] string caller = null)
        {
            try
            {
                // The work runs at once. The compiler fills caller with the calling member, for
                // example "SavePreferencesAsync", or ".ctor" for the constructor, and that name
                // leads the log line.
                return Task.FromResult(work());
            }
            catch (Exception ex)
            {
                LoggingServices.Instance.WriteLine<DataAccess>($"{caller}. Exception:{ex.Message}{ex.InnerException}", LogLevel.Error);
                return Task.FromException<T>(ex);
            }
        }

        private SqliteConnection Open()
        {
            // A new connection is made per call; the caller's using block disposes it, which
            // closes it.
            var connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// The row columns of a model: every property but Id.
        /// </summary>
        private static PropertyInfo[] Columns(Type type) => type.GetProperties().Where(p => p.Name != "Id").ToArray();

        /// <summary>
        /// string maps to TEXT, float to REAL, and every other type, bool and double included, to
        /// INTEGER. For example, a model with two string properties Name and Value gives "Id
        /// INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Value TEXT".
        /// </summary>
        private static string CreateTableSql<T>(string table) =>
            $"CREATE TABLE IF NOT EXISTS {table} (Id INTEGER PRIMARY KEY AUTOINCREMENT, " +
            string.Join(", ", Columns(typeof(T)).Select(p => p.Name + (p.PropertyType == typeof(string) ? " TEXT" : p.PropertyType == typeof(float) ? " REAL" : " INTEGER"))) + ")";

        /// <summary>
        /// Runs SQL whose @Names are bound to the same-named properties of <paramref name="values"/>.
        /// </summary>
        private static SqliteCommand Command(SqliteConnection connection, string sql, object values)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            // Every public property becomes a parameter, whether the SQL uses it or not. Null
            // property values bind as DBNull, and a null values object binds no parameters.
            foreach (var property in values?.GetType().GetProperties() ?? new PropertyInfo[0])
            {
                command.Parameters.AddWithValue("@" + property.Name, property.GetValue(values) ?? DBNull.Value);
            }
            return command;
        }

        private static int Execute(SqliteConnection connection, string sql, object values = null)
        {
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        private List<T> Query<T>(string sql, object values) where T : new()
        {
            var rows = new List<T>();
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are matched to properties by exact name. A column with no such
                        // property, or a NULL value, leaves the property at its default.
                        var property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && !reader.IsDBNull(i))
                        {
                            // SQLite returns integers as long and text as string, and ChangeType
                            // converts them, for example 5L to int 5 or "True" to bool. A value
                            // out of range throws, and Run logs it.
                            property.SetValue(row, Convert.ChangeType(reader.GetValue(i), property.PropertyType, CultureInfo.InvariantCulture));
                        }
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Updates the row with the item's Id (when above 0), else the row matching
        /// <paramref name="keyWhere"/>; inserts when none matched and gives the item the new Id.
        /// </summary>
        private int Save(string table, object item, string keyWhere)
        {
            var columns = Columns(item.GetType());
            var idProperty = item.GetType().GetProperty("Id");
            // A model with no Id property counts as Id 0 and is always matched by keyWhere.
            var id = (int?)idProperty?.GetValue(item) ?? 0;
            using (var connection = Open())
            {
                var assignments = string.Join(", ", columns.Select(p => $"{p.Name} = @{p.Name}"));
                // With Id 3 this becomes "UPDATE t SET ... WHERE Id = @Id". With Id 0 it uses
                // keyWhere, which updates every row that matches.
                int count = Execute(connection, $"UPDATE {table} SET {assignments} WHERE " + (id > 0 ? "Id = @Id" : keyWhere), item);
                if (count == 0)
                {
                    // Reached only when nothing was updated. last_insert_rowid reports this
                    // connection's last insert, so it is read on the same connection. The new Id
                    // is written back so a second Save of the item updates by Id.
                    count = Execute(connection, $"INSERT INTO {table} ({string.Join(", ", columns.Select(p => p.Name))}) VALUES ({string.Join(", ", columns.Select(p => "@" + p.Name))})", item);
                    using (var command = Command(connection, "SELECT last_insert_rowid()", null))
                    {
                        idProperty?.SetValue(item, Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture));
                    }
                }
                // Rows affected by the UPDATE, or by the INSERT when nothing matched.
                return count;
            }
        }
    }
}
