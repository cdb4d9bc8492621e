/*
 * Declares an internal class whose only member is an empty public constructor.
 */
namespace IXROREL.CommonLibrary.Config
{
	internal class ConfigSchemaLoader
	{
		public ConfigSchemaLoader()
		{
		}
	}
}
