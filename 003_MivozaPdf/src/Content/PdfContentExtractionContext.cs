using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Content {
	/// <summary>
	/// Represents context used during content extraction.
	/// </summary>
	public class PdfContentExtractionContext {

		private ProcessContext viewModel;
		private VisualObjectProcessContext view;

		/// <summary>
		/// Creates an instance of PdfContentExtractionContext.
		/// </summary>
		public PdfContentExtractionContext( ) {
			// Both helpers are created once per context and reused for every extraction that
			// shares it.
			this.viewModel = new ProcessContext( null );
			this.view = new VisualObjectProcessContext( null );
		}

		internal ProcessContext ToggleControl {
			get { return this.viewModel; }
		}

		/// <summary>
		/// Gets or sets text extraction options.
		/// </summary>
		public PdfTextExtractionOptions TextExtractionOptions {
			// Options live on the process context, so setting them here changes what ToggleControl
			// uses.
			get { return this.viewModel.ExtractionOptions; }
			set { this.viewModel.ExtractionOptions = value; }
		}

		internal VisualObjectProcessContext InsertServer {
			get { return this.view; }
		}
	}
}
