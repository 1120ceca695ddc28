/*
 * Builds a brush whose fill is a colored tiling pattern and draws a hatch figure into that
 * pattern's own graphics. The constructors create a tile of the given size (20 by 20 by default)
 * with a 1-unit black pen and no background, then call UpdatePattern. Changing Style, HatchColor
 * or HatchBackgroundColor resets the tile's graphics and redraws it: the background rectangle
 * first, then the figure chosen by Style, drawn with the hatch pen. Width and Height read the tile
 * size back from the pattern.
 */
namespace Mivoza.Pdf.Graphics
{
    public class PdfHatchBrush : PdfPatternBrush
    {
        private PdfHatchBrushStyle style;
        private PdfPen hatchPen;
        private PdfBrush backgroundBrush;

        public PdfHatchBrush() : this((double) 20, (double) 20)
        {
        }

        /// <summary>
        /// This chains through the default brush, which already draws a 20 by 20 Cross. The Style
        /// setter then redraws only if style is not Cross. Example: PdfHatchBrushStyle.Vertical
        /// first draws the cross, then clears it and draws a vertical line.
        /// </summary>
        public PdfHatchBrush(PdfHatchBrushStyle style) : this()
        {
            this.Style = style;
        }

        public PdfHatchBrush(double width, double height) : this(width, height, PdfHatchBrushStyle.Cross)
        {
        }

        /// <summary>
        /// The base brush receives a pattern color wrapping a new colored tiling pattern of width
        /// by height. The fields are set before UpdatePattern because it reads the style and the
        /// pen.
        /// </summary>
        public PdfHatchBrush(double width, double height, PdfHatchBrushStyle style) : base(new PdfPatternColor(new PdfPatternColorSpace(new PdfColoredTilingPattern(width, height))))
        {
            this.style = style;
            this.hatchPen = new PdfPen(PdfRgbColor.Black, 1.0);
            this.backgroundBrush = null;
            this.UpdatePattern();
        }

        /// <summary>
        /// One line across the tile at half height; for the default tile that is y = 10.
        /// </summary>
        private void DrawHorizontal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, (double) 0, height / 2.0, width, height / 2.0);
        }

        private void DrawVertical(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, width / 2.0, (double) 0, width / 2.0, height);
        }

        /// <summary>
        /// Fills the quarter at the origin and the diagonally opposite quarter with the hatch pen's
        /// color. A pattern color gets a PdfPatternBrush; any other color gets a plain PdfBrush.
        /// For a 20 by 20 tile the two rectangles start at (0,0) and (10,10), and each is 10 by 10.
        /// </summary>
        private void DrawCheckerBoard(PdfGraphics graphics, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor color = this.hatchPen.Color as PdfPatternColor;
            if (color != null)
            {
                brush = new PdfPatternBrush(color);
            }
            else
            {
                brush = new PdfBrush(this.hatchPen.Color);
            }
            graphics.DrawRectangle(brush, (double) 0, (double) 0, width / 2.0, height / 2.0);
            graphics.DrawRectangle(brush, width / 2.0, height / 2.0, width / 2.0, height / 2.0);
        }

        /// <summary>
        /// A filled ellipse inside the given box, with the brush chosen the same way as in the
        /// checkerboard.
        /// </summary>
        private void DrawDisc(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor color = this.hatchPen.Color as PdfPatternColor;
            if (color != null)
            {
                brush = new PdfPatternBrush(color);
            }
            else
            {
                brush = new PdfBrush(this.hatchPen.Color);
            }
            graphics.DrawEllipse(brush, x, y, width, height);
        }

        /// <summary>
        /// Two lines that join opposite corners of the tile.
        /// </summary>
        private void DrawDiagonalCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, (double) 0, (double) 0, width, height);
            graphics.DrawLine(this.hatchPen, (double) 0, height, width, (double) 0);
        }

        /// <summary>
        /// Rebuilds the tile contents from scratch: Reset and WritePrologue start a new drawing,
        /// and the background is painted first so the figure lies on top. With a null hatch pen
        /// only the background is drawn. A style with no case below draws no figure.
        /// </summary>
        private void UpdatePattern()
        {
            double width = this.Width;
            double height = this.Height;
            PdfGraphics graphics = ((this.color.ColorSpace as PdfPatternColorSpace).Pattern as PdfColoredTilingPattern).Graphics;
            graphics.Reset();
            graphics.Container.WritePrologue();
            if (this.backgroundBrush != null)
            {
                graphics.DrawRectangle(this.backgroundBrush, (double) 0, (double) 0, width, height);
            }
            if (this.hatchPen != null)
            {
                switch (this.style)
                {
                    case PdfHatchBrushStyle.Cross:
                        this.DrawCross(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.DiagonalCross:
                        this.DrawDiagonalCross(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.ForwardDiagonal:
                        this.DrawForwardDiagonal(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.BackwardDiagonal:
                        this.DrawBackwardDiagonal(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.Horizontal:
                        this.DrawHorizontal(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.Vertical:
                        this.DrawVertical(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.CheckerBoard:
                        this.DrawCheckerBoard(graphics, width, height);
                        break;

                    case PdfHatchBrushStyle.LargeDiamond:
                        this.DrawDiamond(graphics, (double) 0, (double) 0, width, height);
                        break;

                    // The small variants use a centred box inset by a quarter of the tile on each
                    // side and half its size. For 20 by 20 that box starts at (5,5) and is 10 by
                    // 10.
                    case PdfHatchBrushStyle.SmallDiamond:
                        this.DrawDiamond(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;

                    case PdfHatchBrushStyle.LargeDisc:
                        this.DrawDisc(graphics, (double) 0, (double) 0, width, height);
                        break;

                    case PdfHatchBrushStyle.SmallDisc:
                        this.DrawDisc(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;

                    case PdfHatchBrushStyle.LargeCircle:
                        this.DrawCircle(graphics, (double) 0, (double) 0, width, height);
                        break;

                    case PdfHatchBrushStyle.SmallCircle:
                        this.DrawCircle(graphics, width / 4.0, height / 4.0, width / 2.0, height / 2.0);
                        break;
                }
            }
        }

        /// <summary>
        /// Three parallel lines of slope height/width, one tile apart. For 20 by 20 they are y = x
        /// + 20, y = x and y = x − 20. The outer two pass through the corners (0,20) and (20,0) and
        /// run past the tile.
        /// </summary>
        private void DrawBackwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, -width, (double) 0, width, 2.0 * height);
            graphics.DrawLine(this.hatchPen, (double) 0, (double) 0, width, height);
            graphics.DrawLine(this.hatchPen, (double) 0, -height, 2.0 * width, height);
        }

        /// <summary>
        /// An outlined ellipse stroked with the hatch pen, unlike the filled disc.
        /// </summary>
        private void DrawCircle(PdfGraphics graphics, double x, double y, double width, double height)
        {
            graphics.DrawEllipse(this.hatchPen, x, y, width, height);
        }

        private void DrawCross(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, width / 2.0, (double) 0, width / 2.0, height);
            graphics.DrawLine(this.hatchPen, (double) 0, height / 2.0, width, height / 2.0);
        }

        /// <summary>
        /// A filled diamond whose corners are the midpoints of the box's sides. For LargeDiamond on
        /// a 20 by 20 tile the corners are (0,10), (10,0), (20,10) and (10,20).
        /// </summary>
        private void DrawDiamond(PdfGraphics graphics, double x, double y, double width, double height)
        {
            PdfBrush brush = null;
            PdfPatternColor color = this.hatchPen.Color as PdfPatternColor;
            if (color != null)
            {
                brush = new PdfPatternBrush(color);
            }
            else
            {
                brush = new PdfBrush(this.hatchPen.Color);
            }
            PdfPath path = new PdfPath();
            path.StartSubpath(x, y + (height / 2.0));
            path.AddLineTo(x + (width / 2.0), y);
            path.AddLineTo(x + width, y + (height / 2.0));
            path.AddLineTo(x + (width / 2.0), y + height);
            path.CloseSubpath();
            graphics.DrawPath(brush, path);
        }

        /// <summary>
        /// Three parallel lines of slope −height/width, one tile apart. For 20 by 20 they are x + y
        /// = 0, 20 and 40, and the outer two pass through the corners (0,0) and (20,20).
        /// </summary>
        private void DrawForwardDiagonal(PdfGraphics graphics, double width, double height)
        {
            graphics.DrawLine(this.hatchPen, -width, height, width, -height);
            graphics.DrawLine(this.hatchPen, (double) 0, height, width, (double) 0);
            graphics.DrawLine(this.hatchPen, (double) 0, 2.0 * height, 2.0 * width, (double) 0);
        }

        /// <summary>
        /// Setting the current style does nothing; any other style redraws the tile.
        /// </summary>
        public PdfHatchBrushStyle Style
        {
            get
            {
                return this.style;
            }
            set
            {
                if (this.style != value)
                {
                    this.style = value;
                    this.UpdatePattern();
                }
            }
        }

        /// <summary>
        /// The pen strokes the lines and outlines and supplies the color for the filled figures.
        /// Every set redraws the tile, even with the same pen. Null leaves only the background.
        /// </summary>
        public PdfPen HatchColor
        {
            get
            {
                return this.hatchPen;
            }
            set
            {
                this.hatchPen = value;
                this.UpdatePattern();
            }
        }

        /// <summary>
        /// Brush painted over the whole tile before the figure; null means no background. Every set
        /// redraws the tile.
        /// </summary>
        public PdfBrush HatchBackgroundColor
        {
            get
            {
                return this.backgroundBrush;
            }
            set
            {
                this.backgroundBrush = value;
                this.UpdatePattern();
            }
        }

        /// <summary>
        /// Read from the tiling pattern made in the constructor; no setter is provided here.
        /// </summary>
        public double Width
        {
            get
            {
                PdfPatternColorSpace space = base.color.ColorSpace as PdfPatternColorSpace;
                return ((PdfColoredTilingPattern) space.Pattern).Width;
            }
        }

        public double Height
        {
            get
            {
                PdfPatternColorSpace space = base.color.ColorSpace as PdfPatternColorSpace;
                return ((PdfColoredTilingPattern) space.Pattern).Height;
            }
        }
    }
}
