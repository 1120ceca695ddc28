using System;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Creates a text box in a form field.
	/// </summary>
	public class PdfTextBoxWidget : PdfFieldWidget
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfTextBoxWidget"/> class.
		/// </summary>
		public PdfTextBoxWidget()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfTextBoxWidget"/> class.
		/// </summary>
		/// <param name="dictionary">The widget dictionary.</param>
		internal PdfTextBoxWidget(PdfCosDictionary dictionary)
			: base(dictionary)
		{
		}

		#region Public properties

		/// <summary>
		/// Gets the text box field.
		/// </summary>
		/// <value>
		/// The text box field.
		/// </value>
		internal PdfTextBoxField TextBoxField
		{
			get { return Field as PdfTextBoxField; }
		}

		/// <summary>
		/// Gets or sets the horizontal alignment that is used to display the text.
		/// </summary>
		public PdfStringHorizontalAlign Align
		{
			get
			{
				// The Q entry is looked up on the widget first, then on each Parent in turn, so
				// the nearest ancestor that sets it wins.
				PdfCosDictionary parent = AttachOutline[PdfNames.Parent] as PdfCosDictionary;
				int quadding = AttachOutline.GetEntryAsInt(PdfNames.Q, -1);
				while (quadding == -1 && parent != null)
				{
					quadding = parent.GetEntryAsInt(PdfNames.Q, -1);
					parent = parent[PdfNames.Parent] as PdfCosDictionary;
				}

				// If can't find alignment inherit treat as the default value: left.
				if (quadding == -1)
				{
					// A missing Q anywhere in the chain falls back to 0, which the cast below
					// turns into left alignment.
					quadding = 0;
				}

				return (PdfStringHorizontalAlign)quadding;
			}

			set
			{
				// The appearance is regenerated only when the value actually changes, so assigning
				// the current alignment leaves the existing stream untouched.
				if (value != Align)
				{
					AttachOutline[PdfNames.Q] = new PdfCosNumber((int)value);
					RefreshAppearance();
				}
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Loads widget icon and adds it to widget annotation as an appearance for the specific widget.
		/// If widget doesn't contain a specific appearance normal appearance is assigned by default.
		/// </summary>
		internal override void RefreshAppearance()
		{
			// If not viewable don't generate.
			if (StandardRectangle.IsEmpty == true)
			{
				return;
			}

			// For a rotated widget the stream is laid out in its own unrotated frame, so its box
			// uses swapped sides.
			PdfStandardRectangle rectangle = StandardRectangle;
			int rotation = Rotation;
			double width = rectangle.Width;
			double height = rectangle.Height;

			// Swap width and height when the widget is rotated by a quarter turn.
			if (rotation == 90 || rotation == 270 || rotation == -90 || rotation == -270)
			{
				double temp = width;
				width = height;
				height = temp;
			}

			// Initialize widget appearance.
			NormalAppearance = new PdfAnnotationAppearance(width, height);

			NormalAppearance.Graphics.Reset();
			PdfCosArray localPlaneMatrix = GetRotationMatrix();
			appearance.ContentStreamContainer[PdfNames.Matrix] = localPlaneMatrix;
			// The border gap depends on resource dictionaries, so DrawBackground has to run before
			// DrawBorder.
			DrawBackground(appearance); // must update resource dictionaries before computing the border gap
			double[] borderGap = DrawBorder(appearance, false);
			// The clip rectangle is the box shrunk by the border gap on each side; for example a
			// 100 by 20 box with gaps of 1 gives a 98 by 18 clip starting at (1, 1).
			PdfOperatorWriter.WriteRectangle(appearance.Graphics.ContentStream.InternalStream, borderGap[0], borderGap[1], width - borderGap[0] - borderGap[2], height - borderGap[1] - borderGap[3], 0);
			PdfOperatorWriter.WriteClip(appearance.Graphics.ContentStream.InternalStream);

			double cellWidth = 0;
			if (TextBoxField.Comb == true)
			{
				// Each comb cell gets an equal share of the width, so 120 wide with MaxLength 6
				// gives cells of 20. A MaxLength of zero would make this infinite or NaN.
				cellWidth = width / TextBoxField.MaxLength;
				if (TextBoxField.FieldDictionary["/XFld"] != null && borderGap[0] > 0)
				{
					PdfPen p = new PdfPen(BorderColor, 1);
					// Dividers are drawn only between cells, so MaxLength cells need MaxLength
					// minus one lines.
					for (int i = 1; i < TextBoxField.MaxLength; ++i)
					{
						appearance.Graphics.DrawLine(p, i * cellWidth, 0, i * cellWidth, height);
					}
				}
			}

			// With no font only the border, clip and comb lines are written, and no text is drawn.
			if (Font == null)
			{
				return;
			}

			PdfCosDictionary resourcesDictionary = AttachOutline[PdfNames.DR] as PdfCosDictionary;
			if (resourcesDictionary == null)
			{
				resourcesDictionary = new PdfCosDictionary();
				AttachOutline[PdfNames.DR] = resourcesDictionary;
			}

			PdfCosDictionary fontsDictionary = resourcesDictionary[PdfNames.Font] as PdfCosDictionary;
			if (fontsDictionary == null)
			{
				fontsDictionary = new PdfCosDictionary();
				resourcesDictionary[PdfNames.Font] = fontsDictionary;
			}
			fontsDictionary[Font.NameWithoutSubsetPrefix] = Font.CosDictionary;
			string fontString = GetDefaultAppearanceString(Font, TextColor);
			AttachOutline[PdfNames.DA] = new PdfCosString(fontString);

			string text = TextBoxField.Text ?? "";

			PdfFont appearanceFont = this.appearanceFont;

			if (appearanceFont == null)
			{
				appearanceFont = Font;

				PdfTrueTypeFont trueTypeFont = appearanceFont as PdfTrueTypeFont;

				// If font is true type and there are glyphs in the text which are outside Ascii range may not be able to find appropriate cmap (3,1)
				if (trueTypeFont != null)
				{
					// Check if there are glyphs outside 255 code range.
					bool unicodeTextIdentified = false;
					for (int i = 0; i < text.Length; ++i)
					{
						// Any character above 255 falls outside a single-byte encoding and forces
						// the Unicode font path below.
						if (text[i] > 255)
						{
							unicodeTextIdentified = true;
							break;
						}
					}

					// Check if TrueType CMap can support glyph outside ASCII code range.
					if (unicodeTextIdentified == true || trueTypeFont.Encoding.CanEncode(text) == false)
					{
						// Must generate TrueType font that has Microsoft glyph encoding and registers cmap (3,1)
						// so that can support unicode values of glyphs in the text.
						appearanceFont = trueTypeFont.CreateUnicodeFont();
						// The substitute font is given the text here so it can pick the glyphs it
						// has to embed.
						appearanceFont.AddTextToSubset(text); // assign text so that the font will get the appropriate text to evaluate glyphs.
					}
				}
			}
			else
			{
				appearanceFont.AddTextToSubset(text); // assign text so that the font will get the appropriate text to evaluate glyphs.
			}

			PdfCosDictionary appearanceResourcesDictionary = appearance.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (appearanceResourcesDictionary == null)
			{
				appearanceResourcesDictionary = new PdfCosDictionary();
				appearance.ContentStreamContainer[PdfNames.Resources] = appearanceResourcesDictionary;
			}

			PdfCosDictionary appearanceFontsDictionary = appearanceResourcesDictionary[PdfNames.Font] as PdfCosDictionary;
			if (appearanceFontsDictionary == null)
			{
				appearanceFontsDictionary = new PdfCosDictionary();
				appearanceResourcesDictionary[PdfNames.Font] = appearanceFontsDictionary;
			}

			appearanceFontsDictionary[appearanceFont.NameWithoutSubsetPrefix] = appearanceFont.CosDictionary;

			PdfCosArray procSetArray = new PdfCosArray();
			procSetArray.Add(PdfNames.PDF);
			procSetArray.Add(PdfNames.Text);
			procSetArray.Add(PdfNames.ImageC);
			procSetArray.Add(PdfNames.ImageB);
			procSetArray.Add(PdfNames.ImageI);
			appearanceResourcesDictionary[PdfNames.ProcSet] = procSetArray;

			// Begin marked content and text object.
			PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "/Tx BMC\nBT\n");

			// Font selection for the appearance stream.
			string appearanceFontString = GetDefaultAppearanceString(appearanceFont, TextColor);

			// A font size of zero in the document means automatic size. It is measured at 10 and
			// then scaled.
			bool documentFontSizeIsAutomatic = Font.Size == 0;
			if (documentFontSizeIsAutomatic == true)
			{
				appearanceFont.Size = 10;

				if (TextBoxField.Multiline == false && text != "")
				{
					double labelWidth = appearanceFont.GetTextWidth(text);
					// The 10-point width is scaled to fit the box less 4 points of padding; for
					// example a 96-wide box and text 46 wide at 10 points gives a scale of about
					// 1.96, or roughly 19.6 points.
					double scale = (width - 4) / labelWidth; // assume 2 left and 2 right paddings

					appearanceFont.Size = appearanceFont.Size * scale;
					// Automatic size never goes below 4 points, even when the text is then wider
					// than the box.
					if (appearanceFont.Size < 4)
					{
						appearanceFont.Size = 4;
					}
					double labelHeight = (appearanceFont.Metrics.BoundingBox.URY - appearanceFont.Metrics.BoundingBox.LLY) * appearanceFont.Size / 1000;

					if (labelHeight >= height)
					{
						// When the glyph bounding box is as tall as the box or taller, the size is
						// cut so the text takes up 80 percent of the height.
						appearanceFont.Size = appearanceFont.Size * (0.8 * height) / labelHeight;
					}
				}

				// Regenerate font string.
				appearanceFontString = GetDefaultAppearanceString(appearanceFont, TextColor);
			}

			PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, appearanceFontString);
			PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "\n");

			// A form that has an XFA entry switches multiline text to the tighter top offset used
			// below.
			bool drawInCenter = Field.Form != null ? Field.Form.FormDictionary[PdfNames.XFA] != null : false;

			// Generate lines.
			System.Collections.Generic.List<string> lines = null;
			double verticalPadding = 0;
			double lineHeightMultiplier = 1.2f;
			if (TextBoxField.Multiline == true)
			{
				PdfStringLayoutOptions options = new PdfStringLayoutOptions();
				options.Width = width - 4; // assume 2 left and 2 right padding
				options.ForceLongWordsWrap = true;
				lines = TextLayoutHelper.SplitLines(text, appearanceFont, options);

				if (drawInCenter == false)
				{
					// The first baseline sits 2 points below the top, less one line height; each
					// later line then moves down by size times 1.2.
					verticalPadding = height - 2 - (appearanceFont.Size * lineHeightMultiplier); // first line start (we'll substract each line height as we print)
				}
				else
				{
					verticalPadding = height - 1 - (appearanceFont.CapHeight); // Exception for XFA forms as Adobe does not put padding.
				}
			}
			else
			{
				lines = new System.Collections.Generic.List<string>();
				lines.Add(text);

				// Middle vertical
				verticalPadding = (height - appearanceFont.CapHeight) / 2.0;
			}

			// A negative offset means the text cannot fit vertically, so it is placed 1 point up
			// from the bottom.
			if (verticalPadding < 0)
			{
				// We don't support incomplete visibility.
				verticalPadding = 1;
			}

			double fdash = verticalPadding;
			double horizontalPadding = borderGap[0] * 2;

			double last = 0;
			if (TextBoxField.Comb == false)
			{
				for (int j = 0; j < lines.Count; ++j)
				{
					switch (Align)
					{
						case PdfStringHorizontalAlign.Left:
						case PdfStringHorizontalAlign.Justified:
							// Left padding.
							horizontalPadding = System.Math.Max(borderGap[0] * 2, 2);
							break;

						case PdfStringHorizontalAlign.Center:
							horizontalPadding = (width - appearanceFont.GetTextWidth(lines[j])) / 2;
							break;

						case PdfStringHorizontalAlign.Right:
							horizontalPadding = width - (borderGap[2] + 2) - appearanceFont.GetTextWidth(lines[j]);
							break;
					}

					// Td moves relative to the previous line start, so the x shift is the new
					// padding minus the last one, and the y shift after the first line is one line
					// down.
					PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, new double[2] { horizontalPadding - last, fdash });
					PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "Td\n");
					byte[] toRenderCommand = appearanceFont.EncodeStringWithDelimiters(lines[j].TrimEnd(new char[] { '\r', '\n' }));
					appearance.Graphics.ContentStream.InternalStream.Write(toRenderCommand, 0, toRenderCommand.Length);
					PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
					last = horizontalPadding;
					fdash = -appearanceFont.Size * lineHeightMultiplier;
				}
			}
			else
			{
				// Comb.
				int localHorizontalPadding = 0;
				switch (Align)
				{
					case PdfStringHorizontalAlign.Left:
						localHorizontalPadding = 0;
						break;

					case PdfStringHorizontalAlign.Right:
						// Right-aligned comb text starts in the cell that leaves its last
						// character in the last cell; text longer than MaxLength gives a negative
						// start.
						localHorizontalPadding = TextBoxField.MaxLength - text.Length;
						break;
				}

				double lastX = 0;
				for (int i = 0; i < text.Length; ++i)
				{
					string character = TextBoxField.Text.Substring(i, 1);
					double charWidth = appearanceFont.GetTextWidth(character);
					// Each character is centered in its cell; for example a 20-wide cell, index 2
					// and a 6-wide glyph give x = 47.
					double x = (localHorizontalPadding + i) * cellWidth + (cellWidth - charWidth) / 2;

					double tdx = x - lastX;
					PdfTokenWriter.WriteNumber(appearance.Graphics.ContentStream.InternalStream, new double[2] { tdx, fdash });
					PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "Td\n");
					byte[] toRenderCommand = appearanceFont.EncodeStringWithDelimiters(text.Substring(i, 1));
					appearance.Graphics.ContentStream.InternalStream.Write(toRenderCommand, 0, toRenderCommand.Length);
					PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, " Tj\n");
					lastX = x;
					// Every comb character sits on the first baseline, so only the first Td moves
					// vertically.
					fdash = 0;
				}
			}

			// Restore the automatic font size.
			if (documentFontSizeIsAutomatic == true && Font == appearanceFont)
			{
				Font.Size = 0;
			}

			// Closes the text object and the /Tx marked content opened above.
			PdfTokenWriter.WriteAscii(appearance.Graphics.ContentStream.InternalStream, "ET\nEMC\n");
			appearance.Graphics.CompressAndClose();
		}

		#endregion
	}
}
