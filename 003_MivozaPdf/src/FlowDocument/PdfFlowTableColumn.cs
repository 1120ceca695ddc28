using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.FlowDocument
{
	/// <summary>
	/// Represents column in visual table.
	/// </summary>
	public class PdfFlowTableColumn
	{
		#region Private fields

		private double width;
		private bool widthIsRelativeToTable;
		private PdfGraphicAlign horizontalAlign;
		private PdfGraphicAlign verticalAlign;
		private PdfBrush background;

		#endregion Private fields
		#region Constructors and Destructors

		/// <summary>
		/// Construct new instance.
		/// </summary>
		public PdfFlowTableColumn() : this(0.0)
		{
		}

		/// <summary>
		/// Construct new instance.
		/// </summary>
		/// <param name="source">Source object.</param>
		public PdfFlowTableColumn(PdfFlowTableColumn source)
		{
			// Copies every setting from the source column; the background brush is shared by
			// reference, not duplicated.
			this.width = source.width;
			this.widthIsRelativeToTable = source.widthIsRelativeToTable;
			this.horizontalAlign = source.horizontalAlign;
			this.verticalAlign = source.verticalAlign;
			this.background = source.background;
		}

		/// <summary>
		/// Construct new instance.
		/// </summary>
		/// <param name="width">Value in PostScript points.</param>
		public PdfFlowTableColumn(double width) : this(width, false)
		{
		}

		/// <summary>
		/// Construct new instance.
		/// </summary>
		/// <param name="width">Value of width.</param>
		/// <param name="widthIsRelativeToTable">Indicates that width is relative and should be recalcualted to whole table width.</param>
		public PdfFlowTableColumn(double width, bool widthIsRelativeToTable) : this(width, PdfGraphicAlign.Near, PdfGraphicAlign.Near, null)
		{
			// Runs after the four-argument constructor has set the flag to false, so the caller's
			// value wins.
			this.widthIsRelativeToTable = widthIsRelativeToTable;
		}

		/// <summary>
		/// Construct new instance.
		/// </summary>
		/// <param name="width">Value in PostScript points.</param>
		/// <param name="horizontalAlign">Column horizontal alignment.</param>
		/// <param name="verticalAlign">Column vertical alignment.</param>
		/// <param name="background">Background brush for column.</param>
		public PdfFlowTableColumn(double width, PdfGraphicAlign horizontalAlign, PdfGraphicAlign verticalAlign, PdfBrush background)
		{
			// Width is in points unless widthIsRelativeToTable is set, in which case it is a
			// percentage of the table width.
			this.width = width;
			this.widthIsRelativeToTable = false;
			this.horizontalAlign = horizontalAlign;
			this.verticalAlign = verticalAlign;
			this.background = background;
		}

		#endregion Constructors and Destructors
		#region Properties

		/// <summary>
		/// Gets or sets width in PostScript points.
		/// </summary>
		public double Width
		{
			get
			{
				return this.width;
			}

			set
			{
				this.width = value;
			}
		}

		/// <summary>
		/// Gets or sets value indicates that column width is measured in percentage relative to table width.
		/// </summary>
		public bool WidthIsRelativeToTable
		{
			get
			{
				return this.widthIsRelativeToTable;
			}

			set
			{
				this.widthIsRelativeToTable = value;
			}
		}

		/// <summary>
		/// Gets or sets horizontal align of cell content. Default is left(near).
		/// </summary>
		public PdfGraphicAlign HorizontalAlign
		{
			get
			{
				return this.horizontalAlign;
			}

			set
			{
				this.horizontalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets vertical align of cell content. Default is top(near).
		/// </summary>
		public PdfGraphicAlign VerticalAlign
		{
			get
			{
				return this.verticalAlign;
			}

			set
			{
				this.verticalAlign = value;
			}
		}

		/// <summary>
		/// Gets or sets background of cell. If null, no background will be drawn.
		/// </summary>
		public PdfBrush Background
		{
			get
			{
				return this.background;
			}

			set
			{
				this.background = value;
			}
		}

		#endregion Properties
	}
}
