/*
 * Three supervision states, Backup, Update and Restore, numbered 0 to 2.
 */
namespace supervisionUI.IMobileDevice
{
    public enum SupervisionStatus
    {
        Backup,
        Update,
        Restore
    }
}
