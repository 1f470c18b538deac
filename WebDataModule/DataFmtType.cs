/*
 * Image data format of an edited image: cap or cap1.
 */
namespace WebDataModule
{
    public enum DataFmtType
    {
        Cap,
        Cap1
    }
}
