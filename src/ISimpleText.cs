/*
 * Plain text with one font and an RGBA color through out parameters.
 */
namespace ElneTo
{    
    public interface ISimpleText
    {
        string GetText();
        IFont GetFont();
        void GetColor(out int r, out int g, out int b, out int a);
    }
}
