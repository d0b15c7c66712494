/*
 * Holds font and text-style data behind the IFont, IFontStyles, ISimpleText, IExtFontStyles and
 * IRun interfaces and turns it into WPF property values. FontStyles and Font keep WPF style,
 * weight and family objects. The constructors that take an interface rebuild everything from its
 * getters, so the copy gets new Font objects of its own. SimpleText applies a font and color to a
 * control or TextBlock and measures text with a private TextBlock, while ExtFontStyles adds color
 * and effect flags that Run turns into a styled WPF Run for a given piece of content.
 */
using System.Windows;
using System.Windows.Media;

namespace ElneTo
{

    public class FontStyles : IFontStyles
    {
        public System.Windows.FontStyle Style { get; set; }

        public System.Windows.FontWeight Weight { get; set; }

        public bool Underline { get; set; }

        /// <summary>
        /// Each flag yields one of two states: italic gives Italic or Normal, and bold gives Bold
        /// or Normal.
        /// </summary>
        public FontStyles(bool italic, bool bold, bool underline)
        {
            Style = italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
            Weight = bold ? FontWeights.Bold : FontWeights.Normal;
            Underline = underline;
        }

        /// <summary>
        /// Copies weight and style from the control but leaves Underline unchanged, because a WPF
        /// Control has no underline property to read.
        /// </summary>
        public void FillFromControl(System.Windows.Controls.Control control)
        {
            Weight = control.FontWeight;
            Style = control.FontStyle;
        }

        /// <summary>
        /// True only for exactly FontWeights.Bold, so a SemiBold or Black weight read in by
        /// FillFromControl counts as not bold. IsItalic matches the same way, so Oblique is not
        /// italic.
        /// </summary>
        public bool IsBold()
        {
            return (Weight == FontWeights.Bold);
        }

        public bool IsItalic()
        {
            return (Style == System.Windows.FontStyles.Italic);
        }

        public bool IsUnderline()
        {
            return Underline;
        }
    }


    /// <summary>
    /// Family and Style are public fields, and Run.ToFlowInline reads them directly rather than
    /// through the IFont getters.
    /// </summary>
    public class Font : IFont
    {
        public double Size
        {
            get; set;
        }
        public System.Windows.Media.FontFamily Family;
        public FontStyles Style;

        public Font(string familyName, double size, bool italic, bool bold, bool underline)
        {
            Family = new System.Windows.Media.FontFamily(familyName);
            Style = new FontStyles(italic, bold, underline);
            Size = size;
        }

        /// <summary>
        /// The family is recreated from its name and a new FontStyles is built from the three
        /// flags, so any weight other than bold becomes Normal in the copy.
        /// </summary>
        public Font(IFont iFnt)
        {
            Family = new System.Windows.Media.FontFamily(iFnt.GetFontFamilyName());
            Style = new FontStyles(iFnt.GetStyle().IsItalic(), iFnt.GetStyle().IsBold(), iFnt.GetStyle().IsUnderline());
            Size = iFnt.GetFontSize();
        }

        /// <summary>
        /// Family takes the control's own FontFamily object, and the existing Style object is
        /// updated in place.
        /// </summary>
        public void FillFromControl(System.Windows.Controls.Control control)
        {
            Family = control.FontFamily;
            Size = control.FontSize;
            Style.FillFromControl(control);
        }

        public string GetFontFamilyName()
        {
            return Family.Source;
        }

        public double GetFontSize()
        {
            return Size;
        }

        public IFontStyles GetStyle()
        {
            return Style;
        }
    }


    /// <summary>
    /// Keeps text with its own font copy and color brush. tb is created by the first Measure call
    /// and reused on later calls.
    /// </summary>
    public class SimpleText : ISimpleText
    {
        private string txt;
        public Font font;
        private SolidColorBrush txtColor;
        private System.Windows.Controls.TextBlock tb;

        /// <summary>
        /// Each color int is cast to byte, so it should lie in 0 to 255. The font is copied, so
        /// later changes to fnt do not reach this text.
        /// </summary>
        public SimpleText(string text, IFont fnt, int r, int g, int b, int a)
        {
            txt = text;
            font = new Font(fnt);
            txtColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
        }

        public SimpleText(ISimpleText iTxt)
        {
            txt = iTxt.GetText();
            font = new Font(iTxt.GetFont());
            int r, g, b, a;
            iTxt.GetColor(out r, out g, out b, out a);
            txtColor = Utility.SetTextColor(r, g, b, a);
        }

        public string GetText()
        {
            return txt;
        }

        public IFont GetFont()
        {
            return font;
        }

        public void GetColor(out int r, out int g, out int b, out int a)
        {
            Utility.GetTextColor(txtColor, out r, out g, out b, out a);
        }

        /// <summary>
        /// Weight and style are reset to Normal before the bold and italic checks, so a value left
        /// on a reused control by earlier text does not carry over.
        /// </summary>
        public void SetControlProperties(System.Windows.Controls.Control control)
        {
            control.FontFamily = new System.Windows.Media.FontFamily(font.GetFontFamilyName());
            control.FontSize = font.GetFontSize();
            control.FontWeight = System.Windows.FontWeights.Normal;
            if (font.GetStyle().IsBold())
                control.FontWeight = System.Windows.FontWeights.Bold;
            control.FontStyle = System.Windows.FontStyles.Normal;
            if (font.GetStyle().IsItalic())
                control.FontStyle = System.Windows.FontStyles.Italic;
            control.Foreground = txtColor;
        }

        /// <summary>
        /// Same steps as the Control overload. TextBlock does not derive from Control, so it needs
        /// its own overload, and Measure uses this one on tb.
        /// </summary>
        public void SetControlProperties(System.Windows.Controls.TextBlock txtBlock)
        {
            txtBlock.FontFamily = new System.Windows.Media.FontFamily(font.GetFontFamilyName());
            txtBlock.FontSize = font.GetFontSize();
            txtBlock.FontWeight = System.Windows.FontWeights.Normal;
            if (font.GetStyle().IsBold())
                txtBlock.FontWeight = System.Windows.FontWeights.Bold;
            txtBlock.FontStyle = System.Windows.FontStyles.Normal;
            if (font.GetStyle().IsItalic())
                txtBlock.FontStyle = System.Windows.FontStyles.Italic;
            txtBlock.Foreground = txtColor;
        }

        /// <summary>
        /// The cast needs the control's Foreground to be a SolidColorBrush, and any other brush
        /// type throws InvalidCastException. The brush object itself is kept, not a copy of its
        /// color.
        /// </summary>
        public void FillFromControl(System.Windows.Controls.Control control)
        {
            txtColor = (SolidColorBrush)control.Foreground;
            font.FillFromControl(control);
        }

        /// <summary>
        /// The width is an upper bound and the height is unlimited. The Arrange call at the desired
        /// size is what sets the ActualWidth and ActualHeight that GetWidth and GetHeight return.
        /// </summary>
        public void Measure(double width)
        {
            if (tb == null)
                tb = new System.Windows.Controls.TextBlock();
            SetControlProperties(tb);
            tb.Text = txt;
            tb.Measure(new Size(width, System.Double.PositiveInfinity));
            tb.Arrange(new Rect(tb.DesiredSize));
        }

        /// <summary>
        /// Valid only after Measure has run at least once, because tb stays null until then.
        /// </summary>
        public double GetHeight()
        {
            return tb.ActualHeight;
        }
        public double GetWidth()
        {
            return tb.ActualWidth;
        }
    }


    /// <summary>
    /// Holds the font, color and effect flags for a Run. This constructor keeps the given Font
    /// object itself, while the copy constructor builds a new Font.
    /// </summary>
    public class ExtFontStyles : IExtFontStyles
    {
        public SolidColorBrush TxtColor;

        public Font UsedFont
        {
            get; set;
        }
        public bool Strikeout
        {
            get; set;
        }
        public bool Superscript
        {
            get; set;
        }
        public bool Subscript
        {
            get; set;
        }
        public bool Protected
        {
            get; set;
        }

        /// <summary>
        /// The color ints are cast to byte as in SimpleText. Superscript and subscript are stored
        /// separately, so both can be true at once.
        /// </summary>
        public ExtFontStyles(Font fnt, int r, int g, int b, int a, bool strikeout, bool superscript, bool subscript, bool protectedStyle)
        {
            UsedFont = fnt;
            Strikeout = strikeout;
            Subscript = subscript;
            Superscript = superscript;
            Protected = protectedStyle;
            TxtColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
        }

        public ExtFontStyles(IExtFontStyles iExtFontStyles)
        {
            UsedFont = new Font(iExtFontStyles.GetFont());
            Strikeout = iExtFontStyles.IsStrikeout();
            Subscript = iExtFontStyles.IsSubscript();
            Superscript = iExtFontStyles.IsSuperscript();
            Protected = iExtFontStyles.IsProtected();
            int r, g, b, a;
            iExtFontStyles.GetColor(out r, out g, out b, out a);
            TxtColor = Utility.SetTextColor(r, g, b, a);
        }

        public IFont GetFont()
        {
            return UsedFont;
        }

        public void GetColor(out int r, out int g, out int b, out int a)
        {
            Utility.GetTextColor(TxtColor, out r, out g, out b, out a);
        }

        public bool IsStrikeout()
        {
            return Strikeout;
        }

        public bool IsSuperscript()
        {
            return Superscript;
        }

        public bool IsSubscript()
        {
            return Subscript;
        }

        public bool IsProtected()
        {
            return Protected;
        }
    }


    public class Run : IRun
    {
        public ExtFontStyles ExtendedFontStyles
        {
            get; set;
        }
        public int FirstPos
        {
            get; set;
        }
        public int Range
        {
            get; set;
        }

        public Run(ExtFontStyles extFStyles, int fPos, int range)
        {
            ExtendedFontStyles = extFStyles;
            FirstPos = fPos;
            Range = range;
        }

        public Run(IRun irun)
        {
            ExtendedFontStyles = new ExtFontStyles(irun.GetExtStyle());
            FirstPos = irun.GetFirstPosition();
            Range = irun.GetRange();
        }

        public IExtFontStyles GetExtStyle()
        {
            return ExtendedFontStyles;
        }

        public int GetFirstPosition()
        {
            return FirstPos;
        }

        public int GetRange()
        {
            return Range;
        }

        public System.Windows.Documents.Inline ToFlowInline(string content)
        {
            System.Windows.Documents.Run run = new System.Windows.Documents.Run(content);

            run.FontFamily = ExtendedFontStyles.UsedFont.Family;
            run.FontWeight = ExtendedFontStyles.UsedFont.Style.Weight;
            run.FontStyle = ExtendedFontStyles.UsedFont.Style.Style;

            // Subscript is checked first, so it wins if both flags are set. Either flag shrinks
            // the font to 58 percent of its size, so 12 becomes 6.96.
            if (ExtendedFontStyles.Subscript)
            {
                run.BaselineAlignment = System.Windows.BaselineAlignment.Subscript;
                run.FontSize = ExtendedFontStyles.UsedFont.Size * 0.58;
            }
            else if (ExtendedFontStyles.Superscript)
            {
                run.BaselineAlignment = System.Windows.BaselineAlignment.Superscript;
                run.FontSize = ExtendedFontStyles.UsedFont.Size * 0.58;
            }
            else
                run.FontSize = ExtendedFontStyles.UsedFont.Size;

            if (ExtendedFontStyles.Strikeout)
                run.TextDecorations = System.Windows.TextDecorations.Strikethrough;

            // The run gets the brush instance from ExtendedFontStyles, not a copy of it.
            run.Foreground = ExtendedFontStyles.TxtColor;

            return run;
        }

    }
}
