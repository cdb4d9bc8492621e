/*
 * Returns the raw manufacturer customization values for EnableSTE and EnableACE, with no checks or
 * defaults beyond what RegistryService gives.
 */
namespace MIVOVEX.ML.BackgroundSysTray.Customization
{
    class VideoCustomization
    {
        public static int EnableSTEValueInRegistry()
        {
            int retValue = 0;
            retValue = RegistryService.GetOEMCustomizationValue("EnableSTE");
            return retValue;
        }

        public static int EnableACEValueInRegistry()
        {
            int retValue = 0;
            retValue = RegistryService.GetOEMCustomizationValue("EnableACE");
            return retValue;
        }
    }
}
