/*
 * Settings of one image-edit run, shared through Handle: the mode it was started in, the exit code
 * it returns, the auto-save answers and whether the image has pixel spacing. Kept in memory.
 */
using DataModule;

namespace ImageEditViewModule.Config
{
    public class ImageEditConfigModel
    {
        public static ImageEditConfigModel Handle { get; } = new ImageEditConfigModel();

        public ExitCodeType AppExitCode { get; set; }
        public ProgramMode CurrentMode { get; set; }
        public bool DontAskAutoSave { get; set; }
        public bool IsAutoSave { get; set; }
        public bool PixelspacingExists { get; set; }
    }
}
