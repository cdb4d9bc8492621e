/*
 * Returns the raw manufacturer customization value for EnableHotKeys, with no checks or defaults
 * beyond what RegistryService gives.
 */
namespace MIVOVEX.ML.BackgroundSysTray.Customization
{
    class SystemCustomization
    {
        public static int EnableHotKeysValueInRegistry()
        {
            int retValue = 0;
            retValue = RegistryService.GetOEMCustomizationValue("EnableHotKeys");
            return retValue;
        }
    }
}
