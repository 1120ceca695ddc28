/*
 * Wraps a sort dictionary, either created new with its Type set or taken from existing document
 * data, and reads and writes its entries under PdfNames.A and PdfNames.S. Each getter accepts
 * either a single value or an array and turns it into a .NET array. The setters store arrays.
 * PdfDictionary and CosDictionary return the same dictionary, so changes made through the
 * properties are visible there.
 */
namespace Mivoza.Pdf.Portfolios
{
	using System;
	using Mivoza.Pdf;
	using Mivoza.Pdf.Core;
	using Mivoza.Pdf.Core.Cos;


	/// <summary>
	/// Used to specify portfolio sort order.
	/// </summary>
	public class PdfPortfolioSortInformation
	{
		#region Private and Internal Fields

		private PdfCosDictionary sortDictionary;

		#endregion

		#region Constructors and Destructor

		///<summary>
		///Creates new PdfPortfolioSortInformation instance.
		///</summary>
		public PdfPortfolioSortInformation()
		{
			sortDictionary = new PdfCosDictionary();
			sortDictionary[PdfNames.Type] = PdfNames.CollectionSort;
		}

		/// <summary>
		/// Keeps a reference to the given dictionary, so the property setters change it in place.
		/// </summary>
		internal PdfPortfolioSortInformation(PdfCosDictionary sortDictionary)
		{
			this.sortDictionary = sortDictionary;
		}

		#endregion

		#region Internal Properties

		internal PdfCosDictionary PdfDictionary
		{
			get { return CosDictionary; }
		}

		internal PdfCosDictionary CosDictionary
		{
			get
			{
				return sortDictionary;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets portfolio sort ascending order.
		/// </summary>
		public bool[] Ascending
		{
			get
			{
				bool[] ascending = null;

				// A lone boolean is wrapped in a one-element array so both stored forms follow the
				// same path below.
				PdfCosArray orderArray = sortDictionary[PdfNames.A] as PdfCosArray;
				if (orderArray == null)
				{
					PdfCosBoolean orderBool = sortDictionary[PdfNames.A] as PdfCosBoolean;
					if (orderBool != null)
					{
						orderArray = new PdfCosArray();
						orderArray.Add(orderBool);
					}
				}
				if (orderArray != null)
				{
					ascending = new bool[orderArray.Length];
					for (int i = 0; i < ascending.Length; i++)
					{
						PdfCosBoolean orderBool = orderArray[i] as PdfCosBoolean;
						if (orderBool != null)
						{
							ascending[i] = orderBool.Value;
						}
						else
						{
							// Array elements that are not booleans read as true; for example,
							// [false 5] gives {false, true}.
							ascending[i] = true;
						}
					}
				}
				// Null when the entry is missing or is neither an array nor a boolean.
				return ascending;
			}
			set
			{
				// A null or empty value removes the entry instead of writing an empty array.
				if (value == null || value.Length == 0)
				{
					sortDictionary[PdfNames.A] = null;
				}
				else
				{
					PdfCosArray orderArray = new PdfCosArray();
					for  (int i = 0; i < value.Length; i++)
					{
						orderArray.Add(new PdfCosBoolean(value[i]));
					}
					sortDictionary[PdfNames.A] = orderArray;
				}
			}
		}

		/// <summary>
		/// Gets or sets portfolio sorting column names.
		/// </summary>
		public string[] SortFields
		{
			get
			{
				string[] fields = null;

				PdfCosArray fieldsArray = sortDictionary[PdfNames.S] as PdfCosArray;
				if (fieldsArray == null)
				{
					PdfCosName fieldName = sortDictionary[PdfNames.S] as PdfCosName;
					if (fieldName != null)
					{
						fieldsArray = new PdfCosArray();
						fieldsArray.Add(fieldName);
					}
				}
				if (fieldsArray != null)
				{
					fields = new string[fieldsArray.Length];
					for (int i = 0; i < fields.Length; i++)
					{
						string fieldName = fieldsArray.GetElementAsString(i);
						// The leading slash of the name's string form is dropped and escapes are
						// undone, so callers get the bare field name.
						if (fieldName.StartsWith("/"))
						{
							fieldName = fieldName.Substring(1);
						}
						fieldName = Pcl.PdfLexerUtils.UnescapeName(fieldName);
						fields[i] = fieldName;
					}
				}
				return fields;
			}
			set
            {
                // Unlike Ascending, a null or empty value throws instead of clearing the entry,
                // and ArgumentNullException is raised even for an empty array.
                if (value == null || value.Length == 0)
                {
                    throw new ArgumentNullException("SortFields", "SortFields property cannot be null or empty.");
                }

                PdfCosArray fieldsArray = new PdfCosArray();
                for (int i = 0; i < value.Length; i++)
                {
					// Each field is escaped and prefixed with a slash, reversing the getter's
					// steps.
					string fieldName = "/" + Pcl.PdfLexerUtils.EscapeName(value[i]);
                    fieldsArray.Add(new PdfCosName(fieldName));
                }
                sortDictionary[PdfNames.S] = fieldsArray;
            }
		} 

		#endregion

	}
}
