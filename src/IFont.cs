/*
 * Font description as family name, size and bold, italic and underline style.
 */
namespace ElneTo
{
    public interface IFont
    {
        string GetFontFamilyName();
        double GetFontSize();
        IFontStyles GetStyle();
    }
}
