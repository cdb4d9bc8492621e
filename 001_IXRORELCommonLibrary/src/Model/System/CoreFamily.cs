/*
 * Graphics core generations, numbered upward from Undefined as 0.
 */
namespace IXROREL.CommonLibrary.Model.System
{
  public enum CoreFamily
  {
    Undefined = 0,
    GEN9LP,
    GEN9HP,
    GEN11,
    Gen12,
    Gen9,
  }
}
