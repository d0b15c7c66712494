/*
 * Top of the rich-text model: the content string, rotation, width and character-spacing factors,
 * and indexed paragraphs with their count.
 */
namespace ElneTo
{
    public interface IRichText
    {
        string GetContent();
        double GetRotation();
        double GetWidthFactor();
        double GetCharSpaceFactor();
        int GetParagraphNum();
        IParagraph GetParagraph(int paragraphindex);
    }
}
