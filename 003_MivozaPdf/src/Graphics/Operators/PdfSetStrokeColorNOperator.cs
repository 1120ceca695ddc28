using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
	/// <summary>
	/// SCN operator.
	/// Same as SC but also supports Pattern, Separation, DeviceN and ICC color spaces.
	/// </summary>
	public class PdfSetStrokeColorNOperator : PdfContentStreamOperator
	{
		/// <summary>
		/// Both fields may be null; each operand is written only when present, and the keyword is
		/// always written.
		/// </summary>
		double[] components;
		PdfCosName patternName;

		/// <summary>
		/// Initializes a new instance of the PdfSetStrokeColorNOperator class.
		/// </summary>
		public PdfSetStrokeColorNOperator() : base(PdfContentStreamOperatorType.SetStrokeColorN) { }

		/// <summary>
		/// Initializes a new instance of the PdfSetStrokeColorNOperator class with specified parameters.
		/// </summary>
		/// <param name="colorComponents">The color component.</param>
		/// <param name="patternID">The ID of a pattern in the current resource dictionary.</param>
		public PdfSetStrokeColorNOperator(double[] colorComponents, PdfCosName patternID) : base(PdfContentStreamOperatorType.SetStrokeColorN)
		{
			components = colorComponents;
			patternName = patternID;
		}

		/// <summary>
		/// Gets or sets the color component.
		/// </summary>
		public double[] ColorComponents { get { return components; } set { components = value; } }

		/// <summary>
		/// Gets or sets the ID of a pattern in the current resource dictionary.
		/// </summary>
		public PdfCosName PatternID { get { return patternName; } set { patternName = value; } }

		internal override void Write(Stream stream)
		{
			// Numeric components come before the pattern name, matching the operand order of this
			// operator when a pattern is used.
			if (components != null)
			{
				PdfTokenWriter.WriteNumber(stream, components);
			}
			if (patternName != null)
			{
				PdfTokenWriter.WriteAscii(stream, patternName.Value);
				stream.WriteByte((byte)' ');
			}
			// Outside both checks, so the keyword is written even with no operands.
			base.Write(stream);
		}
	}
}
