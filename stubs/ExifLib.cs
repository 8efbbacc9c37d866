// Stand-in for the ExifLib JPEG reader: hands on to MetadataExtractor (size from the JPEG SOF,
// orientation from Exif IFD0 tag 0x0112).
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    // Values are the Exif tag values, named by where row 0 and column 0 of the stored image
    // lie on screen; 2, 4, 5 and 7 are the mirrored ones.
    public enum ExifOrientation
    {
        TopLeft = 1, TopRight = 2, BottomRight = 3, BottomLeft = 4,
        LeftTop = 5, RightTop = 6, RightBottom = 7, LeftBottom = 8
    }

    public class JpegInfo
    {
        public int Width;
        public int Height;
        public ExifOrientation Orientation = ExifOrientation.TopLeft;
    }

    public static class ExifReader
    {
        public static JpegInfo ReadJpeg(byte[] bytes, string name)
        {
            var dirs = JpegMetadataReader.ReadMetadata(new MemoryStream(bytes));
            var info = new JpegInfo();
            var sof = dirs.OfType<JpegDirectory>().FirstOrDefault();
            if (sof != null) { info.Width = sof.GetImageWidth(); info.Height = sof.GetImageHeight(); }
            var ifd0 = dirs.OfType<ExifIfd0Directory>().FirstOrDefault();
            if (ifd0 != null && ifd0.TryGetUInt16(ExifDirectoryBase.TagOrientation, out var o) && o >= 1 && o <= 8)
                info.Orientation = (ExifOrientation)o;
            return info;
        }
    }
}
