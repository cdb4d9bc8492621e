using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MIVOVEX.DataAccessLibrary.Model;

namespace MIVOVEX.DataAccessLibrary.Interface
{
    /// <summary>
    /// The tray's view of the local database. Every Task is already complete when returned, so a
    /// caller blocking on the window thread cannot deadlock.
    /// </summary>
    public interface IDataAccess
    {
        /// <summary>The named preference; Id is 0 when none is stored.</summary>
        Task<PreferencesTable> GetPreferencesSettingAsync(string name);

        /// <summary>Updates the row with the item's Id, else the row with its Name, else inserts.</summary>
        Task SavePreferencesAsync(PreferencesTable item);

        /// <summary>The named hotkey row, never null; Id is 0 when none is stored.</summary>
        Task<HotKeyTable> GetHotKeySettingAsync(string name);

        /// <summary>Updates the row with the item's Id, else the row with its Name, else inserts.</summary>
        Task SaveHotKeyAsync(HotKeyTable item);

        Task<List<VideoSettingsTable>> GetAllVideoSettingsAsync();

        /// <summary>Updates the row with the model's Type and NewVersion, else inserts.</summary>
        Task SaveUpdateModelAsync(UpdateModel model);

        /// <summary>ShowNotification of the update row whose NewVersion is given; -1 when none.</summary>
        Task<int> GetUpdateShowNotificationAsync(string newVersion);

        /// <summary>Capture rows matching <paramref name="filter"/>, or all rows when it is null.</summary>
        Task<List<CaptureSettingsTable>> GetAllCaptureSettingsAsync(Func<CaptureSettingsTable, bool> filter);

        /// <summary>Stores the game under its TitleId (replacing it); returns the rows written.</summary>
        Task<int> SaveAGSGameInfoAsync(AGSGameInfoModel game);
    }
}
