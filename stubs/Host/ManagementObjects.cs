// Stand-in for WMI, the Windows management service behind System.Management (Mono's
// System.Management throws for every query), with only the members the tray's
// PlatformInformation calls. "SELECT * FROM <class>" yields the instances listed for that class
// in the "wmi" section of system.json beside this file (or the file SIM_SYSTEM_JSON names); a
// class the file lacks yields none. Whole numbers read as UInt64, as WMI's uint64 properties do;
// a property an instance lacks reads as null.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using PellaRel.ZALSAREL.CoreLibrary.SystemInformation;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string className;

        public ManagementObjectSearcher(string query)
        {
            className = Regex.Match(query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
        }

        public ManagementObjectCollection Get()
        {
            var instances = SystemVersions.Load()?["wmi"]?[className] as JArray ?? new JArray();
            return new ManagementObjectCollection(instances.Select(instance => new ManagementObject((JObject)instance)).ToList());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            this.instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return instances.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly JObject properties;

        internal ManagementBaseObject(JObject properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            var value = properties[propertyName] as JValue;
            return value?.Type == JTokenType.Integer ? value.ToObject<ulong>() : value?.Value;
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(JObject properties) : base(properties)
        {
        }
    }
}
