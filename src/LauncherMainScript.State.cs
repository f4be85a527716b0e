public partial class LauncherMainScript
{
    /// <summary>
    /// These are the launcher's states. LauncherUINoticePage sets NOTICE while a notice is shown.
    /// </summary>
    public enum GAME_STATE
    {
        NONE,
        PORTOPEN,
        BOOTNETWORKCHK,
        BOOT,
        PRODUCT,
        WARNING,
        COMMANDPOST,
        MASTERCOMMAND,
        SETTING,
        SENSORCHECK,
        NOTICE,
        RUNAPP,
        WAITING,
        END
    }
}
