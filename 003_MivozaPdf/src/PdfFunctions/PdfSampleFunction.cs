/*
 * Evaluates a sampled function stored as a COS stream dictionary. The properties read and write
 * the Size, Encode, Decode, BitsPerSample and Order entries and the stream bytes. Calculate clips
 * each input to Domain and maps it through Encode onto the sample grid. It then interpolates
 * linearly between neighbouring grid samples, maps the result through Decode and clips it to
 * Range. LoadSamples decodes the sample table on the first Calculate and caches it in sampleValues
 * as values normalized to 0..1. Setting Samples, Size or BitsPerSample afterwards does not rebuild
 * that cache.
 */
using System;
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;
using Cos = Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// Represents sample type of PDF function.
    /// </summary>
    /// <remarks>
    /// <para>Sample functions use a table of sample values (or samples) to define a function.</para>
    /// <para>For more information on sample function, see PDF Reference Manual, Version 1.6, Section 3.9.2, "Type 0 (Sampled) Functions".</para>
    /// </remarks>
    public class PdfSampleFunction : PdfFunction
    {
        /// <summary>
        /// Cache of decoded samples, filled by LoadSamples and reused by every later Calculate. Its
        /// length is OutputCount times the product of the Size entries. Output index varies
        /// fastest, then the first input dimension, then the next.
        /// </summary>
        private double[] sampleValues;

        /// <summary>
        /// Wraps an existing dictionary as it stands; unlike the public constructors it writes no
        /// FunctionType entry.
        /// </summary>
        internal PdfSampleFunction(Cos.PdfCosDictionary dictionary) : base(dictionary)
        {
        }

        /// <summary>
        ///  Initializes a new instance of the Mivoza.Pdf.PdfFunctions.PdfSampleFunction class.
        /// </summary>
        public PdfSampleFunction()
        {
            // Type 0 marks the dictionary as a sampled function.
            CosDictionary[PdfNames.FunctionType] = new Cos.PdfCosNumber(0);
        }

        /// <summary>
        ///  Initializes a new instance of the Mivoza.Pdf.PdfFunctions.PdfSampleFunction class.
        /// </summary>
        /// <param name="size">Required. An array of m positive integers specifying the number of samples in each input dimension of the sample table.</param>
        /// <param name="bitsPerSample">Required. The number of bits used to represent each sample. (If the function has multiple output values, each one occupies BitsPerSample
        /// bits.) Valid values are 1, 2, 4, 8, 12, 16, 24, and 32.</param>
        /// <param name="interpolationMode">The order of interpolation between samples.</param>
        /// <param name="encode">An array of 2 × m numbers specifying the linear mapping of input values into the domain of the function's sample table.</param>
        /// <param name="decode">An array of 2 × n numbers specifying the linear mapping of sample values into the range appropriate for the function's output values.</param>
        /// <param name="samples">Required. A sequence of bytes containing the sample values.</param>
        /// <exception cref="System.ArgumentNullException">The size or samples is null.</exception>
        public PdfSampleFunction(int[] size, int bitsPerSample, PdfFunctionInterpolationMode interpolationMode, double[] encode, double[] decode, byte[] samples)
            : this()
        {
            // Entries are written in this order, so a null samples argument throws only after
            // Size, BitsPerSample, Order, Encode and Decode are already stored; a null size throws
            // before anything is written.
            Size = size;
            BitsPerSample = bitsPerSample;
            InterpolationMode = interpolationMode;
            Encode = encode;
            Decode = decode;
            Samples = samples;
        }

        /// <summary>
        /// Gets byte array containing the samples of the function.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null.</exception>
        public byte[] Samples
        {
            get
            {
                Cos.PdfCosStream stream = CosDictionary as Cos.PdfCosStream;
                return stream.Stream;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Samples");
                }

                Cos.PdfCosStream stream = CosDictionary as Cos.PdfCosStream;
                stream.Stream = value;
            }
        }

        /// <summary>
        /// Gets an array of m positive integers specifying the number of samples in each input dimension of the sample table.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">The value is null</exception>
        public int[] Size
        {
            get
            {
                int[] size = null;
                Cos.PdfCosArray sizeArray = CosDictionary[PdfNames.Size] as Cos.PdfCosArray;
                if (sizeArray != null)
                {
                    // ConnectNode turns the COS array into the int[] of per-dimension sample
                    // counts; a missing or non-array entry yields null.
                    size = sizeArray.ConnectNode();
                }

                return size;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("Size");
                }

                CosDictionary[PdfNames.Size] = new Cos.PdfCosArray(value);
            }
        }

        /// <summary>
        /// Gets an array of 2 × m numbers specifying the linear mapping of input values into the domain of the function's sample table.
        /// </summary>
        public double[] Encode
        {
            get
            {
                double[] encode = null;
                Cos.PdfCosArray encodeArray = CosDictionary[PdfNames.Encode] as Cos.PdfCosArray;
                if (encodeArray != null)
                {
                    // LoadIcon turns the COS array into doubles; a missing or non-array entry
                    // yields null.
                    encode = encodeArray.LoadIcon();
                }

                return encode;
            }
            set
            {
                if (value != null)
                {
                    CosDictionary[PdfNames.Encode] = new Cos.PdfCosArray(value);
                }
                else
                {
                    // Clearing the entry makes Calculate fall back to the default mapping of each
                    // input onto 0 .. Size[i] - 1.
                    CosDictionary[PdfNames.Encode] = null;
                }
            }
        }

        /// <summary>
        /// Gets an array of 2 × n numbers specifying the linear mapping of sample values into the range appropriate for the function's output values.
        /// </summary>
        public double[] Decode
        {
            get
            {
                double[] decode = null;
                Cos.PdfCosArray decodeArray = CosDictionary[PdfNames.Decode] as Cos.PdfCosArray;
                if (decodeArray != null)
                {
                    decode = decodeArray.LoadIcon();
                }

                return decode;
            }
            set
            {
                if (value != null)
                {
                    CosDictionary[PdfNames.Decode] = new Cos.PdfCosArray(value);
                }
                else
                {
                    // Clearing the entry makes Calculate fall back to using Range as the decode
                    // mapping.
                    CosDictionary[PdfNames.Decode] = null;
                }
            }
        }

        /// <summary>
        /// Gets the number of bits used to represent each sample.
        /// </summary>
        public int BitsPerSample
        {
            get
            {
                // A missing entry reads as 0, which matches no case in LoadSamples, so every
                // cached sample stays 0.
                return CosDictionary.GetEntryAsInt("/BitsPerSample", 0);
            }
            set
            {
                CosDictionary[PdfNames.BitsPerSample] = new Cos.PdfCosNumber(value);
            }
        }

        /// <summary>
        /// Gets the interpolation mode.
        /// </summary>
        public PdfFunctionInterpolationMode InterpolationMode
        {
            get
            {
                // Order defaults to 1 when absent. Calculate never reads it and always
                // interpolates linearly.
                return (PdfFunctionInterpolationMode)CosDictionary.GetEntryAsInt("/Order", 1);
            }
            set
            {
                CosDictionary[PdfNames.Order] = new Cos.PdfCosNumber((int)value);
            }
        }

        /// <inheritdoc />
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override double[] Calculate(double[] input)
        {
            // Scratch arrays sized for at most 32 input dimensions; the check below rejects more.
            int[] lowerIndex = new int[32];
            int[] upperIndex = new int[32];
            int[] strides = new int[32];
            double[] fractions = new double[32];
            double value;
            int index;

            int[] size = Size;
            int inputCount = InputCount;
            int outputCount = OutputCount;
            // Validates the dimensions, throwing before any sample is read if Size, InputCount or
            // OutputCount are unusable.
            int sampleCount = GetSampleCount(size, inputCount, outputCount);
            double[] output = new double[outputCount];
            double[] domain = Domain;
            double[] range = Range;

            // Rejects missing input, Domain or Range, or arrays too short for the declared counts,
            // so later indexing stays in bounds.
            if (inputCount > lowerIndex.Length || input == null || input.Length < inputCount
                || domain == null || domain.Length < 2 * inputCount
                || range == null || range.Length < 2 * outputCount)
            {
                throw new InvalidOperationException("The sampled function dictionary is not valid.");
            }

            // Lazy load: the stream is decoded only once per instance.
            if (sampleValues == null)
            {
                LoadSamples();
            }

            // Guards against a cache built from an earlier, smaller Size.
            if (sampleValues.Length < sampleCount)
            {
                throw new InvalidOperationException("The sample table does not match the sampled function dictionary.");
            }

            double[] encode = Encode;
            if (encode == null)
            {
                // Default Encode maps the domain onto the full grid, e.g. Size 5 gives the pair
                // [0, 4].
                encode = new double[2 * inputCount];
                for (index = 0; index < inputCount; index++)
                {
                    encode[2 * index] = 0;
                    encode[2 * index + 1] = size[index] - 1;
                }
            }

            double[] decode = Decode;
            if (decode == null)
            {
                // Default Decode copies Range, so a normalized sample of 0 maps to the range
                // minimum and 1 to its maximum.
                decode = new double[2 * outputCount];
                for (index = 0; index < outputCount; index++)
                {
                    decode[2 * index] = range[2 * index];
                    decode[2 * index + 1] = range[2 * index + 1];
                }
            }

            if (encode.Length < 2 * inputCount || decode.Length < 2 * outputCount)
            {
                throw new InvalidOperationException("The sampled function dictionary is not valid.");
            }

            for (index = 0; index < inputCount; index++)
            {
                // Clip to the domain pair, then map from the domain pair to the encode pair.
                value = input[index] > domain[2 * index + 1] ? domain[2 * index + 1] : (input[index] < domain[2 * index] ? domain[2 * index] : input[index]);
                value = MathHelper.Interpolate(value, domain[2 * index], domain[2 * index + 1], encode[2 * index], encode[2 * index + 1]);
                // Clipping to 0 .. Size-1 keeps both neighbouring indices inside the table. A
                // mapped value of 2.4 gives lower 2, upper 3 and fraction 0.4. A value exactly on
                // a grid point gives lower == upper and fraction 0.
                value = value > size[index] - 1 ? size[index] - 1 : (value < 0 ? 0 : value);
                lowerIndex[index] = (int)Math.Floor(value);
                upperIndex[index] = (int)Math.Ceiling(value);
                fractions[index] = value - lowerIndex[index];
            }

            // Stride of dimension k is OutputCount times the sizes of all earlier dimensions, e.g.
            // 3 outputs and Size [4, 5] give strides [3, 12], so sample (i, j, out) sits at i*3 +
            // j*12 + out.
            strides[0] = outputCount;
            for (index = 1; index < inputCount; index++)
            {
                strides[index] = strides[index - 1] * size[index - 1];
            }

            for (index = 0; index < outputCount; index++)
            {
                // The one- and two-input branches inline the same arithmetic that
                // InterpolateSamples does recursively.
                if (inputCount == 1)
                {
                    double low = sampleValues[lowerIndex[0] * outputCount + index];
                    double high = sampleValues[upperIndex[0] * outputCount + index];
                    double interpolated = low + (high - low) * fractions[0];
                    // The interpolated sample lies in 0..1 and is mapped from [0, 1] onto this
                    // output's decode pair, then clipped to its range pair.
                    output[index] = MathHelper.Interpolate(interpolated, 0, 1, decode[2 * index], decode[2 * index + 1]);
                    output[index] = output[index] > range[2 * index + 1] ? range[2 * index + 1] : (output[index] < range[2 * index] ? range[2 * index] : output[index]);
                }
                else if (inputCount == 2)
                {
                    // Bilinear case: interpolate along the first dimension in the lower and upper
                    // rows of the second, then between those rows.
                    int firstStride = outputCount;
                    int secondStride = firstStride * size[0];
                    double lowLow = sampleValues[lowerIndex[0] * firstStride + lowerIndex[1] * secondStride + index];
                    double highLow = sampleValues[upperIndex[0] * firstStride + lowerIndex[1] * secondStride + index];
                    double lowHigh = sampleValues[lowerIndex[0] * firstStride + upperIndex[1] * secondStride + index];
                    double highHigh = sampleValues[upperIndex[0] * firstStride + upperIndex[1] * secondStride + index];
                    double lowRow = lowLow + (highLow - lowLow) * fractions[0];
                    double highRow = lowHigh + (highHigh - lowHigh) * fractions[0];
                    double interpolated = lowRow + (highRow - lowRow) * fractions[1];
                    output[index] = MathHelper.Interpolate(interpolated, 0, 1, decode[2 * index], decode[2 * index + 1]);
                    output[index] = output[index] > range[2 * index + 1] ? range[2 * index + 1] : (output[index] < range[2 * index] ? range[2 * index] : output[index]);
                }
                else
                {
                    // Starts at the highest dimension; recursion descends to dimension 0, reading
                    // 2^inputCount samples.
                    value = InterpolateSamples(sampleValues, strides, lowerIndex, upperIndex, fractions, inputCount - 1, index);
                    output[index] = MathHelper.Interpolate(value, 0, 1, decode[2 * index], decode[2 * index + 1]);
                    output[index] = output[index] > range[2 * index + 1] ? range[2 * index + 1] : (output[index] < range[2 * index] ? range[2 * index] : output[index]);
                }
            }

            return output;
        }

        /// <summary>
        /// Offset accumulates the position of the chosen corner in all higher dimensions. At each
        /// level the lower and upper neighbours are blended by that dimension's fraction.
        /// </summary>
        private double InterpolateSamples(double[] samples, int[] strides, int[] lowerIndex, int[] upperIndex, double[] fractions, int dimension, int offset)
        {
            double low, high;
            int lowOffset = lowerIndex[dimension] * strides[dimension] + offset,
                highOffset = upperIndex[dimension] * strides[dimension] + offset;

            // Dimension 0 reads the two neighbouring samples directly; their offsets already
            // include the output index passed from Calculate.
            if (dimension == 0)
            {
                low = samples[lowOffset];
                high = samples[highOffset];
            }
            else
            {
                low = InterpolateSamples(samples, strides, lowerIndex, upperIndex, fractions, dimension - 1, lowOffset);
                high = InterpolateSamples(samples, strides, lowerIndex, upperIndex, fractions, dimension - 1, highOffset);
            }

            return low + (high - low) * fractions[dimension];
        }

        /// <summary>
        /// Returns OutputCount times the product of the sizes, e.g. Size [4, 5] with 3 outputs
        /// gives 60. The checked multiply raises OverflowException instead of wrapping.
        /// </summary>
        private static int GetSampleCount(int[] size, int inputCount, int outputCount)
        {
            if (inputCount < 1 || outputCount < 1 || size == null || size.Length < inputCount)
            {
                throw new InvalidOperationException("The sample table dimensions are not valid.");
            }

            int count = outputCount;
            for (int index = 0; index < inputCount; index++)
            {
                if (size[index] < 1)
                {
                    throw new InvalidOperationException("The sample table dimensions are not valid.");
                }

                count = checked(count * size[index]);
            }

            return count;
        }

        private void LoadSamples()
        {
            int index = 0, inputCount = InputCount;
            int[] size = Size;
            int count = GetSampleCount(size, inputCount, OutputCount);

            // Reads from the dictionary's DecodedStream rather than the Samples bytes.
            Stream stream = (CosDictionary as Cos.PdfCosStream).DecodedStream;
            int bitsPerSample = BitsPerSample;
            // The long product avoids int overflow: 60 samples of 12 bits need 720 bits, i.e. at
            // least 90 bytes. Non-seekable streams skip this check.
            if (stream.CanSeek && (long)count * bitsPerSample > stream.Length * 8)
            {
                throw new InvalidOperationException("The sample stream does not contain enough data for the sample table.");
            }

            sampleValues = new double[count];

            // Sizes 1, 2, 4 and 12 use the bit reader, while 8, 16, 24 and 32 read whole bytes
            // straight from the stream.
            BitStreamReader reader = new BitStreamReader(stream);
            double sample = 0;
            uint bits = 0;
            for (index = 0; index < count; index++)
            {
                int sampleBits = bitsPerSample;
                switch (sampleBits)
                {
                    case 1:
                        // Each raw value is divided by 2^bits - 1 so the largest code maps to 1.0,
                        // e.g. a 12-bit 4095 gives 1.0 and 0 gives 0.0.
                        sample = reader.ReadBits(1);
                        break;
                    case 2:
                        sample = reader.ReadBits(2) / 3.0;
                        break;
                    case 4:
                        sample = reader.ReadBits(4) / 15.0;
                        break;

                    case 8:
                        sample = stream.ReadByte() / 255.0;
                        break;

                    case 12:
                        sample = reader.ReadBits(12) / 4095.0;
                        break;

                    case 16:
                        // Multi-byte samples are assembled most significant byte first.
                        bits = (uint)(stream.ReadByte() << 8);
                        bits |= (uint)stream.ReadByte();
                        sample = bits / (double)(65535);
                        break;

                    case 24:
                        bits = (uint)(stream.ReadByte() << 16);
                        bits |= (uint)(stream.ReadByte() << 8);
                        bits |= (uint)stream.ReadByte();
                        sample = bits / (double)(16777215);
                        break;

                    case 32:
                        // A uint holds all 32 bits without a sign, so the full code range divides
                        // cleanly by 4294967295.
                        bits = (uint)(stream.ReadByte() << 24);
                        bits |= (uint)(stream.ReadByte() << 16);
                        bits |= (uint)(stream.ReadByte() << 8);
                        bits |= (uint)stream.ReadByte();
                        sample = bits / (double)(4294967295);
                        break;
                }

                // Every sample is stored normalized; Decode gives it its final scale in Calculate.
                sampleValues[index] = sample;
            }
        }
    }
}
