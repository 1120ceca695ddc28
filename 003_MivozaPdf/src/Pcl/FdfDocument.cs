using System.Collections.Generic;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Pcl
{
	/// <summary>
	/// FDF form data: the leaf fields of the /FDF /Fields tree with their values and flags.
	/// </summary>
	internal class FdfDocument
	{
		List<FdfField> fields = new List<FdfField>();

		/// <summary>
		/// Gets the field records.
		/// </summary>
		internal List<FdfField> Fields
		{
			get { return fields; }
		}

		/// <summary>
		/// Reads FDF data from the current position of the stream.
		/// </summary>
		internal static FdfDocument Load(Stream stream)
		{
			FdfDocument fdf = new FdfDocument();
			PdfFileParser reader = new PdfFileParser(stream);
			reader.PrintSymbol(stream.Position);
			reader.BuildDatabase();
			reader.AddIcon();
			reader.ClearBuilder();
			PdfCosDictionary root = (object)reader.SelectEditor as PdfCosDictionary;
			PdfCosDictionary fdfDictionary = root != null ? root[PdfNames.FDF] as PdfCosDictionary : null;
			PdfCosArray fieldsArray = fdfDictionary != null ? fdfDictionary[PdfNames.Fields] as PdfCosArray : null;
			if (fieldsArray != null)
			{
				fdf.AddFields(fieldsArray, "");
			}
			return fdf;
		}

		/// <summary>
		/// Walks the field tree depth-first and records the leaf fields, names joined by dots.
		/// </summary>
		void AddFields(PdfCosArray array, string prefix)
		{
			for (int i = 0; i < array.Length; i++)
			{
				PdfCosDictionary dictionary = array[i] as PdfCosDictionary;
				if (dictionary == null)
				{
					continue;
				}
				string name = dictionary.GetEntryAsString("/T", "");
				if (prefix != "")
				{
					name = prefix + "." + name;
				}
				PdfCosArray kids = dictionary[PdfNames.Kids] as PdfCosArray;
				if (kids != null && kids.Length > 0)
				{
					AddFields(kids, name);
					continue;
				}
				FdfField field = new FdfField();
				field.Name = name;
				field.Value = dictionary.GetEntryAsString("/V", "");
				field.FieldFlags = (long)dictionary.GetEntryAsNumber("/Ff", long.MaxValue);
				field.SetFieldFlags = (long)dictionary.GetEntryAsNumber("/SetFf", long.MaxValue);
				field.ClearFieldFlags = (long)dictionary.GetEntryAsNumber("/ClrFf", long.MaxValue);
				fields.Add(field);
			}
		}
	}
}
