/*
 * Turns a host's rich text, reached only through the IRichText and IParagraph interfaces, into a
 * WPF FlowDocument. Each constructor reads every value and child through the interface getters
 * into its own properties and lists, and the getters then answer from these copies rather than
 * from the source. ToFlowDoc hands the whole Content string to each paragraph, which sets its
 * layout and then cuts one substring per run from that string for the run's inline.
 */
using System.Collections.Generic;
using System.Windows;

namespace ElneTo
{

    public class Paragraph : IParagraph
    {
        public int FirstPos { get; set; }
        public int Range { get; set; }
        public Paragraph_Alignments Alignment { get; set; }
        public double FirstIndent { get; set; }
        public double Indent { get; set; }
        public double RightIndent { get; set; }
        public double LineSpacing { get; set; }
        /// <summary>
        /// Filled side by side with LineWidths, one entry per line at the same index; GetLineNum
        /// counts EOLPositions only, so both lists must keep the same length for GetLineWidth to
        /// match it.
        /// </summary>
        public List<int> EOLPositions = new List<int>();
        public List<double> LineWidths = new List<double>();
        public List<Tab> Tabs = new List<Tab>();
        public List<Run> Runs = new List<Run>();

        /// <summary>
        /// Copies the host's paragraph, its lines, tabs and runs, through the interface.
        /// </summary>
        public Paragraph(IParagraph iParagraph)
        {
            FirstPos = iParagraph.GetFirstPosition();
            Range = iParagraph.GetRange();
            Alignment = iParagraph.GetAlignment();
            FirstIndent = iParagraph.GetFirstIndent();
            Indent = iParagraph.GetIndent();
            RightIndent = iParagraph.GetRightIndent();
            LineSpacing = iParagraph.GetLineSpacing();
            // The line count is read from the source on each pass, and each pass copies that
            // line's end position and width together.
            for (int i = 0; i < iParagraph.GetLineNum(); i++)
            {
                EOLPositions.Add(iParagraph.GetEOLPos(i));
                LineWidths.Add(iParagraph.GetLineWidth(i));
            }
            for (int i = 0; i < iParagraph.GetTabNum(); i++)
                Tabs.Add(new Tab() { Position = iParagraph.GetTab(i).GetPosition() });
            for (int i = 0; i < iParagraph.GetRunNum(); i++)
                Runs.Add(new Run(iParagraph.GetRun(i)));
        }

        public int GetFirstPosition() { return FirstPos; }
        public int GetRange() { return Range; }
        public Paragraph_Alignments GetAlignment() { return Alignment; }
        public double GetFirstIndent() { return FirstIndent; }
        public double GetIndent() { return Indent; }
        public double GetRightIndent() { return RightIndent; }
        public double GetLineSpacing() { return LineSpacing; }
        public int GetLineNum() { return EOLPositions.Count; }
        public int GetEOLPos(int lineindex) { return EOLPositions[lineindex]; }
        public double GetLineWidth(int lineindex) { return LineWidths[lineindex]; }
        public int GetTabNum() { return Tabs.Count; }
        public ITab GetTab(int tabindex) { return Tabs[tabindex]; }
        public int GetRunNum() { return Runs.Count; }
        public IRun GetRun(int runindex) { return Runs[runindex]; }

        /// <summary>
        /// Builds the WPF paragraph: alignment, indents and line spacing, then one inline per
        /// run cut from the whole text's content.
        /// </summary>
        public System.Windows.Documents.Paragraph ToFlowParagraph(string content)
        {
            // TextIndent moves only the first line, on top of the left margin; Margin takes left,
            // top, right and bottom, so Indent and RightIndent set the sides and no space is added
            // above or below.
            var paragraph = new System.Windows.Documents.Paragraph()
            {
                TextIndent = FirstIndent,
                Margin = new Thickness(Indent, 0, RightIndent, 0)
            };
            // Center, Right and Justified map to their WPF values; every other alignment falls to
            // Left.
            switch (Alignment)
            {
                case Paragraph_Alignments.Center: paragraph.TextAlignment = TextAlignment.Center; break;
                case Paragraph_Alignments.Right: paragraph.TextAlignment = TextAlignment.Right; break;
                case Paragraph_Alignments.Justified: paragraph.TextAlignment = TextAlignment.Justify; break;
                default: paragraph.TextAlignment = TextAlignment.Left; break;
            }
            // The spacing is the distance between lines; 0 keeps the font's own.
            if (LineSpacing > 0)
                paragraph.LineHeight = LineSpacing;
            // Run positions count from the start of the whole text, not from this paragraph: with
            // content "Hello world", a run at FirstPos 6 with Range 5 gets "world". A run that
            // reaches past the end makes Substring throw ArgumentOutOfRangeException.
            foreach (var run in Runs)
                paragraph.Inlines.Add(run.ToFlowInline(content.Substring(run.FirstPos, run.Range)));
            return paragraph;
        }
    }


    public class RichText : IRichText
    {
        public string Content { get; set; }
        public double Rotation { get; set; }
        public double WidthFactor { get; set; }
        public double CharSpaceFactor { get; set; }
        /// <summary>
        /// Kept in the host's order, which is the order ToFlowDoc adds the blocks in.
        /// </summary>
        public List<Paragraph> Paragraphs = new List<Paragraph>();

        /// <summary>
        /// Copies the host's rich text and each of its paragraphs through the interface.
        /// </summary>
        public RichText(IRichText iRichText)
        {
            Content = iRichText.GetContent();
            Rotation = iRichText.GetRotation();
            WidthFactor = iRichText.GetWidthFactor();
            CharSpaceFactor = iRichText.GetCharSpaceFactor();
            // Each paragraph is read in full, with its lines, tabs and runs, by the Paragraph
            // constructor.
            for (int i = 0; i < iRichText.GetParagraphNum(); i++)
                Paragraphs.Add(new Paragraph(iRichText.GetParagraph(i)));
        }

        public string GetContent() { return Content; }
        public double GetRotation() { return Rotation; }
        public double GetWidthFactor() { return WidthFactor; }
        public double GetCharSpaceFactor() { return CharSpaceFactor; }
        public int GetParagraphNum() { return Paragraphs.Count; }
        public IParagraph GetParagraph(int paragraphindex) { return Paragraphs[paragraphindex]; }

        /// <summary>
        /// One WPF paragraph per paragraph, with no page padding so the text sits at the box's
        /// edge.
        /// </summary>
        public System.Windows.Documents.FlowDocument ToFlowDoc()
        {
            // Every paragraph gets the same full Content, because its runs' positions are offsets
            // into the whole text.
            var doc = new System.Windows.Documents.FlowDocument() { PagePadding = new Thickness(0) };
            foreach (var paragraph in Paragraphs)
                doc.Blocks.Add(paragraph.ToFlowParagraph(Content));
            return doc;
        }
    }
}
