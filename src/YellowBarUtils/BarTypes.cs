namespace YellowBarUtils
{
    /// <summary>
    /// Ranks of the bar notices, least important first. A notice replaces the one shown only when it ranks higher.
    /// </summary>
    public enum BarPriorities
    {
        None,
        Debug,
        Antivirus,
        NewPatches,
        NewBuild,
        Updates,
        Proxy,
        Attendant,
        BlackListedInvalid,
        BlackListedGrace2Freeware,
        BlackListedFreeware,
        BlackListedGrace2Block,
        BlackListedBlock,
        NagSmaDays,
        NagSmaExpired,
        NagEvalDays,
        NagEvalExpired,
        NagFreeware,
        NagNoKey,
        NagInvalid
    }

    /// <summary>
    /// Slots of YellowBar.lastBarTimes, the time each notice was last shown.
    /// </summary>
    public enum BarIndices
    {
        Debug,
        Antivirus,
        NewPatches,
        NewBuild,
        SchedUpdates,
        Proxy,
        Attendant,
        NagSmaDays,
        NagSmaExpired,
        NagEvalDays,
        NagEvalExpired,
        NagNoKey,
        NagInvalid
    }

    /// <summary>
    /// What the licence server asks for a blacklisted key: the two digits after "S" in KeyAction.
    /// </summary>
    public enum GFIkeyAction
    {
        Invalid = 1,
        Grace2Freeware = 2,
        Freeware = 3,
        Grace2Block = 4,
        Block = 5,
        Redirected = 6
    }

    /// <summary>
    /// Module ids, sent to the shell as their names.
    /// </summary>
    public enum Module
    {
        idOperationsUpdates,
        idRemediationDeployment
    }
}
