/*
 * Supplies a set of named spot colors, each a static read-only property that builds a new
 * PdfPantoneColor on every read. Each getter creates an exponential tint-transform function and
 * gives it a four-entry C1 array. It then attaches that function and a colorant name to a new
 * PdfSeparationColorSpace, and wraps that space through the internal constructor, which passes it
 * to the PdfSeparationColor base. No state is shared between properties or between calls, and no
 * call order is needed. Under the PDF exponential-function rule the output is C0 + t^N·(C1 − C0),
 * so at full tint (t = 1) the transform gives exactly the C1 values listed in each getter,
 * whatever C0 and N are.
 */
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
    public partial class PdfPantoneColor : PdfSeparationColor
    {
        /// <summary>
        /// Internal, so code outside the assembly cannot wrap an arbitrary separation color space
        /// as this type and gets instances through the named properties; the color space goes
        /// unchanged to the PdfSeparationColor base constructor.
        /// </summary>
        internal PdfPantoneColor(PdfSeparationColorSpace colorSpace) : base(colorSpace)
        {
        }

        /// <summary>
        /// Every read allocates a new function, color space and color, so two reads of the same
        /// property give distinct objects. Changing one returned color's color space leaves later
        /// reads untouched; keep the result if one shared instance is needed.
        /// </summary>
        public static PdfPantoneColor PANTONE7546
        {
            get
            {

                // Every getter in this class passes true here and sets neither C0 nor N, so those
                // come from the function's own defaults; a new entry should be built the same way
                // to match its neighbours.
                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // C1 fixes the function's output at full tint, and its length sets how many
                // components the transform returns, so each array in this class keeps four
                // entries. Here tint 1 maps to 0.33, 0.04, 0, 0.72.
                tintTransform.C1 = new double[] { 0.33, 0.04, 0, 0.72 };

                // Only Colorant and TintTransform are assigned; any other setting of the color
                // space keeps whatever its parameterless constructor gives it.
                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                // The colorant string takes the form PANTONE, the number from the property name,
                // then C. The string and the property name are written separately and nothing in
                // code ties them, so keep them in step when adding or renaming an entry.
                csp.Colorant = "PANTONE 7546 C";
                // Both the colorant and the function are set before the color space is wrapped, so
                // the returned color receives a fully configured color space.
                csp.TintTransform = tintTransform;

                // The class keeps no reference to the returned color, so the caller owns it and
                // may change it freely.
                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE7547
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Differs from the previous entry only in the first and last components: full tint
                // gives 0.35, 0.04, 0, 0.94 against 0.33, 0.04, 0, 0.72.
                tintTransform.C1 = new double[] { 0.35, 0.04, 0, 0.94 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 7547 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE801
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // At t = 1 the output is 0.9, 0.05, 0.05, 0. A zero in C1 means that component is
                // exactly 0 at full tint, since the C0 term cancels there.
                tintTransform.C1 = new double[] { 0.9, 0.05, 0.05, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 801 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE802
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Written as 0.60, which is the same double as 0.6; decimal styles vary across the
                // getters with no effect on the values.
                tintTransform.C1 = new double[] { 0.35, 0, 0.60, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 802 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE803
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Only the third component is non-zero at full tint, giving 0, 0, 0.70, 0.
                tintTransform.C1 = new double[] { 0, 0, 0.70, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 803 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE804
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.2, 0.35, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 804 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE805
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.4, 0.25, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 805 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE806
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Again one non-zero component, now 0.5 in the second position, so full tint gives
                // 0, 0.5, 0, 0.
                tintTransform.C1 = new double[] { 0, 0.5, 0, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 806 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE807
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Full tint gives 0.15, 0.75, 0, 0, with the second component dominant.
                tintTransform.C1 = new double[] { 0.15, 0.75, 0, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 807 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE808
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.80, 0, 0.40, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 808 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE809
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // 1.00 is the largest C1 entry in the class; at full tint the third component
                // reaches exactly 1.00 and the first 0.10.
                tintTransform.C1 = new double[] { 0.10, 0, 1.00, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 809 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE810
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.1, 0.35, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 810 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE811
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.25, 0.25, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 811 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE812
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.5, 0.15, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 812 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE813
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.70, 0, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 813 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE814
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Full tint gives 0.55, 0.60, 0, 0; this is the last entry of the three-digit 800
                // group.
                tintTransform.C1 = new double[] { 0.55, 0.60, 0, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 814 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE871
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // The first entry in which all four components are non-zero at full tint: 0.20,
                // 0.25, 0.60, 0.25.
                tintTransform.C1 = new double[] { 0.20, 0.25, 0.60, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 871 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE872
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.20, 0.3, 0.70, 0.15 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 872 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE873
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.30, 0.30, 0.60, 0.10 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 873 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE874
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.20, 0.50, 0.30 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 874 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE875
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.30, 0.40, 0.70, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 875 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE876
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.30, 0.50, 0.85, 0 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 876 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE877
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Only the fourth component is set, so full tint gives 0, 0, 0, 0.40 and the other
                // three are 0 there.
                tintTransform.C1 = new double[] { 0, 0, 0, 0.40 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 877 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        /// <summary>
        /// From here the properties use four-digit numbers. Like the rest of the class they are
        /// listed in ascending numeric order, which has no effect on behaviour.
        /// </summary>
        public static PdfPantoneColor PANTONE8003
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.30, 0.25, 0.40, 0.20 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                // Four-digit numbers use the same colorant form, here PANTONE 8003 C.
                csp.Colorant = "PANTONE 8003 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8021
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0, 0.20, 0.30, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8021 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8062
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.05, 0.35, 0.15, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8062 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8100
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // Full tint gives 0.10, 0.15, 0.05, 0.20, all four components small.
                tintTransform.C1 = new double[] { 0.10, 0.15, 0.05, 0.20 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8100 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8201
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // First and fourth components are equal at full tint: 0.25, 0, 0, 0.25.
                tintTransform.C1 = new double[] { 0.25, 0, 0, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8201 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8281
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                tintTransform.C1 = new double[] { 0.35, 0, 0.20, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8281 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }

        public static PdfPantoneColor PANTONE8321
        {
            get
            {

                PdfExponentialFunction tintTransform = new PdfExponentialFunction(true);
                // The last entry in the set: full tint gives 0.2, 0, 0.30, 0.25. A new color added
                // below follows the same four steps: function, C1, color space with colorant and
                // transform, then the wrapping constructor.
                tintTransform.C1 = new double[] { 0.2, 0, 0.30, 0.25 };

                PdfSeparationColorSpace csp = new PdfSeparationColorSpace();
                csp.Colorant = "PANTONE 8321 C";
                csp.TintTransform = tintTransform;

                return new PdfPantoneColor(csp);
            }
        }
    }
}
