using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Text
{
    /// <summary>
    /// Provides methods for text measurement and manipulations.
    /// </summary>
    public class PdfTextEngine
    {
        internal PdfTextEngine()
        {

        }

        /// <summary>
        /// Measures the specified string when it is drawn with the specified Mivoza.Pdf.Graphics.Text.PdfFont.
        /// </summary>
        /// <param name="s">The string to measure.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <returns>A Mivoza.Pdf.Primitives.PdfSize structure that represents the size, in points, of the string.</returns>
        public static PdfSize MeasureString(string s, PdfFont font)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            PdfSize ret = new PdfSize();

            ret.Width = font.GetTextWidth(s);
            ret.Height = font.LineSpacing;

            return ret;
        }

        /// <summary>
        /// Wraps string into multiple lines with maximum specified width.
        /// </summary>
        /// <param name="s">The string to be wrapped into multiple lines.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The maximum width of the each line of the string.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>A Mivoza.Pdf.Graphics.Text.PdfTextLineCollection that represents collection of Mivoza.Pdf.Graphics.Text.PdfTextLine objects.</returns>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width)
        {
            return WrapString(s, font, width, false);
        }

        /// <summary>
        /// Wraps string into multiple lines with maximum specified width.
        /// </summary>
        /// <param name="s">The string to be wrapped into multiple lines.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The maximum width of the each line of the string.</param>
        /// <param name="forceLongWordsWrap">true to force long words wrapping, otherwise; false. Default is false.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>A Mivoza.Pdf.Graphics.Text.PdfTextLineCollection that represents collection of Mivoza.Pdf.Graphics.Text.PdfTextLine objects.</returns>
        public static PdfTextLineCollection WrapString(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            List<PdfTextLine> lines = new List<PdfTextLine>();

            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Width = width;
            options.ForceLongWordsWrap = forceLongWordsWrap;


            List<string> wrapLines = LayoutEngine.LayoutString(s, font, options);

            for (int i = 0; i < wrapLines.Count; i++)
            {
                string line = wrapLines[i];
                line = line.TrimEnd(' ', '\r', '\n', '\t');

                PdfTextLine textLine = new PdfTextLine(line,new PdfVisualRectangle(0, 0, font.GetTextWidth(line), font.LineSpacing));
                lines.Add(textLine);
            }

            return new PdfTextLineCollection(lines);
        }

        /// <summary>
        /// Returns the total height of the specific string after wrapping is applied to it.
        /// </summary>
        /// <param name="s">The string to be measured.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The maximum width of the each line of the string.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>The height of the string.</returns>
        public static double GetStringHeight(string s, PdfFont font, double width)
        {
            return GetStringHeight(s, font, width, false);
        }

        /// <summary>
        /// Returns the total height of the specific string after wrapping is applied to it.
        /// </summary>
        /// <param name="s">The string to be measured.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The maximum width of the each line of the string.</param>
        /// <param name="forceLongWordsWrap">true to force long words wrapping, otherwise; false. Default is false.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>The height of the string.</returns>
        public static double GetStringHeight(string s, PdfFont font, double width, bool forceLongWordsWrap)
        {
            PdfTextLineCollection wrappedLines = WrapString(s, font, width, forceLongWordsWrap);
            return wrappedLines.Count * font.LineSpacing;
        }

        /// <summary>
        /// Measures the string and fits the string into specified area.
        /// </summary>
        /// <param name="s">The string to be measured.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The width of the area to fit the string in.</param>
        /// <param name="height">The height of the area to fit the string in.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>A string fitted to the specified area.</returns>
        public static string GetStringInBox(string s, PdfFont font, double width, double height)
        {
            return GetStringInBox(s, font, width, height, false);
        }

        /// <summary>
        /// Measures the string and fits the string into specified area.
        /// </summary>
        /// <param name="s">The string to be measured.</param>
        /// <param name="font">The Mivoza.Pdf.Graphics.Text.PdfFont defines the text attributes of the string.</param>
        /// <param name="width">The width of the area to fit the string in.</param>
        /// <param name="height">The height of the area to fit the string in.</param>
        /// <param name="forceLongWordsWrap">true to force long words wrapping, otherwise; false. Default is false.</param>
        /// <exception cref="System.ArgumentNullException">s or font objects are null reference.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">width is less than or equal to zero.</exception>
        /// <returns>A string fitted to the specified area.</returns>
        public static string GetStringInBox(string s, PdfFont font, double width, double height, bool forceLongWordsWrap)
        {
            if (s == null)
            {
                throw new ArgumentNullException("s cannot be null.");
            }

            if (font == null)
            {
                throw new ArgumentNullException("font cannot be null.");
            }

            if (width <= 0)
            {
                throw new ArgumentOutOfRangeException("width cannot be less than or equal to 0.");
            }

            PdfStringLayoutOptions options = new PdfStringLayoutOptions();
            options.Width = width;
            options.ForceLongWordsWrap = forceLongWordsWrap;

            List<string> lines = LayoutEngine.LayoutString(s, font, options);

            int lineCount = Math.Min((int)(height / font.LineSpacing), lines.Count);

            StringBuilder ret = new StringBuilder();

            for (int i = 0; i < lineCount; i++)
            {
                ret.Append(lines[i]);
            }

            return ret.ToString();
        }
    }
}
