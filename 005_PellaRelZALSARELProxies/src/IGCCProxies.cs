namespace PellaRel.ZALSAREL.Proxies
{
    using System.Diagnostics;
    using System.ServiceModel;
    using Microsoft.Win32;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="IIGCC")]
    public interface IIGCC
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingInt", ReplyAction="http://tempuri.org/IPing/PingIntResponse")]
        int PingInt(int n1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingInt", ReplyAction="http://tempuri.org/IPing/PingIntResponse")]
        System.Threading.Tasks.Task<int> PingIntAsync(int n1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingDouble", ReplyAction="http://tempuri.org/IPing/PingDoubleResponse")]
        double PingDouble(double n1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingDouble", ReplyAction="http://tempuri.org/IPing/PingDoubleResponse")]
        System.Threading.Tasks.Task<double> PingDoubleAsync(double n1);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingStr", ReplyAction="http://tempuri.org/IPing/PingStrResponse")]
        string PingStr(string str);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPing/PingStr", ReplyAction="http://tempuri.org/IPing/PingStrResponse")]
        System.Threading.Tasks.Task<string> PingStrAsync(string str);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/DeleteD3DDriverProfile", ReplyAction="http://tempuri.org/ID3DService/DeleteD3DDriverProfileResponse")]
        string DeleteD3DDriverProfile(string strProfileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/DeleteD3DDriverProfile", ReplyAction="http://tempuri.org/ID3DService/DeleteD3DDriverProfileResponse")]
        System.Threading.Tasks.Task<string> DeleteD3DDriverProfileAsync(string strProfileName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/GetD3DSettings", ReplyAction="http://tempuri.org/ID3DService/GetD3DSettingsResponse")]
        string GetD3DSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/GetD3DSettings", ReplyAction="http://tempuri.org/ID3DService/GetD3DSettingsResponse")]
        System.Threading.Tasks.Task<string> GetD3DSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/SetD3DSettings", ReplyAction="http://tempuri.org/ID3DService/SetD3DSettingsResponse")]
        string SetD3DSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ID3DService/SetD3DSettings", ReplyAction="http://tempuri.org/ID3DService/SetD3DSettingsResponse")]
        System.Threading.Tasks.Task<string> SetD3DSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDSAService/GetDriverUpdateData", ReplyAction="http://tempuri.org/IDSAService/GetDriverUpdateDataResponse")]
        string GetDriverUpdateData(string inputPayload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDSAService/GetDriverUpdateData", ReplyAction="http://tempuri.org/IDSAService/GetDriverUpdateDataResponse")]
        System.Threading.Tasks.Task<string> GetDriverUpdateDataAsync(string inputPayload);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistryService/GetRegDriverInfo", ReplyAction="http://tempuri.org/IRegistryService/GetRegDriverInfoResponse")]
        int GetRegDriverInfo(string strKeyValue, Microsoft.Win32.RegistryValueKind valueKind);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IRegistryService/GetRegDriverInfo", ReplyAction="http://tempuri.org/IRegistryService/GetRegDriverInfoResponse")]
        System.Threading.Tasks.Task<int> GetRegDriverInfoAsync(string strKeyValue, Microsoft.Win32.RegistryValueKind valueKind);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDisplayService/GetDisplaySettings", ReplyAction="http://tempuri.org/IDisplayService/GetDisplaySettingsResponse")]
        string GetDisplaySettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDisplayService/GetDisplaySettings", ReplyAction="http://tempuri.org/IDisplayService/GetDisplaySettingsResponse")]
        System.Threading.Tasks.Task<string> GetDisplaySettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDisplayService/SetDisplaySettings", ReplyAction="http://tempuri.org/IDisplayService/SetDisplaySettingsResponse")]
        string SetDisplaySettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDisplayService/SetDisplaySettings", ReplyAction="http://tempuri.org/IDisplayService/SetDisplaySettingsResponse")]
        System.Threading.Tasks.Task<string> SetDisplaySettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemService/GetSystemSettings", ReplyAction="http://tempuri.org/ISystemService/GetSystemSettingsResponse")]
        string GetSystemSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemService/GetSystemSettings", ReplyAction="http://tempuri.org/ISystemService/GetSystemSettingsResponse")]
        System.Threading.Tasks.Task<string> GetSystemSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemService/SetSystemSettings", ReplyAction="http://tempuri.org/ISystemService/SetSystemSettingsResponse")]
        string SetSystemSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemService/SetSystemSettings", ReplyAction="http://tempuri.org/ISystemService/SetSystemSettingsResponse")]
        System.Threading.Tasks.Task<string> SetSystemSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/GetPowerSettings", ReplyAction="http://tempuri.org/IPowerService/GetPowerSettingsResponse")]
        string GetPowerSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/GetPowerSettings", ReplyAction="http://tempuri.org/IPowerService/GetPowerSettingsResponse")]
        System.Threading.Tasks.Task<string> GetPowerSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/SetPowerSettings", ReplyAction="http://tempuri.org/IPowerService/SetPowerSettingsResponse")]
        string SetPowerSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IPowerService/SetPowerSettings", ReplyAction="http://tempuri.org/IPowerService/SetPowerSettingsResponse")]
        System.Threading.Tasks.Task<string> SetPowerSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVideoService/GetVideoSettings", ReplyAction="http://tempuri.org/IVideoService/GetVideoSettingsResponse")]
        string GetVideoSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVideoService/GetVideoSettings", ReplyAction="http://tempuri.org/IVideoService/GetVideoSettingsResponse")]
        System.Threading.Tasks.Task<string> GetVideoSettingsAsync(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVideoService/SetVideoSettings", ReplyAction="http://tempuri.org/IVideoService/SetVideoSettingsResponse")]
        string SetVideoSettings(string strGUID, string inputData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IVideoService/SetVideoSettings", ReplyAction="http://tempuri.org/IVideoService/SetVideoSettingsResponse")]
        System.Threading.Tasks.Task<string> SetVideoSettingsAsync(string strGUID, string inputData);
    }
    
    // Each ...Async form runs its sync operation on the thread pool: both share one Action, and
    // Mono's WCF would send and read the Task form as a message of its own.
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IGCCClient : System.ServiceModel.ClientBase<IIGCC>, IIGCC
    {
        
        public IGCCClient()
        {
        }
        
        public IGCCClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
        }
        
        public IGCCClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public IGCCClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
        }
        
        public IGCCClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
        }
        
        public int PingInt(int n1)
        {
            return base.Channel.PingInt(n1);
        }
        
        public System.Threading.Tasks.Task<int> PingIntAsync(int n1)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.PingInt(n1));
        }
        
        public double PingDouble(double n1)
        {
            return base.Channel.PingDouble(n1);
        }
        
        public System.Threading.Tasks.Task<double> PingDoubleAsync(double n1)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.PingDouble(n1));
        }
        
        public string PingStr(string str)
        {
            return base.Channel.PingStr(str);
        }
        
        public System.Threading.Tasks.Task<string> PingStrAsync(string str)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.PingStr(str));
        }
        
        public string DeleteD3DDriverProfile(string strProfileName)
        {
            return base.Channel.DeleteD3DDriverProfile(strProfileName);
        }
        
        public System.Threading.Tasks.Task<string> DeleteD3DDriverProfileAsync(string strProfileName)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.DeleteD3DDriverProfile(strProfileName));
        }
        
        public string GetD3DSettings(string strGUID, string inputData)
        {
            return base.Channel.GetD3DSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> GetD3DSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetD3DSettings(strGUID, inputData));
        }
        
        public string SetD3DSettings(string strGUID, string inputData)
        {
            return base.Channel.SetD3DSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> SetD3DSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SetD3DSettings(strGUID, inputData));
        }
        
        public string GetDriverUpdateData(string inputPayload)
        {
            return base.Channel.GetDriverUpdateData(inputPayload);
        }
        
        public System.Threading.Tasks.Task<string> GetDriverUpdateDataAsync(string inputPayload)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetDriverUpdateData(inputPayload));
        }
        
        public int GetRegDriverInfo(string strKeyValue, Microsoft.Win32.RegistryValueKind valueKind)
        {
            return base.Channel.GetRegDriverInfo(strKeyValue, valueKind);
        }
        
        public System.Threading.Tasks.Task<int> GetRegDriverInfoAsync(string strKeyValue, Microsoft.Win32.RegistryValueKind valueKind)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetRegDriverInfo(strKeyValue, valueKind));
        }
        
        public string GetDisplaySettings(string strGUID, string inputData)
        {
            return base.Channel.GetDisplaySettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> GetDisplaySettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetDisplaySettings(strGUID, inputData));
        }
        
        public string SetDisplaySettings(string strGUID, string inputData)
        {
            return base.Channel.SetDisplaySettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> SetDisplaySettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SetDisplaySettings(strGUID, inputData));
        }
        
        public string GetSystemSettings(string strGUID, string inputData)
        {
            return base.Channel.GetSystemSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> GetSystemSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetSystemSettings(strGUID, inputData));
        }
        
        public string SetSystemSettings(string strGUID, string inputData)
        {
            return base.Channel.SetSystemSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> SetSystemSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SetSystemSettings(strGUID, inputData));
        }
        
        public string GetPowerSettings(string strGUID, string inputData)
        {
            return base.Channel.GetPowerSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> GetPowerSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetPowerSettings(strGUID, inputData));
        }
        
        public string SetPowerSettings(string strGUID, string inputData)
        {
            return base.Channel.SetPowerSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> SetPowerSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SetPowerSettings(strGUID, inputData));
        }
        
        public string GetVideoSettings(string strGUID, string inputData)
        {
            return base.Channel.GetVideoSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> GetVideoSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.GetVideoSettings(strGUID, inputData));
        }
        
        public string SetVideoSettings(string strGUID, string inputData)
        {
            return base.Channel.SetVideoSettings(strGUID, inputData);
        }
        
        public System.Threading.Tasks.Task<string> SetVideoSettingsAsync(string strGUID, string inputData)
        {
            return System.Threading.Tasks.Task.Run(() => base.Channel.SetVideoSettings(strGUID, inputData));
        }
    }
}
