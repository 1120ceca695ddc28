using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represent PDF document page labeling range.
	/// </summary>
	public class PdfPageLabelingRange
	{
        #region Internal Fields
		
        #endregion

        #region Private Statements

        /// <summary>
		/// Page labeling range dictionary.
		/// </summary>
		PdfCosDictionary _rangeDictionary;

        /// <summary>
        /// Page number.
        /// </summary>
        private int _pageNumber;

        #endregion Statements

        #region Building functions

        /// <summary>
        /// Initializes a new instance of the neq <see cref="PdfPageLabelingRange"/> class.
        /// </summary>
        public PdfPageLabelingRange()
        {
            _rangeDictionary = new PdfCosDictionary();

            // The document page number is held only in a field and is not written into the
            // dictionary.
            this.DocumentPageNumber = 0;
            this.LabelPageNumber = 1;
            this.Prefix = "";
            this.PageLabelNumberStyle = PdfPageLabelNumberStyle.Arabic;
        }

		/// <summary>
		/// Initializes a new instance of the internal <see cref="PdfPageLabelingRange"/> class.
		/// </summary>
		/// <param name="dictionary">Page labeling range dictionary.</param>
		internal PdfPageLabelingRange(PdfCosDictionary dictionary)
		{
			// A range loaded from a dictionary leaves DocumentPageNumber at 0.
			_rangeDictionary = dictionary;
		}
	
        #endregion
		#region Public Properties

		/// <summary>
		/// Gets or sets page labeling range dictionary.
		/// </summary>
		internal PdfCosDictionary CosDictionary
		{
			get { return RangeDictionary; }
		}

		internal PdfCosDictionary RangeDictionary
		{
			get { return _rangeDictionary; }
			set { _rangeDictionary = value; }
		}
		/// <summary>
		/// Gets or sets document page number.
		/// </summary>
		public int DocumentPageNumber
		{
			get { return _pageNumber; }
			set { _pageNumber = value; }
		}

		/// <summary>
		/// Gets or sets labeling page number.
		/// </summary>
		public int LabelPageNumber
		{
            // A missing St reads as 1, so labels start at 1 by default.
            get { return _rangeDictionary.GetEntryAsInt("/St", 1); }
            set { _rangeDictionary[PdfNames.St] = new PdfCosNumber(value); }
		}

		/// <summary>
		/// Gets or sets prefix.
		/// </summary>
		public string Prefix
		{
            get { return _rangeDictionary.GetEntryAsString("/P", ""); }
			set { _rangeDictionary[PdfNames.P] = new PdfCosString(value); }
		}

		/// <summary>
		/// Gets or sets page number style.
		/// </summary>
		public PdfPageLabelNumberStyle PageLabelNumberStyle
		{
			get
			{
				PdfPageLabelNumberStyle numberStyle = PdfPageLabelNumberStyle.None;

                // A missing or unknown S reads as None.
                string pageNumberStyle = _rangeDictionary.GetEntryAsString("/S", "");
                switch (pageNumberStyle)
				{
					case "/D":
						numberStyle = PdfPageLabelNumberStyle.Arabic;
						break;
					
                    case "/R":
						numberStyle = PdfPageLabelNumberStyle.UppercaseRoman;
						break;
					
                    case "/r":
						numberStyle = PdfPageLabelNumberStyle.LowercaseRoman;
						break;
					
                    case "/A":
						numberStyle = PdfPageLabelNumberStyle.UppercaseLetter;
						break;
					
                    case "/a":
						numberStyle = PdfPageLabelNumberStyle.LowercaseLetter;
						break;
				}
                
				return numberStyle;
			}
			set
			{
				// A style not listed below, such as None, writes a name built from an empty
				// string.
				string numberStyle = "";
				
                switch (value)
				{
					case PdfPageLabelNumberStyle.Arabic:
						numberStyle = "/D";
						break;
					
                    case PdfPageLabelNumberStyle.UppercaseRoman:
						numberStyle = "/R";
						break;
					
                    case PdfPageLabelNumberStyle.LowercaseRoman:
						numberStyle = "/r";
						break;
					
                    case PdfPageLabelNumberStyle.UppercaseLetter:
						numberStyle = "/A";
						break;
					
                    case PdfPageLabelNumberStyle.LowercaseLetter:
						numberStyle = "/a";
						break;
				}
                
				_rangeDictionary[PdfNames.S] = new PdfCosName(numberStyle);
			}
		}
	    #endregion

        #region Misc
		#endregion
        }
}
