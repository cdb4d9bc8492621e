namespace PellaRel.ZALSAREL.CoreLibrary.SystemInformation.Svc.Model
{
    /// <summary>
    /// System settings input of the background service: where the tray's database file lives.
    /// </summary>
    public class SystemSvcInputData
    {
        public string DBPath { get; set; }
    }
}
