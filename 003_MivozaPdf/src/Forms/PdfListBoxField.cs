using System;

using System.Collections.Generic;

using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Core.Cos;

using Mivoza.Pdf.Graphics;

using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Represents a form field that is parsed into visual list box. List boxes support single and multi-select modes.
	/// </summary>
	public class PdfListBoxField : PdfListField
	{
		/// <summary>
		/// Constructs a PdfListBoxField instance with the specified name.
		/// </summary>
		/// <param name="name">A string containing the field name.</param>
		public PdfListBoxField(string name) : base(name)
		{
			ValidateName(name);

			Type = PdfFieldType.ListBox;

			FieldDictionary[PdfNames.FT] = PdfNames.Ch;
			
			FieldDictionary[PdfNames.Type] = PdfNames.Annot;
			
			FieldDictionary[PdfNames.Subtype] = PdfNames.Widget;
			
			// The rectangle starts at one unit square; callers set the real position.
			FieldDictionary[PdfNames.Rect] = new PdfCosArray(new double[] { 0, 0, 1, 1 });
			
			// Annotation flag 4 is Print in the PDF flag set.
			FieldDictionary[PdfNames.F] = new PdfCosNumber(4);
			
			FieldDictionary[PdfNames.T] = new PdfCosString(name);
			
			FieldDictionary[PdfNames.Opt] = new PdfCosArray();
			
			PdfCosDictionary bs = new PdfCosDictionary();
			bs[PdfNames.S] = PdfNames.S;
			bs[PdfNames.W] = new PdfCosNumber(1);
			FieldDictionary[PdfNames.BS] = bs;
			
			HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);

			BuildWidgets();

			Widgets[0].Font = new PdfStandardFont(PdfStandardFontFace.Helvetica, 10);

			Widgets[0].TextColor = new PdfRgbColor(0, 0, 0);
		}

		/// <summary>
		/// Constructs a PdfListBoxField instance from an existing field dictionary.
		/// </summary>
		/// <param name="name">A string containing the field name.</param>
		/// <param name="dictionary">The field dictionary.</param>
		/// <param name="pathEntryAdded">Indicates whether the field name is set from the specified name.</param>
		internal PdfListBoxField(string name, PdfCosDictionary dictionary, bool pathEntryAdded) : base(name)
		{			
			Type = PdfFieldType.ListBox;
			
			// check for option array
			PdfCosArray options = dictionary[PdfNames.Opt] as PdfCosArray;
			
			// if there is no options array create an empty one
			if (options == null)
			{
				options = new PdfCosArray();
				dictionary[PdfNames.Opt] = options;
			}
			
			FieldDictionary = dictionary;
			
			// The name and hierarchy are only set from the argument when the caller states the
			// path entry was added.
			if (pathEntryAdded == true)
			{
				this.name = name;

				HierarchyRoot = FormFieldHelper.SplitQualifiedName(FieldDictionary);
			}
			
			BuildWidgets();

			PopulateField();
		}
		
		/// <summary>
		/// Updates the field from the specified FDF field data.
		/// </summary>
		/// <param name="fdfField">Object that holds field data.</param>
		internal override void ImportFdfField(FdfField fdfField)
		{
			bool readOnly = ReadOnly;
			
			// Read-only is lifted just while the selection is set, then restored, so imported
			// values reach read-only fields.
			ReadOnly = false;
			
			// Update most common parameters
			ValueString = fdfField.Value;
				
			ReadOnly = readOnly;

			// call parent method
			base.ImportFdfField(fdfField);
			
			// update list box field flags
			if (fdfField.FieldFlags != long.MaxValue)
			{
				Sort = (fdfField.FieldFlags & 0x80000) == 0x80000;
				
				CommitOnSelectionChange = (fdfField.FieldFlags & 0x04000000) == 0x04000000;
			}
			else
			{
				if (fdfField.SetFieldFlags != long.MaxValue)
				{
					Sort = (fdfField.SetFieldFlags & 0x80000) == 0x80000;

					CommitOnSelectionChange = (fdfField.SetFieldFlags & 0x04000000) == 0x04000000;
				}
				
				if (fdfField.ClearFieldFlags != long.MaxValue)
				{
					// A bit present in the clear mask clears its flag; absent bits leave it unchanged.
					if ((fdfField.ClearFieldFlags & 0x80000) == 0x80000)
						Sort = false;
					
					if ((fdfField.ClearFieldFlags & 0x04000000) == 0x04000000)
						CommitOnSelectionChange = false;
				}
			}
		}

	}
}
