using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content {
	/// <summary>
	/// Represents context used during content extraction.
	/// </summary>
	public class PdfContentExtractionContext {

		private ProcessContext processContext;
		private VisualObjectProcessContext visualObjectProcessContext;

		/// <summary>
		/// Creates an instance of PdfContentExtractionContext.
		/// </summary>
		public PdfContentExtractionContext( ) {
			// Both helpers are created once per context and reused for every extraction that
			// shares it.
			this.processContext = new ProcessContext( null );
			this.visualObjectProcessContext = new VisualObjectProcessContext( null );
		}

		internal ProcessContext ProcessContext {
			get { return this.processContext; }
		}

		/// <summary>
		/// Gets or sets text extraction options.
		/// </summary>
		public PdfTextExtractionOptions TextExtractionOptions {
			// Options live on the process context, so setting them here changes what ProcessContext
			// uses.
			get { return this.processContext.ExtractionOptions; }
			set { this.processContext.ExtractionOptions = value; }
		}

		internal VisualObjectProcessContext VisualObjectProcessContext {
			get { return this.visualObjectProcessContext; }
		}
	}
}
