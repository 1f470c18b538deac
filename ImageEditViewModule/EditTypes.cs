/*
 * Choices of the image-edit screen: mouse tool, mouse action, rotate/flip button, crop handle,
 * undo entry kind, sharpen strength and crop ratio.
 */
namespace ImageEditViewModule
{
    public enum OverlayType { None, Panning, Zoom, BrightnessContrast, CropImage, FineRotation }

    /// <summary>
    /// MiddleRelease marks a middle-button action; its press, drag or release comes as the sub type.
    /// </summary>
    public enum MouseDragType { Move, LeftPress, LeftDrag, LeftRelease, RightClick, DoubleClick, MiddleRelease }

    public enum RotationType { RotateLeft90, RotateRight90, RotateVertical, RotateHorizontal }

    /// <summary>
    /// Corner1 is the top-left or bottom-right corner, Corner2 the other two.
    /// </summary>
    public enum HitItemEditType { None, Center, HorizontalLine, Corner1, Corner2 }

    public enum UndoRedoType { Changed }

    /// <summary>
    /// The value is the sharpen level.
    /// </summary>
    public enum SharpenType { Low = 1, Medium = 2, High = 3 }

    public enum CropRatioType { Free, Ratio1To1, Ratio4To3, Ratio16To9 }
}
