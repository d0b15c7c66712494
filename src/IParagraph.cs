/*
 * Read-only view of one paragraph of rich text. It gives the paragraph's first position and range
 * in the content, its alignment, indents and line spacing. It also offers indexed access to lines,
 * tabs and runs alongside their counts.
 */
namespace ElneTo
{
    public enum Paragraph_Alignments
    {
        Left,
        Center,
        Right,
        Justified
    }

    public interface IParagraph
    {
        int GetFirstPosition();
        int GetRange();
        Paragraph_Alignments GetAlignment();
        double GetFirstIndent();
        double GetIndent();
        double GetRightIndent();
        double GetLineSpacing();
        int GetLineNum();
        int GetEOLPos(int lineindex);
        double GetLineWidth(int lineindex);
        int GetTabNum();
        ITab GetTab(int tabindex);
        int GetRunNum();
        IRun GetRun(int runindex);
    }
}
