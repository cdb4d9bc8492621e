// Stand-in for Windows.Devices.Sensors.LightSensor (an ambient light sensor device): these machines
// have none, so GetDefault gives null, as Windows does without a sensor.
namespace Windows.Devices.Sensors
{
    public sealed class LightSensor
    {
        private LightSensor() { }

        public static LightSensor GetDefault() => null;
    }
}
