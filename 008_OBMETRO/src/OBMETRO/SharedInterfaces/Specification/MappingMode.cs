/*
 * Names a mapping direction between internal and external, with confirm variants; the default is
 * None.
 */
namespace OBMETRO.SharedInterfaces.Specification
{
    public enum MappingMode
    {
        None,
        InternalToExternal,
        ExternalToInternal,
        InternalToExternalConfirm,
        ExternalToInternalConfirm
    }
}
