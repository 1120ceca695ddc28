/*
 * Builds the normal appearance stream for a list box widget. It sizes the appearance to the widget
 * rectangle, swapping width and height for quarter-turn rotations, then paints the background and
 * border and clips to the inner area. When a font is set, it registers that font in the field's DR
 * resources and in the appearance's own resources, and writes a DA string. It then draws a
 * highlight behind the selected item and one text line per visible item. ListBoxField supplies the
 * items and selected index by casting the owning field.
 */
using System;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
    /// <summary>
    /// Represents list box widget of list box field.
    /// </summary>
    public class PdfListBoxWidget : PdfFieldWidget
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfListBoxWidget" /> class.
        /// </summary>
        public PdfListBoxWidget()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PdfListBoxWidget" /> class.
        /// </summary>
        internal PdfListBoxWidget(PdfCosDictionary dictionary)
            : base(dictionary)
        {
        }

        /// <summary>
        /// Yields null when Field is not a PdfListBoxField; RefreshAppearance reads Items and
        /// SelectedIndex through it whenever a font is set.
        /// </summary>
        internal PdfListBoxField ListBoxField
        {
            get
            {
                return Field as PdfListBoxField;
            }
        }

        /// <summary>
        /// Builds the normal appearance only when StandardRectangle.InsertServer is false; otherwise
        /// the existing appearance is kept.
        /// </summary>
        internal override void RefreshAppearance()
        {
            // An empty rectangle leaves the current appearance as it is.
            if (StandardRectangle.IsEmpty)
            {
                return;
            }
            PdfStandardRectangle rectangle = StandardRectangle;
            int rotation = Rotation;
            double w = rectangle.Width, h = rectangle.Height;
            // For a quarter turn the content is drawn in the unrotated frame, so a 100x20
            // rectangle at rotation 90 gets a 20x100 appearance, and the matrix set below maps it
            // back.
            switch (rotation)
            {
                case 90:
                case 270:
                case -90:
                case -270:
                    double temp = w;
                    w = h;
                    h = temp;
                    break;
            }
            NormalAppearance = new PdfAnnotationAppearance(w, h);
            NormalAppearance.Graphics.Reset();
            PdfCosArray matrix = GetRotationMatrix();
            appearance.ContentStreamContainer[PdfNames.Matrix] = matrix;
            DrawBackground(appearance);
            // The returned insets are used as left, bottom, right and top (area[0] to area[3]) for
            // the clip and the text layout.
            double[] area = DrawBorder(appearance, false);
            // Clipping to the inner rectangle keeps the highlight and item text inside the border.
            PdfOperatorWriter.WriteRectangle(appearance.Graphics.ContentStream.InternalStream, area[0], area[1], w - area[0] - area[2], h - area[1] - area[3], 0);
            PdfOperatorWriter.WriteClip(appearance.Graphics.ContentStream.InternalStream);
            if (!(Font == null))
            {
                // The font is keyed by NameWithoutSubsetPrefix here and in the appearance
                // resources, so both dictionaries use the same name.
                var AC = AttachOutline[PdfNames.DR] as PdfCosDictionary; // Get dictionary containing resourses for displaying text in fields.
                if (AC == null)
                { // If not found.
                    AC = new PdfCosDictionary(); // Create new one.
                    AttachOutline[PdfNames.DR] = AC; // Insert new one.
                }
                // Insert font.
                var fonts = AC[PdfNames.Font] as PdfCosDictionary;
                if (fonts == null)
                {
                    fonts = new PdfCosDictionary();
                    AC[PdfNames.Font] = fonts;
                }
                fonts[Font.NameWithoutSubsetPrefix] = Font.CosDictionary;

                string defaultAppearance = GetDefaultAppearanceString(Font, TextColor);
                AttachOutline[PdfNames.DA] = new PdfCosString(defaultAppearance);

                // The appearance stream needs its own font resource because the font set inside
                // its BT block is looked up there.
                var resources = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
                if (resources == null)
                {
                    resources = new PdfCosDictionary();
                    appearance.ContentStreamContainer[PdfNames.Resources] = resources;
                }
                var appFonts = resources[PdfNames.Font] as PdfCosDictionary;
                if (appFonts == null)
                {
                    appFonts = new PdfCosDictionary();
                    resources[PdfNames.Font] = appFonts;
                }
                appFonts[Font.NameWithoutSubsetPrefix] = Font.CosDictionary;
                var proc = new PdfCosArray();
                proc.Add(PdfNames.PDF);
                proc.Add(PdfNames.Text);
                proc.Add(PdfNames.ImageC);
                proc.Add(PdfNames.ImageB);
                proc.Add(PdfNames.ImageI);
                resources[PdfNames.ProcSet] = proc;

                // Line height is 1.2 times the font size, so a 10-point font gives 12.
                double ratio = 1.2f; // Coeff for interline space.
                double height = Font.Size * ratio;
                // The first baseline sits one font size below the inner top; if the box is shorter
                // than the font, it is clamped to 1.
                double textTop = h - area[3] - Font.Size;
                if (textTop < 0)
                    textTop = 1.0;
                // With h = 50, bottom and top insets of 1 and a 10-point font, (50 - 2) / 12 gives
                // 4 rows.
                int visibleCount = (int)((h - area[1] - area[3]) / height);
                int startVisible = 0;
                int lastVisible = ListBoxField.Items.Count - 1;
                // The window scrolls so the selected item is last. With 10 items, 4 rows and
                // SelectedIndex 6, items 3 to 6 are shown; with SelectedIndex 2 or none, items 0
                // to 3 are shown.
                if (visibleCount < ListBoxField.Items.Count)
                { // Check if can show all items.
                    if (ListBoxField.SelectedIndex != -1 && ListBoxField.SelectedIndex >= visibleCount)
                    {
                        lastVisible = ListBoxField.SelectedIndex;
                        startVisible = lastVisible - visibleCount + 1;
                    }
                    else
                        lastVisible = visibleCount - 1;
                }

                // Marked.
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\n");

                // Convert selected index to visible index and draw selection rectangle.
                if (ListBoxField.SelectedIndex != -1)
                {
                    // With SelectedIndex 6 and startVisible 3, visible is 3; with h = 50 and a top
                    // inset of 1, top is 36 and ySel is 0, the bottom row.
                    int visible = ListBoxField.SelectedIndex - startVisible;
                    double top = h - area[3] * 2 - height;
                    double ySel = top - (double)visible * height;
                    var brush = new PdfBrush(new PdfRgbColor(0, 0, 224));
                    appearance.Graphics.DrawRectangle(brush, 0, ySel, w, height);
                }


                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "BT\n");

                string bf = GetDefaultAppearanceString(Font, TextColor);
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, bf);
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "\n");

                // The first Td is an absolute offset within the text object; later ones are
                // relative, so shw becomes 0 and shh becomes minus one line height.
                double shh = textTop;
                // The left indent is twice the left inset, but never less than 2.
                double shw = System.Math.Max(area[0] * 2.0, 2.0);
                for (int index = startVisible; index <= lastVisible; index++)
                {
                    PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, shw, shh);
                    PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "Td\n");

                    // The item's Name, not its Value, is drawn.
                    byte[] BA = Font.EncodeStringWithDelimiters(ListBoxField.Items[index].Name); // Convert value of field to show correctly chars in pdf document.
                    appearance.Graphics.ContentStream.InternalStream.Write(BA, 0, BA.Length);

                    PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, " Tj\n");

                    shw = 0.0;
                    shh = -Font.Size * ratio;
                }

                // Closes the text object and the /Tx marked-content section opened before the
                // highlight.
                PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
                appearance.Graphics.CompressAndClose();
            }
        }
    }
}
