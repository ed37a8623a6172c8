/*
 * Three values, SERVICE, PROCESS and NOT_FOUND, numbered 0 to 2.
 */
namespace supervisionUI.iTunes
{
    internal enum AppleServiceInfo
    {
        SERVICE,
        PROCESS,
        NOT_FOUND
    }
}
