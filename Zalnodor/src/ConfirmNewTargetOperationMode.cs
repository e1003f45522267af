namespace Zalnodor
{
    /// <summary>
    /// What to do with a newly connected player: register it as a target, or only write the
    /// database onto it without registering.
    /// </summary>
    public enum ConfirmNewTargetOperationMode
    {
        ResisterTarget,
        CreateDataBaseOnlyWithoutResistration,
    }
}
