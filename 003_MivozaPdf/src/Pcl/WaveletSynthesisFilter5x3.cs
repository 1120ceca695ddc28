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

        internal override void SynthesizeLowPass(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k)
        {
            AllocateXmlFile((int[])activeContainer, offset, length, count, (int[])highPass, stage, step, n, (int[])lowPass, firstLow, k);
        }

        internal override void SynthesizeHighPass(object activeContainer, int offset, int length, int count, object highPass, int stage, int step, int n, object lowPass, int firstLow, int k)
        {
            ToggleEmulator((int[])activeContainer, offset, length, count, (int[])highPass, stage, step, n, (int[])lowPass, firstLow, k);
        }

        internal void AllocateXmlFile(int[] activeContainer, int offset, int length, int count, int[] highPass, int stage, int step, int n, int[] lowPass, int firstLow, int k)
        {
            int i;
            int even = length + step;
            int k2 = 2 * k;

            int n1 = offset;
            int sa1 = stage;
            int l1 = firstLow;
            if (even > 1)
            {
                lowPass[l1] = activeContainer[n1] - ((highPass[sa1] + 1) >> 1);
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
                lowPass[l1] = activeContainer[n1] - ((highPass[sa1 - n] + highPass[sa1] + 2) >> 2);
                n1 += count;
                sa1 += n;
                l1 += k2;
            }

            if (even % 2 == 1 && even > 2)
            {
                lowPass[l1] = activeContainer[n1] - ((2 * highPass[sa1 - n] + 2) >> 2);
            }

            sa1 = stage;
            l1 = firstLow + k;
            for (i = 1; i < even - 1; i += 2)
            {
                lowPass[l1] = highPass[sa1] + ((lowPass[l1 - k] + lowPass[l1 + k]) >> 1);
                sa1 += n;
                l1 += k2;
            }

            if (even % 2 == 0 && even > 1)
            {
                lowPass[l1] = highPass[sa1] + lowPass[l1 - k];
            }
        }

        internal void ToggleEmulator(int[] activeContainer, int offset, int length, int count, int[] highPass, int stage, int step, int n, int[] lowPass, int firstLow, int k)
        {
            int i;
            int even = length + step;
            int k2 = 2 * k;

            int n1 = offset;
            int sa1 = stage;
            int l1 = firstLow + k;

            for (i = 1; i < even - 1; i += 2)
            {
                lowPass[l1] = activeContainer[n1] - ((highPass[sa1] + highPass[sa1 + n] + 2) >> 2);
                n1 += count;
                sa1 += n;
                l1 += k2;
            }

            
            if (even > 1 && even % 2 == 0)
            {
                lowPass[l1] = activeContainer[n1] - ((2 * highPass[sa1] + 2) >> 2);
            }
            

            sa1 = stage;

            l1 = firstLow;
            if (even > 1)
            {
                lowPass[l1] = highPass[sa1] + lowPass[l1 + k];
            }
            else
            {
                lowPass[l1] = highPass[sa1] >> 1;
            }

            l1 += k2;
            sa1 += n;

            for (i = 2; i < even - 1; i += 2)
            {
                lowPass[l1] = highPass[sa1] + ((lowPass[l1 - k] + lowPass[l1 + k]) >> 1);
                l1 += k2;
                sa1 += n;
            }

            if (even % 2 == 1 && even > 1)
            {
                lowPass[l1] = highPass[sa1] + lowPass[l1 - k];
            }
        }

        internal override bool IsSameAsFullTransform(int height, int width, int filterNo)
        {
            if (filterNo % 2 == 0)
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
    }
}
