namespace IXROREL.CommonLibrary.Model.Bridge
{
}
