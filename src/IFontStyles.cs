/*
 * Three boolean style queries: bold, italic and underline.
 */
namespace ElneTo
{
    public interface IFontStyles
    {
        bool IsBold();
        bool IsItalic();
        bool IsUnderline();
    }
}
