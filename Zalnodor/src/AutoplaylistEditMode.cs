namespace Zalnodor
{
    /// <summary>
    /// How the smart playlist dialog is used: New creates a named playlist, Add makes one whose
    /// name comes from its rules (the name box is hidden), Propery edits an existing playlist.
    /// </summary>
    public enum AutoplaylistEditMode
    {
        New,
        Add,
        Propery,
    }
}
