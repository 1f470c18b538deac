/*
 * Program-wide choices shared by the image-edit screen, its message boxes and its start: the mode
 * the program runs in, the exit code handed back to the caller, and the save choice of a dialog.
 */
namespace DataModule
{
    public enum ProgramMode
    {
        NormalMode,
        SDi,
        SDFi
    }

    /// <summary>
    /// Process exit code of the image-edit program.
    /// </summary>
    public enum ExitCodeType
    {
        No_Mea = 0,
        Measure = 1,
        Save = 2
    }

    public enum ImageEditSaveType
    {
        Cancel = 0,
        CloseWithoutSaving,
        Measurement,
        Save
    }
}
