/*
 * Builds a fixed spreadsheet stylesheet whose font, fill and border lists are addressed by index
 * from its cell formats, which in turn are addressed by a cell's style index. Cell format 0 is the
 * default, format 1 pairs bold font 1 with solid fill 2, and format 2 uses bold font 2 with no
 * fill. Any change to the order of entries shifts those indices.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Manager
{
    /// <summary>
    /// Holds only the static factory, so no instance is needed.
    /// </summary>
    public class OpenXMLHelper
    {
        /// <summary>
        /// Each call builds a new Stylesheet instance; nothing is cached or shared between calls.
        /// </summary>
        public static Stylesheet GenerateStyleSheet()
        {
            // Fonts 1 and 2 are both bold size 11 Calibri and differ only in Rgb, FFFFFF against
            // 000000; border 1 draws thin lines with automatic colour on the left, right, top and
            // bottom, leaving the diagonal empty.
            return new Stylesheet(
                new Fonts(
                    new Font( // Index 0 - The default font.
                        new FontSize() { Val = 11 },
                        new Color() { Rgb = "000000" },
                        new FontName() { Val = "Calibri" }),
                    new Font( // 1
                        new Bold(),
                        new FontSize() { Val = 11 },
                        new Color() { Rgb = "FFFFFF" },
                        new FontName() { Val = "Calibri" }),
                    new Font( // 2
                        new Bold(),
                        new FontSize() { Val = 11 },
                        new Color() { Rgb = "000000" },
                        new FontName() { Val = "Calibri" })
                ),
                new Fills(
                    new Fill(new PatternFill() { PatternType = PatternValues.None }), // Index 0 - The default fill.
                    new Fill(new PatternFill(new ForegroundColor { Rgb = new HexBinaryValue() { Value = "FFFFFF00" } }) { PatternType = PatternValues.Solid }),
                    new Fill(new PatternFill(new ForegroundColor { Rgb = new HexBinaryValue() { Value = "A9A9A9" } }) { PatternType = PatternValues.Solid })
                ),
                new Borders(
                    new Border( // Index 0 - The default border.
                        new LeftBorder(),
                        new RightBorder(),
                        new TopBorder(),
                        new BottomBorder(),
                        new DiagonalBorder()),
                    new Border( // Index 1 - black fine border
                        new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                        new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                        new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                        new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
                        new DiagonalBorder())
                ),
                new CellFormats(
                    new CellFormat
                    {
                        FontId = 0,
                        FillId = 0,
                        BorderId = 0
                    },
                    new CellFormat
                    {
                        FontId = 1,
                        FillId = 2,
                        BorderId = 0,
                        ApplyFont = true,
                        ApplyFill = true
                    },
                    new CellFormat
                    {
                        FontId = 2,
                        FillId = 0,
                        BorderId = 0
                    }
                )
            );
        }
    }
}
