using System.Collections.Generic;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Pcl
{
    internal class WindowInvoker
    {
        private string fontName;
        private string fullName;
        private string familyName;
        private string weight;
        private double italicAngle;
        private bool isFixedPitch;
        private string characterSet;
        private double[] fontBBox;
        private double underlinePosition;
        private double underlineThickness;
        private double capHeight;
        private double xHeight;
        private double ascender;
        private double descender;
        private double stdHW;
        private double stdVW;
        private Dictionary<int, double> widths;
        private double defaultWidth;
        private double maxWidth;
        private int firstChar;
        private int lastChar;
        private string encodingScheme = "FontSpecific";

        internal WindowInvoker()
        {
            fontName = "";
            fullName = "";
            familyName = "";
            weight = "";
            italicAngle = 0;
            isFixedPitch = false;
            characterSet = "";
            fontBBox = new double[4]{-50, -200, 1000, 900};
            underlinePosition = -100;
            underlineThickness = 50;
            encodingScheme = "FontSpecific";
            capHeight = 700;
            xHeight = 480;
            ascender = 800;
            descender = -200;
            stdHW = 0;
            stdVW = 80;
            widths = new Dictionary<int, double>();
        }

        internal string ToggleEmulator
        {
            get { return fontName; }
            set { fontName = value; }
        }

        internal string SaveActivity
        {
            get { return fullName; }
            set { fullName = value; }
        }

        internal string BuildDatabase
        {
            get { return familyName; }
            set { familyName = value; }
        }

        internal string UpdateDatabase
        {
            get { return weight; }
            set { weight = value; }
        }

        internal double FindDockingPane
        {
            get { return italicAngle; }
            set { italicAngle = value; }
        }

        internal bool SelectForm
        {
            get { return isFixedPitch; }
            set { isFixedPitch = value; }
        }

        internal string RegisterConfig
        {
            get { return characterSet; }
            set { characterSet = value; }
        }

        internal double[] ListAction
        {
            get { return fontBBox; }
            set { fontBBox = value; }
        }

        internal double SortStream
        {
            get { return underlinePosition; }
            set { underlinePosition = value; }
        }

        internal double OrderCommand
        {
            get { return underlineThickness; }
            set { underlineThickness = value; }
        }

        internal string ShowVector
        {
            get { return encodingScheme; }
            set { encodingScheme = value; }
        }

        internal double CheckView
        {
            get { return capHeight; }
            set { capHeight = value; }
        }

        internal double ClearPartition
        {
            get { return xHeight; }
            set { xHeight = value; }
        }

        internal double CheckActivity
        {
            get { return ascender; }
            set { ascender = value; }
        }

        internal double IncreaseMenuItem
        {
            get { return descender; }
            set { descender = value; }
        }

        internal double ListGroup
        {
            get { return stdHW; }
            set { stdHW = value; }
        }

        internal double ReduceDisk
        {
            get { return stdVW; }
            set { stdVW = value; }
        }

        internal Dictionary<int, double> SelectEditor
        {
            get { return widths; }
        }

        internal int GenerateGroup
        {
            get
            {
                var retVal = 0;
                if (SelectForm)
                    retVal |= 1;
                if (ShowVector == "AdobeStandardEncoding" || ShowVector == "StandardEncoding")
                    retVal |= 0x20;
                else
                    retVal |= 0x04;

                if (FindDockingPane < 0)
                    retVal |= 0x40;
                if ((ToggleEmulator.IndexOf("Caps") >= 0) || ToggleEmulator.EndsWith("SC"))
                    retVal |= 0x20000;
                if (UpdateDatabase == "Bold")
                    retVal |= 0x40000;

                return retVal;
            }
        }

        internal double TestQueue
        {
            get{ return defaultWidth; }
            set { defaultWidth = value; }
        }

        internal double UpdateToolbar
        {
            get{ return maxWidth; }
            set { maxWidth = value; }
        }

        internal int HideConfig
        {
            get { return firstChar; }
            set { firstChar = value; }
        }

        internal int ReplaceDeployment
        {
            get { return lastChar; }
            set { lastChar = value; }
        }
    }
}
