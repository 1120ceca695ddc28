/*
 * Rebuilds an interleaved integer signal from its low-pass and high-pass subband samples by
 * undoing the reversible 5/3 lifting steps, with symmetric extension at both ends. The
 * object-typed overrides cast their arrays to int[] and forward to the typed overloads, so any
 * other array type throws on the cast. Each typed overload first rebuilds the samples taken from
 * the low band, then rebuilds the samples between them from the high band, using the values it
 * just wrote. The two overloads differ only in whether the output starts with a low-pass or a
 * high-pass sample.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class WaveletSynthesisFilter5x3 : WaveletSynthesisFilter
    {
        internal override int AnalysisLowNegSupport
        {
            get { return 2; }
        }

        internal override int AnalysisLowPosSupport
        {
            get { return 2; }
        }

        internal override int AnalysisHighNegSupport
        {
            get { return 1; }
        }

        internal override int AnalysisHighPosSupport
        {
            get { return 1; }
        }

        internal override int SynthesisLowNegSupport
        {
            get { return 1; }
        }

        internal override int SynthesisLowPosSupport
        {
            get { return 1; }
        }

        internal override int SynthesisHighNegSupport
        {
            get { return 2; }
        }

        internal override int SynthesisHighPosSupport
        {
            get { return 2; }
        }

        internal override int ImplementationType
        {
            get { return IntLiftFilter; }
        }

        internal override bool IsReversible
        {
            get { return true; }
        }

        internal override int DataType
        {
            get { return 3; }
        }

        internal override void SynthesizeLowPass(object lowSignal, int lowOffset, int lowLength, int lowStep, object highSignal, int highOffset, int highLength, int highStep, object outSignal, int outOffset, int outStep)
        {
            // A non-int[] argument fails here with an InvalidCastException.
            SynthesizeLowPass((int[])lowSignal, lowOffset, lowLength, lowStep, (int[])highSignal, highOffset, highLength, highStep, (int[])outSignal, outOffset, outStep);
        }

        internal override void SynthesizeHighPass(object lowSignal, int lowOffset, int lowLength, int lowStep, object highSignal, int highOffset, int highLength, int highStep, object outSignal, int outOffset, int outStep)
        {
            SynthesizeHighPass((int[])lowSignal, lowOffset, lowLength, lowStep, (int[])highSignal, highOffset, highLength, highStep, (int[])outSignal, outOffset, outStep);
        }

        internal void SynthesizeLowPass(int[] lowSignal, int lowOffset, int lowLength, int lowStep, int[] highSignal, int highOffset, int highLength, int highStep, int[] outSignal, int outOffset, int outStep)
        {
            int i;
            // The variable even holds the total output length, not a parity flag.
            int even = lowLength + highLength;
            int k2 = 2 * outStep;

            int n1 = lowOffset;
            int sa1 = highOffset;
            int l1 = outOffset;
            if (even > 1)
            {
                // At the left edge the missing H[-1] mirrors to H[0], so (2*H[0]+2)>>2 reduces to
                // (H[0]+1)>>1.
                outSignal[l1] = lowSignal[n1] - ((highSignal[sa1] + 1) >> 1);
            }
            else
            {
                // With a single sample there is no high band to subtract, so the low sample passes
                // through unchanged.
                outSignal[l1] = lowSignal[n1];
            }

            n1 += lowStep;
            sa1 += highStep;
            l1 += k2;

            // Every even-position output waits until this pass is done, because the odd-position
            // pass below reads both of its neighbours.
            for (i = 2; i < even - 1; i += 2)
            {
                outSignal[l1] = lowSignal[n1] - ((highSignal[sa1 - highStep] + highSignal[sa1] + 2) >> 2);
                n1 += lowStep;
                sa1 += highStep;
                l1 += k2;
            }

            // For an odd total length the last even sample has only a left high neighbour, which
            // mirrors onto itself and counts twice.
            if (even % 2 == 1 && even > 2)
            {
                outSignal[l1] = lowSignal[n1] - ((2 * highSignal[sa1 - highStep] + 2) >> 2);
            }

            sa1 = highOffset;
            l1 = outOffset + outStep;
            // Worked example: L={5,7} and H={2,-1} give x0=4 and x2=7, then x1=2+((4+7)>>1)=7 and
            // x3=-1+7=6, so the output is {4,7,7,6}.
            for (i = 1; i < even - 1; i += 2)
            {
                outSignal[l1] = highSignal[sa1] + ((outSignal[l1 - outStep] + outSignal[l1 + outStep]) >> 1);
                sa1 += highStep;
                l1 += k2;
            }

            // For an even total length the last odd sample has no right neighbour, and (2*x)>>1
            // reduces to the left neighbour alone.
            if (even % 2 == 0 && even > 1)
            {
                outSignal[l1] = highSignal[sa1] + outSignal[l1 - outStep];
            }
        }

        internal void SynthesizeHighPass(int[] lowSignal, int lowOffset, int lowLength, int lowStep, int[] highSignal, int highOffset, int highLength, int highStep, int[] outSignal, int outOffset, int outStep)
        {
            int i;
            int even = lowLength + highLength;
            int k2 = 2 * outStep;

            int n1 = lowOffset;
            int sa1 = highOffset;
            // Here the output starts with a high-pass sample, so the low band fills the odd
            // positions.
            int l1 = outOffset + outStep;

            for (i = 1; i < even - 1; i += 2)
            {
                outSignal[l1] = lowSignal[n1] - ((highSignal[sa1] + highSignal[sa1 + highStep] + 2) >> 2);
                n1 += lowStep;
                sa1 += highStep;
                l1 += k2;
            }

            
            if (even > 1 && even % 2 == 0)
            {
                outSignal[l1] = lowSignal[n1] - ((2 * highSignal[sa1] + 2) >> 2);
            }
            

            sa1 = highOffset;

            l1 = outOffset;
            if (even > 1)
            {
                outSignal[l1] = highSignal[sa1] + outSignal[l1 + outStep];
            }
            else
            {
                // A lone high-pass sample is halved.
                outSignal[l1] = highSignal[sa1] >> 1;
            }

            l1 += k2;
            sa1 += highStep;

            // These even-position samples depend on the odd positions written in the first loop,
            // so the two loops must stay in this order.
            for (i = 2; i < even - 1; i += 2)
            {
                outSignal[l1] = highSignal[sa1] + ((outSignal[l1 - outStep] + outSignal[l1 + outStep]) >> 1);
                l1 += k2;
                sa1 += highStep;
            }

            if (even % 2 == 1 && even > 1)
            {
                outSignal[l1] = highSignal[sa1] + outSignal[l1 - outStep];
            }
        }

        internal override bool IsSameAsFullTransform(int tailOverlap, int headOverlap, int inputLength)
        {
            // An even length needs two samples of tail overlap and one of head overlap. An odd
            // length needs two of each.
            if (inputLength % 2 == 0)
            {
                if (tailOverlap >= 2 && headOverlap >= 1)
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (tailOverlap >= 2 && headOverlap >= 2)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
