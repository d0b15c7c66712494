/*
 * Extended text style: a font, an RGBA color through out parameters, and strikeout, superscript,
 * subscript and protected flags.
 */
namespace ElneTo
{
    public interface IExtFontStyles
    {
        IFont GetFont();
        void GetColor(out int r, out int g, out int b, out int a);
        bool IsStrikeout();
        bool IsSuperscript();
        bool IsSubscript();
        bool IsProtected();
    }
}
