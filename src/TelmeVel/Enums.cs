/*
 * Serializable enumerations for edition types, levels, log levels, page flags, patch results and
 * user levels.
 */
namespace ZalviTo.TelmeVel
{
    using System;

    [Serializable]
    public enum ZenteZaAppEditionType
    {
        Free,
        FreeRegistered,
        Registered,
        Britetix
    }

    [Serializable]
    public enum ZenteZaAppLevels
    {
        NotUsed,
        Level1_Free,
        Level2_Registered,
        Level3_FullVersion,
        Level4_UltimateVersion,
        Level5_TesterVersion,
        Level6_Debugger
    }

    [Serializable]
    public enum ZenteZaLogLevels
    {
        _None,
        Unknown,
        Info,
        InfoRegistry,
        InfoUpdates,
        /// <summary>
        /// Implicit numbering stops here: _None to InfoUpdates are 0 to 4, and the explicit values
        /// 20 to 90 follow, so numeric order still matches declaration order.
        /// </summary>
        InfoUser = 20,
        Error = 50,
        ErrorSended = 60,
        Warning = 70,
        Exception = 80,
        FatalError = 90
    }

    [Serializable]
    public enum ZenteZaPageFlags
    {
        OK,
        ERROR,
        EXCEPTION,
        /// <summary>
        /// NONE is 255, while the other flags are 0 to 2.
        /// </summary>
        NONE = 0xff
    }

    [Serializable]
    public enum ZenteZaPatchResults
    {
        OK,
        ErrorFolder,
        BadPatchOrPassword,
        BadAppVersion,
        PatchCannotUsing,
        BadPatchData,
        NotEnoughtDiskSpace,
        /// <summary>
        /// FailedButRestored is 254 and Failed is 255; the other results are 0 to 6.
        /// </summary>
        FailedButRestored = 0xfe,
        Failed = 0xff
    }

    [Serializable]
    public enum ZenteZaUserLevel
    {
        _NONE,
        User,
        Worker,
        Editor,
        Manager,
        AppManager,
        Executor,
        /// <summary>
        /// Administrator is 9, so the values 7 and 8 have no name.
        /// </summary>
        Administrator = 9
    }
}
