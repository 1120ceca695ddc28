using System.Diagnostics.CodeAnalysis;
using System.IO;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Graphics.Operators
{
    /// <summary>
    /// Represents the &quot;Tc&quot; text object operator.
    /// </summary>
    public class PdfSetCharacterSpacingOperator : PdfContentStreamOperator
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCharacterSpacingOperator" /> class.
        /// </summary>
        public PdfSetCharacterSpacingOperator() : base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="PdfSetCharacterSpacingOperator" /> class.
        /// </summary>
        /// <param name="characterSpacing"></param>
        public PdfSetCharacterSpacingOperator(double characterSpacing) :
            base(PdfContentStreamOperatorType.SetCharacterSpacing)
        {
            // Any value, negative or zero included, is stored unchanged.
            _characterSpacing = characterSpacing;
        }

        double _characterSpacing;
        /// <summary>
        /// Gets or sets character spacing.
        /// </summary>
        public double CharacterSpacing
        {
            get { return _characterSpacing; }
            set { _characterSpacing = value; }
        }

        internal override void Write(Stream cosStream)
        {
            // One operand followed by the operator name.
            PdfTokenWriter.WriteNumber(cosStream, new double[] { _characterSpacing });
            base.Write(cosStream);
        }
    }
}
