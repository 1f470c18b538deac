/*
 * Button sets of the custom message boxes.
 */
namespace ResourceModule
{
    public enum CustomMessageBoxButton
    {
        /// <summary>OK only.</summary>
        OK,
        /// <summary>OK and Cancel with a "don't show this message again" check box.</summary>
        CM,
        /// <summary>Save, save and measure, close without saving.</summary>
        CMM,
        /// <summary>As CMM, plus Cancel.</summary>
        CMMo
    }
}
