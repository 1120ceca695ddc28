namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Numbering starts at 1, so default(ImageOrientation), which is 0, matches no named member.
    /// </summary>
    internal enum ImageOrientation: int {TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4, LeftTop = 5, RightTop = 6, RightBottom = 7, LeftBottom = 8}
}
