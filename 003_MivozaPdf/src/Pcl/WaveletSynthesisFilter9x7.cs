namespace Mivoza.Pdf.Pcl
{
    internal class WaveletSynthesisFilter9x7 : WaveletSynthesisFilter
    {
        #region constants
        internal const double alpha = -1.5861343145370483;
        internal const double beta = -0.05298011749982834;
        internal const double delta = 0.4435068666934967;
        internal const double gamma = 0.8829110860824585;
        internal const double highScale = 1.2301740646362305;
        internal const double lowScale = 0.8128930926322937;
        #endregion

        internal override int DataType
        {
            get { return 4; }
        }

        internal override int AnalysisLowNegSupport
        {
            get { return 4; }
        }

        internal override int AnalysisLowPosSupport
        {
            get { return 4; }
        }

        internal override int AnalysisHighNegSupport
        {
            get { return 3; }
        }

        internal override int AnalysisHighPosSupport
        {
            get { return 3; }
        }

        internal override int SynthesisLowNegSupport
        {
            get { return 3; }
        }

        internal override int SynthesisLowPosSupport
        {
            get { return 3; }
        }

        internal override int SynthesisHighNegSupport
        {
            get { return 4; }
        }

        internal override int SynthesisHighPosSupport
        {
            get { return 4; }
        }

        internal override int ImplementationType
        {
            get { return FloatLiftFilter; }
        }

        internal override bool IsReversible
        {
            get { return false; }
        }

        internal void AllocateXmlFile(double[] activeContainer, int offset, int length, int count, double[] highPass, int stage, int step, int n, double[] lowPass, int firstLow, int k)
        {
            int i;
            int even = length + step;
            int k2 = 2 * k;
            
            int n1 = offset;
            int sa1 = stage;
            int l1 = firstLow;
            if (even > 1)
            {
                lowPass[l1] = activeContainer[n1] / WaveletSynthesisFilter9x7.lowScale - 2 * WaveletSynthesisFilter9x7.delta * highPass[sa1] / WaveletSynthesisFilter9x7.highScale;
            }
            else
            {
                lowPass[l1] = activeContainer[n1];
            }

            n1 += count;
            sa1 += n;
            l1 += k2;

            for (i = 2; i < even - 1; i += 2)
            {
                lowPass[l1] = activeContainer[n1] / WaveletSynthesisFilter9x7.lowScale - WaveletSynthesisFilter9x7.delta * (highPass[sa1 - n] + highPass[sa1]) / WaveletSynthesisFilter9x7.highScale;
                l1 += k2;
                n1 += count;
                sa1 += n;
            }

            if (even%2 == 1 && even > 2)
            {
                lowPass[l1] = activeContainer[n1] / WaveletSynthesisFilter9x7.lowScale - 2 * WaveletSynthesisFilter9x7.delta * highPass[sa1 - n] / WaveletSynthesisFilter9x7.highScale;
            }

            n1 = offset;
            sa1 = stage;
            l1 = firstLow + k;
            for (i = 1; i < even - 1; i += 2)
            {
                lowPass[l1] = highPass[sa1] / WaveletSynthesisFilter9x7.highScale - WaveletSynthesisFilter9x7.gamma * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
                sa1 += n;
                n1 += count;
            }

            if (even%2 == 0)
            {
                lowPass[l1] = highPass[sa1] / WaveletSynthesisFilter9x7.highScale - 2 * WaveletSynthesisFilter9x7.gamma * lowPass[l1 - k];
            }

            l1 = firstLow;
            if (even > 1)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.beta * lowPass[l1 + k];
            }

            l1 += k2;
            for (i = 2; i < even - 1; i += 2)
            {
                lowPass[l1] -= WaveletSynthesisFilter9x7.beta * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
            }

            if (even%2 == 1 && even > 2)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.beta * lowPass[l1 - k];
            }

            l1 = firstLow + k;
            for (i = 1; i < even - 1; i += 2)
            {
                lowPass[l1] -= WaveletSynthesisFilter9x7.alpha * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
            }

            if (even%2 == 0)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.alpha * lowPass[l1 - k];
            }
        }

        internal void ToggleEmulator(double[] activeContainer, int offset, int length, int count, double[] highPass, int stage, int step, int n, double[] lowPass, int firstLow, int k)
        {
            int even, i;
            int even2 = length + step;
            int k2 = 2 * k;
            
            int n1 = offset;
            int sa1 = stage;

            if (even2 != 1)
            {
                for (i = 0, even = even2 >> 1; i < even; i++)
                {
                    activeContainer[n1] /= WaveletSynthesisFilter9x7.lowScale;
                    highPass[sa1] /= WaveletSynthesisFilter9x7.highScale;

                    n1 += count;
                    sa1 += n;
                }
                if (even2%2 == 1)
                {
                    highPass[sa1] /= WaveletSynthesisFilter9x7.highScale;
                }
            }
            else
            {
                highPass[stage] /= 2d;
            }


            n1 = offset;
            sa1 = stage;
            int l1 = firstLow + k;
            
            for (i = 1; i < even2 - 1; i += 2)
            {
                lowPass[l1] = activeContainer[n1] - WaveletSynthesisFilter9x7.delta * (highPass[sa1] + highPass[sa1 + n]);
                l1 += k2;
                n1 += count;
                sa1 += n;
            }

            if (even2%2 == 0 && even2 > 1)
            {
                lowPass[l1] = activeContainer[n1] - 2 * WaveletSynthesisFilter9x7.delta * highPass[sa1];
            }

            sa1 = stage;

            l1 = firstLow;
            if (even2 > 1)
            {
                lowPass[l1] = highPass[sa1] - 2 * WaveletSynthesisFilter9x7.gamma * lowPass[l1 + k];
            }
            else
            {
                lowPass[l1] = highPass[sa1];
            }

            l1 += k2;
            sa1 += n;

            for (i = 2; i < even2 - 1; i += 2)
            {
                lowPass[l1] = highPass[sa1] - WaveletSynthesisFilter9x7.gamma * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
                sa1 += n;
            }

            if (even2%2 == 1 && even2 > 1)
            {
                lowPass[l1] = highPass[sa1] - 2 * WaveletSynthesisFilter9x7.gamma * lowPass[l1 - k];
            }

            l1 = firstLow + k;
            for (i = 1; i < even2 - 1; i += 2)
            {
                lowPass[l1] -= WaveletSynthesisFilter9x7.beta * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
            }

            if (even2%2 == 0 && even2 > 1)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.beta * lowPass[l1 - k];
            }

            l1 = firstLow;
            if (even2 > 1)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.alpha * lowPass[l1 + k];
            }

            l1 += k2;
            for (i = 2; i < even2 - 1; i += 2)
            {
                lowPass[l1] -= WaveletSynthesisFilter9x7.alpha * (lowPass[l1 - k] + lowPass[l1 + k]);
                l1 += k2;
            }

            if (even2%2 == 1 && even2 > 1)
            {
                lowPass[l1] -= 2 * WaveletSynthesisFilter9x7.alpha * lowPass[l1 - k];
            }

        }

        internal override bool IsSameAsFullTransform(int height, int width, int filterNo)
        {
            if (filterNo%2 == 0)
            {
                if (height >= 2 && width >= 1)
                {
                    return true;
                }

                return false;
            }
            else
            {
                if (height >= 2 && width >= 2)
                {
                    return true;
                }

                return false;
            }
        }

        internal override void SynthesizeLowPass(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k)
        {
            AllocateXmlFile((double[]) activeContainer, offset, length, count, (double[]) highPass, stage, step, n, (double[]) lowPass, firstLow, k);
        }

        internal override void SynthesizeHighPass(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k)
        {
            ToggleEmulator((double[]) activeContainer, offset, length, count, (double[]) highPass, stage, step, n, (double[]) lowPass, firstLow, k);
        }
    }
}
