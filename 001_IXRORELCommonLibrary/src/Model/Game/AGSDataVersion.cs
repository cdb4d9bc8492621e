/*
 * Wraps a single string Value, with no parsing or validation.
 */
namespace IXROREL.CommonLibrary.Model.Game
{
    public class AGSDataVersion
    {
        public string Value { get; set; }
    }
}
