/*
 * Wraps a PDF widget annotation dictionary and exposes its appearance settings (border,
 * background, text color, rotation, font, visibility) as properties that read and write the /MK,
 * /BS, /DA, /DR and /F entries directly. Most setters write the dictionary and then call
 * RefreshAppearance so the drawn appearance follows the new values. Text color and font share the
 * /DA string: each setter rebuilds the whole string from the current font and color through
 * GetDefaultAppearance. When the appearance is regenerated, UpdateAppearance paints the background
 * first, then strokes the border and returns the insets left free for content. WidgetOrder
 * reorders the widget among the page's annotations, and Flatten detaches it from its field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a PDF field widget.
	/// </summary>
	public class PdfFieldWidget : PdfAnnotation
	{
		/// <summary>
		/// Owning field, assigned through the internal Field setter; Flatten uses it to drop either
		/// this widget or the whole field.
		/// </summary>
		private PdfField _parent;
		/// <summary>
		/// Cached focus action, filled from /AA /Fo by LoadActions or by the Focus setter.
		/// </summary>
		private PdfAction _focusAction;
		private PdfAction _blurAction;
		/// <summary>
		/// Font named in /DA, either parsed by LoadAppearance or assigned through Font; TextColor's
		/// setter reuses it so that rewriting the color keeps the font part of /DA.
		/// </summary>
		private PdfFont _font;
		/// <summary>
		/// Font kept apart from Font for building the appearance; setting it writes nothing to the
		/// dictionary and triggers no refresh.
		/// </summary>
		protected PdfFont appearanceFont;

		internal PdfFieldWidget()
		{
			// A newly created widget gets its subtype set and a border style dictionary with style
			// S and width 1, so BorderWidth reads 1 until it is changed.
			this.AnnotationDictionary[PdfNames.Subtype] = PdfNames.Widget;
			var pdfCosDictionary = new PdfCosDictionary();
			pdfCosDictionary[PdfNames.S] = PdfNames.S;
			pdfCosDictionary[PdfNames.W] = new PdfCosNumber(1);
			this.AnnotationDictionary[PdfNames.BS] = pdfCosDictionary;
			annotationType = PdfAnnotationType.Widget;
		}

		internal PdfFieldWidget(PdfCosDictionary pdfCosDictionary)
			: base(pdfCosDictionary)
		{
			// A widget loaded from an existing dictionary keeps its own /BS; only the focus and
			// blur actions are read here.
			annotationType = PdfAnnotationType.Widget;
			LoadActions();
		}

		/// <summary>
		/// Field that this widget belongs to.
		/// </summary>
		public PdfField Field
		{
			get { return _parent; }
			internal set { _parent = value; }
		}

		/// <summary>
		/// Gets or sets action performed when the field widget acquire input focus.
		/// </summary>
		public PdfAction Focus
		{
			get { return _focusAction; }
			set
			{
				_focusAction = value;
				// The action is written into the additional-actions entry under /Fo, so the
				// dictionary and the cached field stay in step.
				this.SetAction("/Fo", _focusAction);
			}
		}

		/// <summary>
		/// Gets or sets action performed when the field widget lose input focus.
		/// </summary>
		public PdfAction Blur
		{
			get { return _blurAction; }
			set
			{
				_blurAction = value;
				this.SetAction("/Bl", _blurAction);
			}
		}

		/// <summary>
		/// Gets or sets field widget border.
		/// </summary>
		public PdfColor BorderColor
		{
			get
			{
				PdfColor pdfColor = null;
				// /MK /BC holds one, three or four components; any other count, or a missing
				// entry, yields null.
				var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					var pdfCosArray = pdfCosDictionary.GetArray("/BC", null);
					if (pdfCosArray != null)
					{
						var components = pdfCosArray.ToDoubleArray();
						switch (components.Length)
						{
							case 1:
								pdfColor = new PdfGrayColor(components[0]);
								break;

							case 3:
								// RGB components in the 0..1 range are scaled to bytes with
								// rounding, e.g. 0.5 gives (byte)(127.5 + 0.5) = 128.
								pdfColor = new PdfRgbColor(
									(byte)((255 * components[0]) + 0.5),
									(byte)((255 * components[1]) + 0.5),
									(byte)((255 * components[2]) + 0.5));
								break;

							case 4:
								pdfColor = new PdfCmykColor(components[0], components[1], components[2], components[3]);
								break;
						}
					}
				}
				return pdfColor;
			}
			set
			{
				if (value != null)
				{
					// Only gray, RGB and CMYK can be stored, because the getter rebuilds the color
					// from the component count alone.
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BorderColor", "BorderColor must be Gray, RGB or CMYK.");
					}
					var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (pdfCosDictionary == null)
					{
						pdfCosDictionary = new PdfCosDictionary();
						this.AnnotationDictionary[PdfNames.MK] = pdfCosDictionary;
					}
					var pdfColorComponents = value.ColorComponents;
					var pdfCosArray = new PdfCosArray(pdfColorComponents);
					pdfCosDictionary[PdfNames.BC] = pdfCosArray;
				}
				else
				{
					// Clearing removes /BC and drops the whole /MK when nothing else is left in
					// it, so no empty dictionary is written.
					var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						pdfCosDictionary[PdfNames.BC] = null;
						if (pdfCosDictionary.Count == 0)
						{
							this.AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets field widget border width.
		/// </summary>
		public double BorderWidth
		{
			get
			{
				// Falls back to 1 when there is no /BS or no /W, the same width the constructor
				// writes.
				double borderWidth = 1;
				var pdfCosDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					borderWidth = pdfCosDictionary.GetNumber("/W", 1);
				}
				return borderWidth;
			}
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("BorderWidth");
				}
				// Setting the current value writes nothing and skips the appearance refresh.
				if (value != BorderWidth)
				{
					var pdfCosDictionary = this.AnnotationDictionary[PdfNames.BS] as PdfCosDictionary;
					if (pdfCosDictionary == null)
					{
						pdfCosDictionary = new PdfCosDictionary();
						this.AnnotationDictionary[PdfNames.BS] = pdfCosDictionary;
						// A border style dictionary created here gets style S, matching the one
						// the constructor builds.
						pdfCosDictionary[PdfNames.S] = PdfNames.S;
					}
					pdfCosDictionary[PdfNames.W] = new PdfCosNumber(value);
					RefreshAppearance();
				}
			}
		}

		/// <summary>
		/// Gets or sets field widget background.
		/// </summary>
		public PdfColor BackgroundColor
		{
			get
			{
				PdfColor pdfColor = null;
				var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					// Same decoding as BorderColor, but read from /MK /BG.
					var pdfCosArray = pdfCosDictionary.GetArray("/BG", null);
					if (pdfCosArray != null)
					{
						var components = pdfCosArray.ToDoubleArray();
						switch (components.Length)
						{
							case 1:
								pdfColor = new PdfGrayColor(components[0]);
								break;

							case 3:
								pdfColor = new PdfRgbColor(
									(byte)((255 * components[0]) + 0.5),
									(byte)((255 * components[1]) + 0.5),
									(byte)((255 * components[2]) + 0.5));
								break;

							case 4:
								pdfColor = new PdfCmykColor(components[0], components[1], components[2], components[3]);
								break;
						}
					}
				}
				return pdfColor;
			}
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("BackgroundColor", "BackgroundColor must be Gray, RGB or CMYK.");
					}
					var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (pdfCosDictionary == null)
					{
						pdfCosDictionary = new PdfCosDictionary();
						this.AnnotationDictionary[PdfNames.MK] = pdfCosDictionary;
					}
					var pdfColorComponents = value.ColorComponents;
					var pdfCosArray = new PdfCosArray(pdfColorComponents);
					pdfCosDictionary[PdfNames.BG] = pdfCosArray;
				}
				else
				{
					// Clearing removes /BG and drops /MK once it is empty, as BorderColor does.
					var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
					if (pdfCosDictionary != null)
					{
						pdfCosDictionary[PdfNames.BG] = null;
						if (pdfCosDictionary.Count == 0)
						{
							this.AnnotationDictionary[PdfNames.MK] = null;
						}
					}
				}
				this.RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets content color.
		/// </summary>
		public PdfColor TextColor
		{
			get
			{
				PdfColor pdfColor = null;
				var defaultAppearance = FormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
				// The /DA string is scanned from its end, so the last color operator in it wins.
				// For example, "/Helv 12 Tf 0 0 1 rg" yields blue.
				if (defaultAppearance != "")
				{
					var tokens = defaultAppearance.Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
					for (var i = tokens.Length - 1; i >= 0; i--)
					{
						switch (tokens[i])
						{
							case "g":
							{
								var gray = double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								pdfColor = new PdfGrayColor(gray);
								break;
							}

							// Operands are read backwards from the operator, so r holds the last
							// operand (blue) and b the first (red); passing (b, g, r) restores the
							// written order.
							case "rg":
							{
								var r = double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								var g = double.Parse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								var b = double.Parse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
								pdfColor = new PdfRgbColor((byte)((255 * b) + 0.5), (byte)((255 * g) + 0.5), (byte)((255 * r) + 0.5));
								break;
							}

							// Same backward read: c holds the fourth operand (K) and k the first
							// (C), so the constructor receives C, M, Y, K.
							case "k":
							{
								var c = double.Parse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture);
								var m = double.Parse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture);
								var y = double.Parse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture);
								var k = double.Parse(tokens[i - 4], NumberStyles.Float, CultureInfo.InvariantCulture);
								pdfColor = new PdfCmykColor(k, y, m, c);
								break;
							}

							// For sc, all numeric tokens just before the operator are collected
							// back to the first non-number, and their count (1, 3 or 4) picks the
							// color space. For example, "0.2 0.4 0.6 sc" yields RGB (51, 102,
							// 153).
							case "sc":
							{
								var components = new List<double>();
								for (var j = i - 1; j >= 0; j--)
								{
									double component;
									if (double.TryParse(tokens[j], NumberStyles.Float, CultureInfo.InvariantCulture, out component))
									{
										components.Insert(0, component);
									}
									else
									{
										break;
									}
								}
								switch (components.Count)
								{
									case 1:
										pdfColor = new PdfGrayColor(components[0]);
										break;

									case 3:
										pdfColor = new PdfRgbColor(
											(byte)((components[0] * 255) + 0.5),
											(byte)((components[1] * 255) + 0.5),
											(byte)((components[2] * 255) + 0.5));
										break;

									case 4:
										pdfColor = new PdfCmykColor(components[0], components[1], components[2], components[3]);
										break;
								}
								break;
							}
						}
						// Stops at the first operator that produced a color; unrecognised tokens
						// keep the scan going leftward.
						if (pdfColor != null)
						{
							break;
						}
					}
				}
				return pdfColor;
			}
			set
			{
				if (value != null)
				{
					if (value.ColorSpace.Type != PdfColorSpaceType.Gray && value.ColorSpace.Type != PdfColorSpaceType.Rgb && value.ColorSpace.Type != PdfColorSpaceType.Cmyk)
					{
						throw new ArgumentOutOfRangeException("TextColor", "TextColor must be Gray, RGB or CMYK.");
					}
				}
				// Null is accepted and leaves only the font part in /DA, which drops the color
				// operator.
				UpdateDefaultAppearance(_font, value);
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets rotation.
		/// </summary>
		public override int Rotation
		{
			get
			{
				var rotation = 0;
				var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
				if (pdfCosDictionary != null)
				{
					// /MK /R holds the rotation; it reads as 0 when absent.
					rotation = pdfCosDictionary.GetInteger("/R", 0);
				}
				return rotation;
			}
			set
			{
				// Only multiples of 90 from 0 to 270 are accepted; anything else, such as 45 or
				// 360, throws.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
					{
						if (value != Rotation)
						{
							var pdfCosDictionary = this.AnnotationDictionary[PdfNames.MK] as PdfCosDictionary;
							if (pdfCosDictionary == null)
							{
								pdfCosDictionary = new PdfCosDictionary();
								this.AnnotationDictionary[PdfNames.MK] = pdfCosDictionary;
							}
							pdfCosDictionary[PdfNames.R] = new PdfCosNumber(value);
							RefreshAppearance();
						}
					}
						break;

					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Gets or sets widget font.
		/// </summary>
		public PdfFont Font
		{
			get { return _font; }
			set
			{
				_font = value;
				// TrueType fonts have subsetting turned off before the font is referenced from
				// /DR.
				var trueTypeFont = _font as PdfTrueTypeFont;
				if (trueTypeFont != null)
				{
					trueTypeFont.CanSubset = false;
				}
				// The current TextColor is read back from /DA before /DA is rewritten, so changing
				// the font keeps the color.
				UpdateDefaultAppearance(_font, TextColor);
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets widget font used to create field appearance.
		/// </summary>
		public PdfFont AppearanceFont
		{
			get { return appearanceFont; }
			set { appearanceFont = value; }
		}

		internal override PdfStandardRectangle StandardRectangle
		{
			get
			{
				return base.StandardRectangle;
			}
			set
			{
				base.StandardRectangle = value;
				// Moving or resizing the widget rectangle regenerates the appearance to fit the
				// new size.
				RefreshAppearance();
			}
		}

		/// <summary>
		/// Gets or sets widget visibility.
		/// </summary>
		public PdfFieldWidgetVisibility Visibility
		{
			get
			{
				// The flags are checked in priority order: Hidden, then NoView, then Print. The
				// cleared state maps to VisibleNonPrintable.
				var visibility = PdfFieldWidgetVisibility.Visible;
				int value;
				if (Hidden)
				{
					value = 0;
				}
				else if (NoView)
				{
					value = 1;
				}
				else if (Print)
				{
					value = 3;
				}
				else
				{
					value = 2;
				}
				switch (value)
				{
					case 3:
						visibility = PdfFieldWidgetVisibility.Visible;
						break;

					case 2:
						visibility = PdfFieldWidgetVisibility.VisibleNonPrintable;
						break;

					case 1:
						visibility = PdfFieldWidgetVisibility.HiddenPrintable;
						break;

					case 0:
						visibility = PdfFieldWidgetVisibility.Hidden;
						break;
				}
				return visibility;
			}
			// The enum's integer value is stored directly as the /F flag word, replacing any other
			// flags.
			set { this.AnnotationDictionary[PdfNames.F] = new PdfCosNumber((int)value); }
		}

		/// <summary>
		/// Zero-based position of this widget among the widget annotations on its page, or -1 when
		/// it has no page.
		/// </summary>
		internal int WidgetOrder
		{
			get
			{
				var result = -1;
				if (page != null)
				{
					// Counts widgets up to and including this one. For example, [Link, Widget,
					// Text, this] gives -1, 0, 0, 1, so the result is 1.
					for (var i = 0; i < page.Annotations.Count; i++)
					{
						if (page.Annotations[i].Type == PdfAnnotationType.Widget)
						{
							result++;
						}
						if ((object)page.Annotations[i] == (object)this)
						{
							break;
						}
					}
				}
				return result;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				// Negative targets are clamped to 0. The move is expressed as the number of
				// annotation slots to pass, counting only widgets towards the target.
				var currentWidgetOrder = WidgetOrder;
				if (currentWidgetOrder != value && page != null)
				{
					var widgetOffset = value - currentWidgetOrder;
					var pos = 0;
					var widgetIndex = page.Annotations.IndexOf(this);
					// Moving earlier walks backwards; each step adds a slot, and each widget
					// passed brings the remaining widget offset one closer to zero.
					if (widgetOffset < 0)
					{
						for (var i = widgetIndex - 1; i >= 0; i--)
						{
							pos--;
							if (page.Annotations[i].Type == PdfAnnotationType.Widget)
							{
								widgetOffset++;
							}
							if (widgetOffset == 0)
							{
								break;
							}
						}
					}
					else
					{
						// Moving later walks forwards. For example, [this, Link, W, W] with target
						// 2 passes Link (pos 1), W (pos 2, offset 1) and W (pos 3, offset 0), so
						// pos is 3. A target past the last widget stops at the end of the list.
						for (var i = widgetIndex + 1; i < page.Annotations.Count; i++)
						{
							pos++;
							if (page.Annotations[i].Type == PdfAnnotationType.Widget)
							{
								widgetOffset--;
							}
							if (widgetOffset == 0)
							{
								break;
							}
						}
					}
					// pos is a relative slot count measured from the widget's current index, not
					// an absolute index.
					page.Annotations.MoveAnnotation(this, pos);
				}
			}
		}

		/// <summary>
		/// Performs merging field widget appearance with document appearance.
		/// Removes field widget after merge.
		/// </summary>
		public override void Flatten()
		{
			// The page is captured before the base flatten and reassigned after it, so the field
			// removal below runs against this widget's page.
			var widgetPage = Page;
			base.Flatten();
			page = widgetPage;

			// A field whose only widget is this one is removed from the page's fields entirely;
			// otherwise only this widget leaves the field.
			if (Field.Widgets.Count == 1)
			{
				widgetPage.Fields.Remove(Field);
			}
			else
			{
				Field.Widgets.Remove(this);
			}
			page = null;
		}

		internal override void LoadAppearance()
		{
			base.LoadAppearance();
			// The font resource name and size are pulled from the "name size Tf" operator in /DA.
			var defaultAppearance = "";
			double defaultAppearanceSize = 0;
			var defaultAppearanceValue = FormFieldHelper.GetDefaultAppearance(this.AnnotationDictionary);
			if (defaultAppearanceValue != "")
			{
				var tokens = defaultAppearanceValue.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// The loop does not stop at a match, so when /DA holds several Tf operators, the
				// leftmost one is kept.
				for (var i = tokens.Length - 1; i >= 0; i--)
				{
					if (tokens[i] == "Tf")
					{
						if ((i - 2) >= 0)
						{
							defaultAppearance = tokens[i - 2];
						}
						double.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out defaultAppearanceSize);
					}
				}
			}
			if (defaultAppearance != "")
			{
				// The resource name is resolved to a font dictionary; if none is found, _font is
				// left as it was.
				var fontDictionary = FormFieldHelper.FindFont(this.AnnotationDictionary, defaultAppearance);
				if (fontDictionary != null)
				{
					_font = PdfFont.FromCosDictionary(fontDictionary);
					if (_font != null)
					{
						// The size comes from /DA rather than from the font dictionary; it stays 0
						// when the size token does not parse.
						_font.Size = defaultAppearanceSize;
					}
				}
			}
		}

		internal override void LoadActions()
		{
			base.LoadActions();
			var pdfCosDictionary = this.AnnotationDictionary[PdfNames.AA] as PdfCosDictionary;
			if (pdfCosDictionary != null)
			{
				// Focus (/Fo) and blur (/Bl) actions are only loaded when an /AA dictionary
				// exists; otherwise the cached actions are left unset.
				this.InitAdditionalAction(pdfCosDictionary, "/Fo", ref _focusAction);
				this.InitAdditionalAction(pdfCosDictionary, "/Bl", ref _blurAction);
			}
		}

		/// <summary>
		/// Builds a /DA string such as "/F1 12 Tf 0 0 1 rg ". Numbers get up to six decimals, and
		/// each operator ends with a space.
		/// </summary>
		internal virtual string GetDefaultAppearance(PdfFont font, PdfColor textColor)
		{
			var daString = "";
			if (font != null)
			{
				daString = string.Format(CultureInfo.InvariantCulture, "{0} {1:0.######} Tf ", font.ResourceName, font.Size);
			}
			var colorCmd = "";
			if (textColor != null)
			{
				// The component count picks the operator: 1 gives g, 3 gives rg, 4 gives k. Any
				// other count emits no color.
				var n = textColor.CopyComponents(doubleBuffer, 0);
				switch (n)
				{
					case 1:
						colorCmd = string.Format(CultureInfo.InvariantCulture, "{0:0.######} g ", doubleBuffer[0]);
						break;

					case 3:
						colorCmd = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} rg ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2]);
						break;

					case 4:
						colorCmd = string.Format(CultureInfo.InvariantCulture, "{0:0.######} {1:0.######} {2:0.######} {3:0.######} k ", doubleBuffer[0], doubleBuffer[1], doubleBuffer[2], doubleBuffer[3]);
						break;
				}
			}
			return daString + colorCmd;
		}

		internal string GetDefaultAppearanceString(PdfFont font, PdfColor textColor)
		{
			// Non-virtual entry point that still dispatches to the overridable
			// GetDefaultAppearance.
			return GetDefaultAppearance(font, textColor);
		}

		internal PdfCosDictionary InternalObject => AttachOutline;

		/// <summary>
		/// Thin wrapper that routes to the overridable background painter.
		/// </summary>
		internal void DrawBackground(PdfAnnotationAppearance appearance)
		{
			UpdateAppearance(appearance);
		}

		/// <summary>
		/// Thin wrapper that routes to the overridable border painter and passes its insets back.
		/// </summary>
		internal double[] DrawBorder(PdfAnnotationAppearance appearance, bool usePadding)
		{
			return UpdateAppearance(appearance, usePadding);
		}

		internal void UpdateDefaultAppearance(PdfFont font, PdfColor textColor)
		{
			var defaultAppearance = GetDefaultAppearance(font, textColor);
			// /DA is replaced as a whole, so font and color must both be supplied even when only
			// one changes.
			this.AnnotationDictionary[PdfNames.DA] = new PdfCosString(defaultAppearance);
			if (font != null)
			{
				var daResources = this.AnnotationDictionary[PdfNames.DR] as PdfCosDictionary;
				if (daResources == null)
				{
					daResources = new PdfCosDictionary();
					this.AnnotationDictionary[PdfNames.DR] = daResources;
				}
				// A fresh font dictionary holding only this font replaces /DR /Font, so any other
				// entries previously under /Font are no longer referenced from /DR.
				var daFonts = new PdfCosDictionary();
				daFonts[font.ResourceName] = font.FontDictionary;
				daResources[PdfNames.Font] = daFonts;
			}
		}

		internal virtual void UpdateAppearance(PdfAnnotationAppearance appearance)
		{
			// With no background color nothing is drawn, and the appearance stays transparent.
			var c = BackgroundColor;
			if (c != null)
			{
				var width = appearance.Width;
				var height = appearance.Height;
				// Fills the full appearance box from (0,0) to (width,height), setting the fill
				// color space before its components.
				PdfOperatorWriter.WriteMoveTo(appearance.Graphics.ContentStream.InternalStream, 0, 0);
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, width, 0);
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, width, height);
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, 0, height);
				PdfOperatorWriter.WriteClosePath(appearance.Graphics.ContentStream.InternalStream);
				PdfOperatorWriter.WriteFillColorSpace(appearance.Graphics.ContentStream.InternalStream, c.ColorSpace.ResourceName);
				var n = c.CopyComponents(doubleBuffer, 0);
				PdfOperatorWriter.WriteFillColor(appearance.Graphics.ContentStream.InternalStream, c.ColorSpace, doubleBuffer, 0, n);
				PdfOperatorWriter.WriteFill(appearance.Graphics.ContentStream.InternalStream);
			}
		}

		internal virtual double[] UpdateAppearance(PdfAnnotationAppearance appearance, bool usePadding)
		{
			var c = BorderColor;
			var width = BorderWidth;
			double bbLeftInset = 0;
			double bbBottomInset = 0;
			double bbRightInset = 0;
			double bbTopInset = 0;
			// A border is drawn only when it has a color and a positive width.
			if ((c != null) && (width > 0))
			{
				var appearanceWidth = appearance.Width;
				var appearanceHeight = appearance.Height;
				// The path is inset by half the line width so the stroke lies fully inside the
				// box. For width 2 on a 100×20 box, the corners are (1,1), (99,1), (99,19) and
				// (1,19).
				PdfOperatorWriter.WriteMoveTo(appearance.Graphics.ContentStream.InternalStream, width / 2, width / 2);
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, appearanceWidth - (width / 2), width / 2);
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, appearanceWidth - (width / 2), appearanceHeight - (width / 2));
				PdfOperatorWriter.WriteLineTo(appearance.Graphics.ContentStream.InternalStream, width / 2, appearanceHeight - (width / 2));
				PdfOperatorWriter.WriteClosePath(appearance.Graphics.ContentStream.InternalStream);
				PdfOperatorWriter.WriteStrokeColorSpace(appearance.Graphics.ContentStream.InternalStream, c.ColorSpace.ResourceName);
				var n = c.CopyComponents(doubleBuffer, 0);
				PdfOperatorWriter.WriteStrokeColor(appearance.Graphics.ContentStream.InternalStream, c.ColorSpace, doubleBuffer, 0, n);
				PdfOperatorWriter.WriteLineWidth(appearance.Graphics.ContentStream.InternalStream, width);
				PdfOperatorWriter.WriteStroke(appearance.Graphics.ContentStream.InternalStream);
				// Each side's inset equals the full border width, giving content the space inside
				// the stroke.
				bbLeftInset = width;
				bbTopInset = bbLeftInset;
				bbRightInset = bbLeftInset;
				bbBottomInset = bbLeftInset;
			}
			// Insets are returned in the order bottom, right, top, left, and are all zero when no
			// border was drawn.
			return new[] { bbBottomInset, bbRightInset, bbTopInset, bbLeftInset };
		}
	}
}
