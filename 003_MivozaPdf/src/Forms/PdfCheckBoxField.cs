using System;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents PDF check box field. The <see cref="PdfCheckBoxField"/> type form field represents the 
	/// User Interface (UI) element which allows a user to quickly set a Boolean
	/// (true or false) response (also known as a two-state button). 
	/// In PDF, the check box button has two states, checked and unchecked. 
	/// Use <see cref="Checked"/> property to control check box state. 
	/// </summary>
	public class PdfCheckBoxField : PdfField
	{
		#region INTERNAL CONSTRUCTORS
		public PdfCheckBoxField(string name)
			: base(name)
		{
			// The base constructor does not validate, so the name is checked here before any
			// dictionary entry is written.
			ValidateName(name);

			Type = PdfFieldType.CheckBox;

			// Builds a combined field and widget dictionary that starts unchecked, with both AS
			// and V set to Off.
			FieldDictionary[PdfNames.FT] = PdfNames.Btn;
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			FieldDictionary[PdfNames.H] = PdfNames.I;
			FieldDictionary[PdfNames.AS] = PdfNames.Off;
			FieldDictionary[PdfNames.V] = PdfNames.Off;
			// A 1 by 1 placeholder rectangle that matches the 1 by 1 appearances created below.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0.0, 0.0, 1.0, 1.0 });
			// Annotation flag 4 is the Print flag.
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			FieldDictionary[PdfNames.T] = new PdfCosString(name);

			PdfCosDictionary BS = new PdfCosDictionary();
			BS[PdfNames.S] = PdfNames.S;
			BS[PdfNames.W] = new PdfCosNumber(1);

			FieldDictionary[PdfNames.BS] = BS;

			PdfCosDictionary n = new PdfCosDictionary();
			// The Yes entry here is the on state name of the normal appearance; its stream is
			// filled in later.
			n[PdfNames.Yes] = PdfCosNull.EnableSymbol;

			PdfCosDictionary ap = new PdfCosDictionary();
			ap[PdfNames.N] = n;

			FieldDictionary[PdfNames.AP] = ap;

			HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);

			// Must come after Subtype Widget is set so this dictionary becomes the single widget
			// at index 0.
			BuildWidgets();

			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);
			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
			// A new box draws the Check style, ZapfDingbats "4" in /MK /CA.
			(Widgets[0] as PdfCheckBoxWidget).CheckStyle = PdfCheckStyle.Check;

			(Widgets[0] as PdfCheckBoxWidget).CheckedStateNormalAppearance = new Mivoza.Pdf.Annotations.PdfAnnotationAppearance(1, 1);
			(Widgets[0] as PdfCheckBoxWidget).UncheckedStateNormalAppearance = new Mivoza.Pdf.Annotations.PdfAnnotationAppearance(1, 1);
		}

		internal PdfCheckBoxField(string fieldName, PdfCosDictionary dictionary, bool assignName)
			: base(fieldName)
		{
			Type = PdfFieldType.CheckBox;

			FieldDictionary = dictionary;

			// When the flag is set, the name given overrides the one derived from the dictionary's
			// T chain.
			if (assignName)
			{
				name = fieldName;
				HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
			}

			BuildWidgets();
		}
		#endregion
		#region PUBLIC PROPERTIES
		/// <summary>
		/// Gets or sets value indicating whether the check box field is checked or not.
		/// </summary>
		public bool Checked
		{
			get
			{
				bool result = false;

				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;

					// The field reads as checked if any of its widgets is checked.
					result = result || checkBoxWidget.Checked;
				}

				return result;
			}

			set
			{
				for (int i = 0; i < Widgets.Count; i++)
				{
					PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;

					checkBoxWidget.Checked = value;
				}
			}
		}
		#endregion
		#region PRIVATE METHODS
		/// <summary>
		/// Gets value of form field.
		/// </summary>
		/// <returns>Associated value with this field.</returns>
		protected override object GetFieldValue()
		{
			for (int i = 0; i < Widgets.Count; i++)
			{
				PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;

				// The export value of the first checked widget is the field value; an empty string
				// means none are checked.
				if (checkBoxWidget.Checked)
					return checkBoxWidget.ExportValue;
			}

			return "";
		}

		/// <summary>
		/// Sets a value to form field.
		/// </summary>
		/// <param name="value">Value to set. Value of <see cref="System.Boolean"/> type is considered as Checked property.</param>
		protected override void SetFieldValue(object value)
		{
			if (value == null)
			{
				Checked = false;
			}
			else
			{
				// Only an exact bool is treated as the checked state; any other value is matched
				// as text against export values.
				if (value.GetType() == typeof(bool))
				{
					Checked = (bool)value;
				}
				else
				{
					string stringValue = value.ToString();

					// Clear all widgets first so that at most one widget, the first with a
					// matching export value, ends up checked.
					Checked = false;

					for (int i = 0; i < Widgets.Count; i++)
					{
						PdfCheckBoxWidget checkBoxWidget = Widgets[i] as PdfCheckBoxWidget;

						if (checkBoxWidget.ExportValue == stringValue)
						{
							checkBoxWidget.Checked = true;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets the default value of the form field.
		/// </summary>
		/// <param name="value">Default value to set.</param>
		protected override void SetFieldDefaultValue(object value)
		{
			if (value != DefaultValue)
			{
				string newValue = (value != null) ? value.ToString() : "";

				// Stored as a name rather than a string, unlike the base class, because check box
				// values are state names.
				FieldDictionary[PdfNames.DV] = new PdfCosName(newValue);
			}
		}
		#endregion
		#region INTERNAL METHODS
		internal override void ImportFdfField(FdfField fdfField)
		{
			bool readOnly = ReadOnly;
			// Read-only is lifted while the value is applied and then restored, and the imported
			// flags are applied afterwards.
			ReadOnly = false;

			if (fdfField.Value.Length > 0)
			{
				// A leading slash is dropped, so "/Yes" is matched as "Yes".
				int offset = fdfField.Value.StartsWith("/") ? 1 : 0;
				Value = fdfField.Value.Substring(offset);
			}

			ReadOnly = readOnly;

			base.ImportFdfField(fdfField);
		}

		internal override void ImportXfdfField(FormFieldValueNode xfdfField)
		{
			bool readOnly = ReadOnly;
			ReadOnly = false;

			Value = xfdfField.Value;

			ReadOnly = readOnly;
		}
		#endregion
	}
}
