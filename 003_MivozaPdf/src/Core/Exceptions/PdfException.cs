namespace Mivoza.Pdf.Core.Exceptions
{
    /// <summary>
    /// The exception that is thrown when processing an PDF document fails.
    /// </summary>
    public class PdfException : System.Exception
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfException class.
        /// </summary>
        internal PdfException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when PDF document encryption fails.
    /// </summary>
    public class PdfEncryptionException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfEncryptionException class.
        /// </summary>
        internal PdfEncryptionException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfEncryptionException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfEncryptionException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when PDF document file specifications are wrong.
    /// </summary>
    public class PdfInvalidDataException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfInvalidDataException class.
        /// </summary>
        internal PdfInvalidDataException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfInvalidDataException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfInvalidDataException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when PDF flow layout is invalid.
    /// </summary>
    public class PdfInvalidFlowLayoutException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfInvalidFlowLayoutException class.
        /// </summary>
        internal PdfInvalidFlowLayoutException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfInvalidFlowLayoutException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfInvalidFlowLayoutException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when PDF page instructions are invalid.
    /// </summary>
    public class PdfInvalidPageContentException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfInvalidPageContentException class.
        /// </summary>
        public PdfInvalidPageContentException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfInvalidPageContentException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfInvalidPageContentException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when PDF document specified password is invalid.
    /// </summary>
    public class PdfInvalidPasswordException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfInvalidPasswordException class.
        /// </summary>
        internal PdfInvalidPasswordException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfInvalidPasswordException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfInvalidPasswordException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }

    /// <summary>
    /// The exception that is thrown when processing unsupported PDF document feature.
    /// </summary>
    public class PdfUnsupportedDataException : PdfException
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the PdfUnsupportedDataException class.
        /// </summary>
        internal PdfUnsupportedDataException(string message)
            : this(message, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PdfUnsupportedDataException class with a message and if exists with reference to the inner exception that is the cause of this exception.
        /// </summary>
        internal PdfUnsupportedDataException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        #endregion
    }
}
