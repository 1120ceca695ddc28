using System;
using System.Linq;

namespace Mivoza.Pdf.Graphics
{
    /// <summary>
    /// Represents rgb color.
    /// </summary>
    public class PdfRgbColor : PdfColor
    {
        /// <summary>
        /// Components are stored as bytes from 0 to 255. The parameterless constructor leaves all
        /// three at zero, which is black.
        /// </summary>
        byte _r;
        byte _g;
        byte _b;

        /// <summary>
        /// Initializes new instance of <see cref="PdfRgbColor"/> with default (black) color.
        /// </summary>
        public PdfRgbColor()
            : base(new PdfRgbColorSpace())
        {
        }

        /// <summary>
        /// Initializes new instance of <see cref="PdfRgbColor"/> with specified color values.
        /// </summary>
        /// <param name="r">Red color value from 0 to 255.</param>
        /// <param name="g">Green color value from 0 to 255.</param>
        /// <param name="b">Blue color value from 0 to 255.</param>
        public PdfRgbColor(byte r, byte g, byte b)
            : this()
        {
            // this() runs first and assigns the RGB color space, and only then are the components
            // set.
            _r = r;
            _g = g;
            _b = b;
        }

        /// <summary>
        /// Gets or sets red
        /// </summary>
        public byte R
        {
            get
            {
                return _r;
            }
            set
            {
                _r = value;
            }
        }

        /// <summary>
        /// Gets or sets green
        /// </summary>
        public byte G
        {
            get
            {
                return _g;
            }
            set
            {
                _g = value;
            }
        }

        /// <summary>
        /// Gets or sets blue.
        /// </summary>
        public byte B
        {
            get
            {
                return _b;
            }
            set
            {
                _b = value;
            }
        }

        /// <summary>
            /// Determines whether the specified System.Object is equal to the current System.Object.
            /// </summary>
            /// <param name="obj">The System.Object to compare with the current System.Object.</param>
            /// <returns>
            /// true if the specified System.Object is equal to the current System.Object; otherwise, false.
            /// </returns>
        public override bool Equals(object obj)
        {
            // Only R, G and B are compared. Any object that is not a PdfRgbColor, including null,
            // is unequal.
            PdfRgbColor color = obj as PdfRgbColor;

            if (color == null)
            {
                return false;
            }

            return (color.R == _r && color.G == _g && color.B == _b);
        }

        /// <summary>
            /// Serves as a hash function
        ///            for the current System.Object.
        /// </summary>
        /// <returns>
        /// A hash code for the current System.Object.
        /// </returns>
        public override int GetHashCode()
        {
            int val = (_r << 16 + _g << 8 + _b);
            return val.GetHashCode();
        }

        /// <summary>
        /// Creates copy ot the <see cref="PdfRgbColor"/>.
        /// </summary>
        /// <returns>Copy of the <see cref="PdfRgbColor"/>.</returns>
        public override PdfColor Copy()
        {
            // A new instance, so setting components on the copy leaves the original unchanged.
            var result = new PdfRgbColor(_r, _g, _b);
            return result;
        }

        /// <summary>
        /// Gets color as RGB.
        /// </summary>
        /// <returns>Color as RGB.</returns>
        public override PdfRgbColor ToRgbColor()
        {
            // Returns this same instance, not a copy, so changing R, G or B on the result changes
            // this color.
            return this;
        }

        /// <summary>
        /// Writes three normalized values at offset, offset+1 and offset+2, so the array needs room
        /// for all three. For example, R=128 gives 128/255, about 0.502. It returns 3, the number
        /// of slots written.
        /// </summary>
        internal override int ToCosArray(double[] components, int offset)
        {
            components[offset] = _r / 255.0;
            components[offset + 1] = _g / 255.0;
            components[offset + 2] = _b / 255.0;

            return 3;
        }

        /// <summary>
        /// Gets the AliceBlue color.
        /// </summary>
        public static PdfRgbColor AliceBlue
        {
            get
            {
                // Each named-color getter builds a new instance on every call, so a caller can
                // change R, G or B without affecting other users of the same name.
                return new PdfRgbColor(240, 248, 255);
            }
        }

        /// <summary>
        /// Gets the AntiqueWhite color.
        /// </summary>
        public static PdfRgbColor AntiqueWhite
        {
            get
            {
                return new PdfRgbColor(250, 235, 215);
            }
        }

        /// <summary>
        /// Gets the Aqua color.
        /// </summary>
        public static PdfRgbColor Aqua
        {
            get
            {
                // Same values as Cyan, so the two compare equal with Equals.
                return new PdfRgbColor(0, 255, 255);
            }
        }

        /// <summary>
        /// Gets the Aquamarine color.
        /// </summary>
        public static PdfRgbColor Aquamarine
        {
            get
            {
                return new PdfRgbColor(127, 255, 212);
            }
        }

        /// <summary>
        /// Gets the Azure color.
        /// </summary>
        public static PdfRgbColor Azure
        {
            get
            {
                return new PdfRgbColor(240, 255, 255);
            }
        }

        /// <summary>
        /// Gets the Beige color.
        /// </summary>
        public static PdfRgbColor Beige
        {
            get
            {
                return new PdfRgbColor(245, 245, 220);
            }
        }

        /// <summary>
        /// Gets the Bisque color.
        /// </summary>
        public static PdfRgbColor Bisque
        {
            get
            {
                return new PdfRgbColor(255, 228, 196);
            }
        }

        /// <summary>
        /// Gets the Black color.
        /// </summary>
        public static PdfRgbColor Black
        {
            get
            {
                return new PdfRgbColor(0, 0, 0);
            }
        }

        /// <summary>
        /// Gets the BlanchedAlmond color.
        /// </summary>
        public static PdfRgbColor BlanchedAlmond
        {
            get
            {
                return new PdfRgbColor(255, 235, 205);
            }
        }

        /// <summary>
        /// Gets the Blue color.
        /// </summary>
        public static PdfRgbColor Blue
        {
            get
            {
                return new PdfRgbColor(0, 0, 255);
            }
        }

        /// <summary>
        /// Gets the BlueViolet color.
        /// </summary>
        public static PdfRgbColor BlueViolet
        {
            get
            {
                return new PdfRgbColor(138, 43, 226);
            }
        }

        /// <summary>
        /// Gets the Brown color.
        /// </summary>
        public static PdfRgbColor Brown
        {
            get
            {
                return new PdfRgbColor(165, 42, 42);
            }
        }

        /// <summary>
        /// Gets the BurlyWood color.
        /// </summary>
        public static PdfRgbColor BurlyWood
        {
            get
            {
                return new PdfRgbColor(222, 184, 135);
            }
        }

        /// <summary>
        /// Gets the CadetBlue color.
        /// </summary>
        public static PdfRgbColor CadetBlue
        {
            get
            {
                return new PdfRgbColor(95, 158, 160);
            }
        }

        /// <summary>
        /// Gets the Chartreuse color.
        /// </summary>
        public static PdfRgbColor Chartreuse
        {
            get
            {
                return new PdfRgbColor(127, 255, 0);
            }
        }

        /// <summary>
        /// Gets the Chocolate color.
        /// </summary>
        public static PdfRgbColor Chocolate
        {
            get
            {
                return new PdfRgbColor(210, 105, 30);
            }
        }

        /// <summary>
        /// Gets the Coral color.
        /// </summary>
        public static PdfRgbColor Coral
        {
            get
            {
                return new PdfRgbColor(255, 127, 80);
            }
        }

        /// <summary>
        /// Gets the CornflowerBlue color.
        /// </summary>
        public static PdfRgbColor CornflowerBlue
        {
            get
            {
                return new PdfRgbColor(100, 149, 237);
            }
        }

        /// <summary>
        /// Gets the Cornsilk color.
        /// </summary>
        public static PdfRgbColor Cornsilk
        {
            get
            {
                return new PdfRgbColor(255, 248, 220);
            }
        }

        /// <summary>
        /// Gets the Crimson color.
        /// </summary>
        public static PdfRgbColor Crimson
        {
            get
            {
                return new PdfRgbColor(220, 20, 60);
            }
        }

        /// <summary>
        /// Gets the Cyan color.
        /// </summary>
        public static PdfRgbColor Cyan
        {
            get
            {
                return new PdfRgbColor(0, 255, 255);
            }
        }

        /// <summary>
        /// Gets the DarkBlue color.
        /// </summary>
        public static PdfRgbColor DarkBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 139);
            }
        }

        /// <summary>
        /// Gets the DarkCyan color.
        /// </summary>
        public static PdfRgbColor DarkCyan
        {
            get
            {
                return new PdfRgbColor(0, 139, 139);
            }
        }

        /// <summary>
        /// Gets the DarkGoldenrod color.
        /// </summary>
        public static PdfRgbColor DarkGoldenrod
        {
            get
            {
                return new PdfRgbColor(184, 134, 11);
            }
        }

        /// <summary>
        /// Gets the DarkGray color.
        /// </summary>
        public static PdfRgbColor DarkGray
        {
            get
            {
                return new PdfRgbColor(169, 169, 169);
            }
        }

        /// <summary>
        /// Gets the DarkGreen color.
        /// </summary>
        public static PdfRgbColor DarkGreen
        {
            get
            {
                return new PdfRgbColor(0, 100, 0);
            }
        }

        /// <summary>
        /// Gets the DarkKhaki color.
        /// </summary>
        public static PdfRgbColor DarkKhaki
        {
            get
            {
                return new PdfRgbColor(189, 183, 107);
            }
        }

        /// <summary>
        /// Gets the DarkMagenta color.
        /// </summary>
        public static PdfRgbColor DarkMagenta
        {
            get
            {
                return new PdfRgbColor(139, 0, 139);
            }
        }

        /// <summary>
        /// Gets the DarkOliveGreen color.
        /// </summary>
        public static PdfRgbColor DarkOliveGreen
        {
            get
            {
                return new PdfRgbColor(85, 107, 47);
            }
        }

        /// <summary>
        /// Gets the DarkOrange color.
        /// </summary>
        public static PdfRgbColor DarkOrange
        {
            get
            {
                return new PdfRgbColor(255, 140, 0);
            }
        }

        /// <summary>
        /// Gets the DarkOrchid color.
        /// </summary>
        public static PdfRgbColor DarkOrchid
        {
            get
            {
                return new PdfRgbColor(153, 50, 204);
            }
        }

        /// <summary>
        /// Gets the DarkRed color.
        /// </summary>
        public static PdfRgbColor DarkRed
        {
            get
            {
                return new PdfRgbColor(139, 0, 0);
            }
        }

        /// <summary>
        /// Gets the DarkSalmon color.
        /// </summary>
        public static PdfRgbColor DarkSalmon
        {
            get
            {
                return new PdfRgbColor(233, 150, 122);
            }
        }

        /// <summary>
        /// Gets the DarkSeaGreen color.
        /// </summary>
        public static PdfRgbColor DarkSeaGreen
        {
            get
            {
                return new PdfRgbColor(143, 188, 139);
            }
        }

        /// <summary>
        /// Gets the DarkSlateBlue color.
        /// </summary>
        public static PdfRgbColor DarkSlateBlue
        {
            get
            {
                return new PdfRgbColor(72, 61, 139);
            }
        }

        /// <summary>
        /// Gets the DarkSlateGray color.
        /// </summary>
        public static PdfRgbColor DarkSlateGray
        {
            get
            {
                return new PdfRgbColor(47, 79, 79);
            }
        }

        /// <summary>
        /// Gets the DarkTurquoise color.
        /// </summary>
        public static PdfRgbColor DarkTurquoise
        {
            get
            {
                return new PdfRgbColor(0, 206, 209);
            }
        }

        /// <summary>
        /// Gets the DarkViolet color.
        /// </summary>
        public static PdfRgbColor DarkViolet
        {
            get
            {
                return new PdfRgbColor(148, 0, 211);
            }
        }

        /// <summary>
        /// Gets the DeepPink color.
        /// </summary>
        public static PdfRgbColor DeepPink
        {
            get
            {
                return new PdfRgbColor(255, 20, 147);
            }
        }

        /// <summary>
        /// Gets the DeepSkyBlue color.
        /// </summary>
        public static PdfRgbColor DeepSkyBlue
        {
            get
            {
                return new PdfRgbColor(0, 191, 255);
            }
        }

        /// <summary>
        /// Gets the DimGray color.
        /// </summary>
        public static PdfRgbColor DimGray
        {
            get
            {
                return new PdfRgbColor(105, 105, 105);
            }
        }

        /// <summary>
        /// Gets the DodgerBlue color.
        /// </summary>
        public static PdfRgbColor DodgerBlue
        {
            get
            {
                return new PdfRgbColor(30, 144, 255);
            }
        }

        /// <summary>
        /// Gets the Firebrick color.
        /// </summary>
        public static PdfRgbColor Firebrick
        {
            get
            {
                return new PdfRgbColor(178, 34, 34);
            }
        }

        /// <summary>
        /// Gets the FloralWhite color.
        /// </summary>
        public static PdfRgbColor FloralWhite
        {
            get
            {
                return new PdfRgbColor(255, 250, 240);
            }
        }

        /// <summary>
        /// Gets the ForestGreen color.
        /// </summary>
        public static PdfRgbColor ForestGreen
        {
            get
            {
                return new PdfRgbColor(34, 139, 34);
            }
        }

        /// <summary>
        /// Gets the Fuchsia color.
        /// </summary>
        public static PdfRgbColor Fuchsia
        {
            get
            {
                // Same values as Magenta, so the two compare equal with Equals.
                return new PdfRgbColor(255, 0, 255);
            }
        }

        /// <summary>
        /// Gets the Gainsboro color.
        /// </summary>
        public static PdfRgbColor Gainsboro
        {
            get
            {
                return new PdfRgbColor(220, 220, 220);
            }
        }

        /// <summary>
        /// Gets the GhostWhite color.
        /// </summary>
        public static PdfRgbColor GhostWhite
        {
            get
            {
                return new PdfRgbColor(248, 248, 255);
            }
        }

        /// <summary>
        /// Gets the Gold color.
        /// </summary>
        public static PdfRgbColor Gold
        {
            get
            {
                return new PdfRgbColor(255, 215, 0);
            }
        }

        /// <summary>
        /// Gets the Goldenrod color.
        /// </summary>
        public static PdfRgbColor Goldenrod
        {
            get
            {
                return new PdfRgbColor(218, 165, 32);
            }
        }

        /// <summary>
        /// Gets the Gray color.
        /// </summary>
        public static PdfRgbColor Gray
        {
            get
            {
                return new PdfRgbColor(128, 128, 128);
            }
        }

        /// <summary>
        /// Gets the Green color.
        /// </summary>
        public static PdfRgbColor Green
        {
            get
            {
                return new PdfRgbColor(0, 128, 0);
            }
        }

        /// <summary>
        /// Gets the GreenYellow color.
        /// </summary>
        public static PdfRgbColor GreenYellow
        {
            get
            {
                return new PdfRgbColor(173, 255, 47);
            }
        }

        /// <summary>
        /// Gets the Honeydew color.
        /// </summary>
        public static PdfRgbColor Honeydew
        {
            get
            {
                return new PdfRgbColor(240, 255, 240);
            }
        }

        /// <summary>
        /// Gets the HotPink color.
        /// </summary>
        public static PdfRgbColor HotPink
        {
            get
            {
                return new PdfRgbColor(255, 105, 180);
            }
        }

        /// <summary>
        /// Gets the IndianRed color.
        /// </summary>
        public static PdfRgbColor IndianRed
        {
            get
            {
                return new PdfRgbColor(205, 92, 92);
            }
        }

        /// <summary>
        /// Gets the Indigo color.
        /// </summary>
        public static PdfRgbColor Indigo
        {
            get
            {
                return new PdfRgbColor(75, 0, 130);
            }
        }

        /// <summary>
        /// Gets the Ivory color.
        /// </summary>
        public static PdfRgbColor Ivory
        {
            get
            {
                return new PdfRgbColor(255, 255, 240);
            }
        }

        /// <summary>
        /// Gets the Khaki color.
        /// </summary>
        public static PdfRgbColor Khaki
        {
            get
            {
                return new PdfRgbColor(240, 230, 140);
            }
        }

        /// <summary>
        /// Gets the Lavender color.
        /// </summary>
        public static PdfRgbColor Lavender
        {
            get
            {
                return new PdfRgbColor(230, 230, 250);
            }
        }

        /// <summary>
        /// Gets the LavenderBlush color.
        /// </summary>
        public static PdfRgbColor LavenderBlush
        {
            get
            {
                return new PdfRgbColor(255, 240, 245);
            }
        }

        /// <summary>
        /// Gets the LawnGreen color.
        /// </summary>
        public static PdfRgbColor LawnGreen
        {
            get
            {
                return new PdfRgbColor(124, 252, 0);
            }
        }

        /// <summary>
        /// Gets the LemonChiffon color.
        /// </summary>
        public static PdfRgbColor LemonChiffon
        {
            get
            {
                return new PdfRgbColor(255, 250, 205);
            }
        }

        /// <summary>
        /// Gets the LightBlue color.
        /// </summary>
        public static PdfRgbColor LightBlue
        {
            get
            {
                return new PdfRgbColor(173, 216, 230);
            }
        }

        /// <summary>
        /// Gets the LightCoral color.
        /// </summary>
        public static PdfRgbColor LightCoral
        {
            get
            {
                return new PdfRgbColor(240, 128, 128);
            }
        }

        /// <summary>
        /// Gets the LightCyan color.
        /// </summary>
        public static PdfRgbColor LightCyan
        {
            get
            {
                return new PdfRgbColor(224, 255, 255);
            }
        }

        /// <summary>
        /// Gets the LightGoldenrodYellow color.
        /// </summary>
        public static PdfRgbColor LightGoldenrodYellow
        {
            get
            {
                return new PdfRgbColor(250, 250, 210);
            }
        }

        /// <summary>
        /// Gets the LightGreen color.
        /// </summary>
        public static PdfRgbColor LightGreen
        {
            get
            {
                return new PdfRgbColor(144, 238, 144);
            }
        }

        /// <summary>
        /// Gets the LightGray color.
        /// </summary>
        public static PdfRgbColor LightGray
        {
            get
            {
                return new PdfRgbColor(211, 211, 211);
            }
        }

        /// <summary>
        /// Gets the LightPink color.
        /// </summary>
        public static PdfRgbColor LightPink
        {
            get
            {
                return new PdfRgbColor(255, 182, 193);
            }
        }

        /// <summary>
        /// Gets the LightSalmon color.
        /// </summary>
        public static PdfRgbColor LightSalmon
        {
            get
            {
                return new PdfRgbColor(255, 160, 122);
            }
        }

        /// <summary>
        /// Gets the LightSeaGreen color.
        /// </summary>
        public static PdfRgbColor LightSeaGreen
        {
            get
            {
                return new PdfRgbColor(32, 178, 170);
            }
        }

        /// <summary>
        /// Gets the LightSkyBlue color.
        /// </summary>
        public static PdfRgbColor LightSkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 250);
            }
        }

        /// <summary>
        /// Gets the LightSlateGray color.
        /// </summary>
        public static PdfRgbColor LightSlateGray
        {
            get
            {
                return new PdfRgbColor(119, 136, 153);
            }
        }

        /// <summary>
        /// Gets the LightSteelBlue color.
        /// </summary>
        public static PdfRgbColor LightSteelBlue
        {
            get
            {
                return new PdfRgbColor(176, 196, 222);
            }
        }

        /// <summary>
        /// Gets the LightYellow color.
        /// </summary>
        public static PdfRgbColor LightYellow
        {
            get
            {
                return new PdfRgbColor(255, 255, 224);
            }
        }

        /// <summary>
        /// Gets the Lime color.
        /// </summary>
        public static PdfRgbColor Lime
        {
            get
            {
                return new PdfRgbColor(0, 255, 0);
            }
        }

        /// <summary>
        /// Gets the LimeGreen color.
        /// </summary>
        public static PdfRgbColor LimeGreen
        {
            get
            {
                return new PdfRgbColor(50, 205, 50);
            }
        }

        /// <summary>
        /// Gets the Linen color.
        /// </summary>
        public static PdfRgbColor Linen
        {
            get
            {
                return new PdfRgbColor(250, 240, 230);
            }
        }

        /// <summary>
        /// Gets the Magenta color.
        /// </summary>
        public static PdfRgbColor Magenta
        {
            get
            {
                return new PdfRgbColor(255, 0, 255);
            }
        }

        /// <summary>
        /// Gets the Maroon color.
        /// </summary>
        public static PdfRgbColor Maroon
        {
            get
            {
                return new PdfRgbColor(128, 0, 0);
            }
        }

        /// <summary>
        /// Gets the MediumAquamarine color.
        /// </summary>
        public static PdfRgbColor MediumAquamarine
        {
            get
            {
                return new PdfRgbColor(102, 205, 170);
            }
        }

        /// <summary>
        /// Gets the MediumBlue color.
        /// </summary>
        public static PdfRgbColor MediumBlue
        {
            get
            {
                return new PdfRgbColor(0, 0, 205);
            }
        }

        /// <summary>
        /// Gets the MediumOrchid color.
        /// </summary>
        public static PdfRgbColor MediumOrchid
        {
            get
            {
                return new PdfRgbColor(186, 85, 211);
            }
        }

        /// <summary>
        /// Gets the MediumPurple color.
        /// </summary>
        public static PdfRgbColor MediumPurple
        {
            get
            {
                return new PdfRgbColor(147, 112, 219);
            }
        }

        /// <summary>
        /// Gets the MediumSeaGreen color.
        /// </summary>
        public static PdfRgbColor MediumSeaGreen
        {
            get
            {
                return new PdfRgbColor(60, 179, 113);
            }
        }

        /// <summary>
        /// Gets the MediumSlateBlue color.
        /// </summary>
        public static PdfRgbColor MediumSlateBlue
        {
            get
            {
                return new PdfRgbColor(123, 104, 238);
            }
        }

        /// <summary>
        /// Gets the MediumSpringGreen color.
        /// </summary>
        public static PdfRgbColor MediumSpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 250, 154);
            }
        }

        /// <summary>
        /// Gets the MediumTurquoise color.
        /// </summary>
        public static PdfRgbColor MediumTurquoise
        {
            get
            {
                return new PdfRgbColor(72, 209, 204);
            }
        }

        /// <summary>
        /// Gets the MediumVioletRed color.
        /// </summary>
        public static PdfRgbColor MediumVioletRed
        {
            get
            {
                return new PdfRgbColor(199, 21, 133);
            }
        }

        /// <summary>
        /// Gets the MidnightBlue color.
        /// </summary>
        public static PdfRgbColor MidnightBlue
        {
            get
            {
                return new PdfRgbColor(25, 25, 112);
            }
        }

        /// <summary>
        /// Gets the MintCream color.
        /// </summary>
        public static PdfRgbColor MintCream
        {
            get
            {
                return new PdfRgbColor(245, 255, 250);
            }
        }

        /// <summary>
        /// Gets the MistyRose color.
        /// </summary>
        public static PdfRgbColor MistyRose
        {
            get
            {
                return new PdfRgbColor(255, 228, 225);
            }
        }

        /// <summary>
        /// Gets the Moccasin color.
        /// </summary>
        public static PdfRgbColor Moccasin
        {
            get
            {
                return new PdfRgbColor(255, 228, 181);
            }
        }

        /// <summary>
        /// Gets the NavajoWhite color.
        /// </summary>
        public static PdfRgbColor NavajoWhite
        {
            get
            {
                return new PdfRgbColor(255, 222, 173);
            }
        }

        /// <summary>
        /// Gets the Navy color.
        /// </summary>
        public static PdfRgbColor Navy
        {
            get
            {
                return new PdfRgbColor(0, 0, 128);
            }
        }

        /// <summary>
        /// Gets the OldLace color.
        /// </summary>
        public static PdfRgbColor OldLace
        {
            get
            {
                return new PdfRgbColor(253, 245, 230);
            }
        }

        /// <summary>
        /// Gets the Olive color.
        /// </summary>
        public static PdfRgbColor Olive
        {
            get
            {
                return new PdfRgbColor(128, 128, 0);
            }
        }

        /// <summary>
        /// Gets the OliveDrab color.
        /// </summary>
        public static PdfRgbColor OliveDrab
        {
            get
            {
                return new PdfRgbColor(107, 142, 35);
            }
        }

        /// <summary>
        /// Gets the Orange color.
        /// </summary>
        public static PdfRgbColor Orange
        {
            get
            {
                return new PdfRgbColor(255, 165, 0);
            }
        }

        /// <summary>
        /// Gets the OrangeRed color.
        /// </summary>
        public static PdfRgbColor OrangeRed
        {
            get
            {
                return new PdfRgbColor(255, 69, 0);
            }
        }

        /// <summary>
        /// Gets the Orchid color.
        /// </summary>
        public static PdfRgbColor Orchid
        {
            get
            {
                return new PdfRgbColor(218, 112, 214);
            }
        }

        /// <summary>
        /// Gets the PaleGoldenrod color.
        /// </summary>
        public static PdfRgbColor PaleGoldenrod
        {
            get
            {
                return new PdfRgbColor(238, 232, 170);
            }
        }

        /// <summary>
        /// Gets the PaleGreen color.
        /// </summary>
        public static PdfRgbColor PaleGreen
        {
            get
            {
                return new PdfRgbColor(152, 251, 152);
            }
        }

        /// <summary>
        /// Gets the PaleTurquoise color.
        /// </summary>
        public static PdfRgbColor PaleTurquoise
        {
            get
            {
                return new PdfRgbColor(175, 238, 238);
            }
        }

        /// <summary>
        /// Gets the PaleVioletRed color.
        /// </summary>
        public static PdfRgbColor PaleVioletRed
        {
            get
            {
                return new PdfRgbColor(219, 112, 147);
            }
        }

        /// <summary>
        /// Gets the PapayaWhip color.
        /// </summary>
        public static PdfRgbColor PapayaWhip
        {
            get
            {
                return new PdfRgbColor(255, 239, 213);
            }
        }

        /// <summary>
        /// Gets the PeachPuff color.
        /// </summary>
        public static PdfRgbColor PeachPuff
        {
            get
            {
                return new PdfRgbColor(255, 218, 185);
            }
        }

        /// <summary>
        /// Gets the Peru color.
        /// </summary>
        public static PdfRgbColor Peru
        {
            get
            {
                return new PdfRgbColor(205, 133, 63);
            }
        }

        /// <summary>
        /// Gets the Pink color.
        /// </summary>
        public static PdfRgbColor Pink
        {
            get
            {
                return new PdfRgbColor(255, 192, 203);
            }
        }

        /// <summary>
        /// Gets the Plum color.
        /// </summary>
        public static PdfRgbColor Plum
        {
            get
            {
                return new PdfRgbColor(221, 160, 221);
            }
        }

        /// <summary>
        /// Gets the PowderBlue color.
        /// </summary>
        public static PdfRgbColor PowderBlue
        {
            get
            {
                return new PdfRgbColor(176, 224, 230);
            }
        }

        /// <summary>
        /// Gets the Purple color.
        /// </summary>
        public static PdfRgbColor Purple
        {
            get
            {
                return new PdfRgbColor(128, 0, 128);
            }
        }

        /// <summary>
        /// Gets the Red color.
        /// </summary>
        public static PdfRgbColor Red
        {
            get
            {
                return new PdfRgbColor(255, 0, 0);
            }
        }

        /// <summary>
        /// Gets the RosyBrown color.
        /// </summary>
        public static PdfRgbColor RosyBrown
        {
            get
            {
                return new PdfRgbColor(188, 143, 143);
            }
        }

        /// <summary>
        /// Gets the RoyalBlue color.
        /// </summary>
        public static PdfRgbColor RoyalBlue
        {
            get
            {
                return new PdfRgbColor(65, 105, 225);
            }
        }

        /// <summary>
        /// Gets the SaddleBrown color.
        /// </summary>
        public static PdfRgbColor SaddleBrown
        {
            get
            {
                return new PdfRgbColor(139, 69, 19);
            }
        }

        /// <summary>
        /// Gets the Salmon color.
        /// </summary>
        public static PdfRgbColor Salmon
        {
            get
            {
                return new PdfRgbColor(250, 128, 114);
            }
        }

        /// <summary>
        /// Gets the SandyBrown color.
        /// </summary>
        public static PdfRgbColor SandyBrown
        {
            get
            {
                return new PdfRgbColor(244, 164, 96);
            }
        }

        /// <summary>
        /// Gets the SeaGreen color.
        /// </summary>
        public static PdfRgbColor SeaGreen
        {
            get
            {
                return new PdfRgbColor(46, 139, 87);
            }
        }

        /// <summary>
        /// Gets the SeaShell color.
        /// </summary>
        public static PdfRgbColor SeaShell
        {
            get
            {
                return new PdfRgbColor(255, 245, 238);
            }
        }

        /// <summary>
        /// Gets the Sienna color.
        /// </summary>
        public static PdfRgbColor Sienna
        {
            get
            {
                return new PdfRgbColor(160, 82, 45);
            }
        }

        /// <summary>
        /// Gets the Silver color.
        /// </summary>
        public static PdfRgbColor Silver
        {
            get
            {
                return new PdfRgbColor(192, 192, 192);
            }
        }

        /// <summary>
        /// Gets the SkyBlue color.
        /// </summary>
        public static PdfRgbColor SkyBlue
        {
            get
            {
                return new PdfRgbColor(135, 206, 235);
            }
        }

        /// <summary>
        /// Gets the SlateBlue color.
        /// </summary>
        public static PdfRgbColor SlateBlue
        {
            get
            {
                return new PdfRgbColor(106, 90, 205);
            }
        }

        /// <summary>
        /// Gets the SlateGray color.
        /// </summary>
        public static PdfRgbColor SlateGray
        {
            get
            {
                return new PdfRgbColor(112, 128, 144);
            }
        }

        /// <summary>
        /// Gets the Snow color.
        /// </summary>
        public static PdfRgbColor Snow
        {
            get
            {
                return new PdfRgbColor(255, 250, 250);
            }
        }

        /// <summary>
        /// Gets the SpringGreen color.
        /// </summary>
        public static PdfRgbColor SpringGreen
        {
            get
            {
                return new PdfRgbColor(0, 255, 127);
            }
        }

        /// <summary>
        /// Gets the SteelBlue color.
        /// </summary>
        public static PdfRgbColor SteelBlue
        {
            get
            {
                return new PdfRgbColor(70, 130, 180);
            }
        }

        /// <summary>
        /// Gets the Tan color.
        /// </summary>
        public static PdfRgbColor Tan
        {
            get
            {
                return new PdfRgbColor(210, 180, 140);
            }
        }

        /// <summary>
        /// Gets the Teal color.
        /// </summary>
        public static PdfRgbColor Teal
        {
            get
            {
                return new PdfRgbColor(0, 128, 128);
            }
        }

        /// <summary>
        /// Gets the Thistle color.
        /// </summary>
        public static PdfRgbColor Thistle
        {
            get
            {
                return new PdfRgbColor(216, 191, 216);
            }
        }

        /// <summary>
        /// Gets the Tomato color.
        /// </summary>
        public static PdfRgbColor Tomato
        {
            get
            {
                return new PdfRgbColor(255, 99, 71);
            }
        }

        /// <summary>
        /// Gets the Turquoise color.
        /// </summary>
        public static PdfRgbColor Turquoise
        {
            get
            {
                return new PdfRgbColor(64, 224, 208);
            }
        }

        /// <summary>
        /// Gets the Violet color.
        /// </summary>
        public static PdfRgbColor Violet
        {
            get
            {
                return new PdfRgbColor(238, 130, 238);
            }
        }

        /// <summary>
        /// Gets the Wheat color.
        /// </summary>
        public static PdfRgbColor Wheat
        {
            get
            {
                return new PdfRgbColor(245, 222, 179);
            }
        }

        /// <summary>
        /// Gets the White color.
        /// </summary>
        public static PdfRgbColor White
        {
            get
            {
                return new PdfRgbColor(255, 255, 255);
            }
        }

        /// <summary>
        /// Gets the WhiteSmoke color.
        /// </summary>
        public static PdfRgbColor WhiteSmoke
        {
            get
            {
                return new PdfRgbColor(245, 245, 245);
            }
        }

        /// <summary>
        /// Gets the Yellow color.
        /// </summary>
        public static PdfRgbColor Yellow
        {
            get
            {
                return new PdfRgbColor(255, 255, 0);
            }
        }

        /// <summary>
        /// Gets the YellowGreen color.
        /// </summary>
        public static PdfRgbColor YellowGreen
        {
            get
            {
                return new PdfRgbColor(154, 205, 50);
            }
        }
    }
}
