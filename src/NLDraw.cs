/*
 * Static drawing helpers that scale sizes, shift and hex-convert colors, convert images to and
 * from bytes, make grayscale copies, resize, set resolution and save JPEGs with encoder settings.
 * The image methods with a try/catch call EXC_Clear first and EXC_Save on failure, so after a null
 * or false result the inherited LastException holds the cause and NLExcepts has a record of it.
 * The size helpers only compute dimensions, and their results can be passed to ImageResize, which
 * draws into a new bitmap of exactly the given size.
 */
using System;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Drawing;

namespace ZalviTo
{
    public class NLDraw : ZalvitoExceptions
    {
        /// <summary>
        /// Scales both sides by toHeight divided by the current height, so the aspect ratio is
        /// kept. With enableZoomUp false, a size already at or below toHeight comes back unchanged,
        /// e.g. 200x100 with toHeight 300. Otherwise 800x600 with toHeight 300 uses a scale of 0.5
        /// for both sides, rounded as NLNums.IntMultiply does.
        /// </summary>
        public static Size SizeToHeight(Size origSize, int toHeight, bool enableZoomUp)
        {
            if (!enableZoomUp && origSize.Height <= toHeight)
                return origSize;

            float scale = (float)toHeight / (float)origSize.Height;
            origSize.Width = NLNums.IntMultiply(origSize.Width, scale);
            origSize.Height = NLNums.IntMultiply(origSize.Height, scale);
            return origSize;
        }

        /// <summary>
        /// Same as SizeToHeight but keyed on width: the scale is toWidth over the current width,
        /// and with enableZoomUp false a width at or below toWidth leaves the size as is.
        /// </summary>
        public static Size SizeToWidth(Size origSize, int toWidth, bool enableZoomUp)
        {
            if (!enableZoomUp && origSize.Width <= toWidth)
                return origSize;

            float scale = (float)toWidth / (float)origSize.Width;
            origSize.Width = NLNums.IntMultiply(origSize.Width, scale);
            origSize.Height = NLNums.IntMultiply(origSize.Height, scale);
            return origSize;
        }

        /// <summary>
        /// A channel whose offset is zero is copied untouched, and the others go through
        /// NLNums.IntToByte. The three-argument FromArgb sets alpha to 255, so the result is opaque
        /// whatever the input alpha was.
        /// </summary>
        public static Color ChangeColor(Color orig, int addR, int addG, int addB)
        {
            int r = orig.R;
            int g = orig.G;
            int b = orig.B;
            if (addR != 0)
            {
                r = r + addR;
                r = NLNums.IntToByte(r);
            }
            if (addG != 0)
            {
                g = g + addG;
                g = NLNums.IntToByte(g);
            }
            if (addB != 0)
            {
                b = b + addB;
                b = NLNums.IntToByte(b);
            }
            return Color.FromArgb(r, g, b);
        }

        public static Color ChangeColor(Color orig, int addCol)
        {
            return ChangeColor(orig, addCol, addCol, addCol);
        }

        /// <summary>
        /// Encodes in imgFormat, or PNG when none is given. A null image returns null before
        /// EXC_Clear runs, so LastException keeps its earlier value; an encoding failure returns
        /// null with the error saved.
        /// </summary>
        public static byte[] ImageToBytes(Image imageIn, System.Drawing.Imaging.ImageFormat imgFormat = null)
        {
            if (imageIn == null)
                return null;

            EXC_Clear();
            byte[] arrayOut = null;
            try
            {
                var fmt = System.Drawing.Imaging.ImageFormat.Png;
                if (imgFormat != null)
                    fmt = imgFormat;

                var ms = new MemoryStream();
                imageIn.Save(ms, fmt);
                arrayOut = ms.ToArray();
                ms.Close();
                ms.Dispose();
            }
            catch (Exception ex)
            {
                EXC_Save(ex);
            }
            return arrayOut;
        }

        /// <summary>
        /// Null input returns null without touching LastException; undecodable data returns null
        /// with the error saved through EXC_Save.
        /// </summary>
        public static Image ImageFromBytes(byte[] arrayIn)
        {
            if (arrayIn == null)
                return null;

            EXC_Clear();
            Image imageOut = null;
            try
            {
                // The stream stays open, as the returned image reads from it for its whole life.
                var ms = new MemoryStream(arrayIn);
                imageOut = Image.FromStream(ms);
            }
            catch (Exception ex)
            {
                EXC_Save(ex);
            }
            return imageOut;
        }

        /// <summary>
        /// Fits orig inside maxWidth by maxHeight with its aspect ratio kept, scaling up or down:
        /// the longer side takes its limit, then both limits are rechecked because the derived side
        /// can overshoot. For example 400x300 into 100x50 first gives 100x75; 75 exceeds 50, so
        /// height becomes 50 and width 50*400/300 = 66.67, truncated to 66.
        /// </summary>
        public static Size ZoomSize(Size orig, int maxWidth, int maxHeight)
        {
            var nsz = new Size(0, 0);

            //first attempt to geometry match
            if (orig.Width >= orig.Height)
            {
                nsz.Width = maxWidth;
                nsz.Height = (int)((double)(maxWidth * orig.Height) / (double)orig.Width);
            }
            if (orig.Height > orig.Width)
            {
                nsz.Height = maxHeight;
                nsz.Width = (int)((double)(maxHeight * orig.Width) / (double)orig.Height);
            }

            //check again if is in area
            if (nsz.Width > maxWidth)
            {
                nsz.Width = maxWidth;
                nsz.Height = (int)((double)(nsz.Width * orig.Height) / (double)orig.Width);
            }

            // This check runs last and can only shrink the width further, so the width limit still
            // holds afterwards.
            if (nsz.Height > maxHeight)
            {
                nsz.Height = maxHeight;
                nsz.Width = (int)((double)(nsz.Height * orig.Width) / (double)orig.Height);
            }

            return nsz;
        }

        /// <summary>
        /// Only the hex digits of the input count, so "#FF8000" and "ff-80-00" both give red 255,
        /// green 128, blue 0. Any digit count other than six, including eight-digit forms with
        /// alpha, gives Color.Empty.
        /// </summary>
        public static Color HexStringToColor(string hexColor)
        {
            //remove all non hexa stuff
            string hexDigits = ExtractHexDigits(hexColor);
            if (hexDigits.Length != 6) // ignore alpha (8 digits)
                return Color.Empty;

            //three segments
            string r = hexDigits.Substring(0, 2);
            string g = hexDigits.Substring(2, 2);
            string b = hexDigits.Substring(4, 2);

            Color c = Color.Empty;
            // \d in .NET also matches non-ASCII Unicode digits, which hex parsing rejects; the
            // catch turns that into Color.Empty.
            try
            {
                int red = int.Parse(r, System.Globalization.NumberStyles.HexNumber);
                int gre = int.Parse(g, System.Globalization.NumberStyles.HexNumber);
                int blu = int.Parse(b, System.Globalization.NumberStyles.HexNumber);
                c = Color.FromArgb(red, gre, blu);
            }
            catch
            {
                return Color.Empty;
            }
            return c;
        }

        /// <summary>
        /// Generate a hex string from a Color
        /// </summary>
        /// <param name="col">Color</param>
        /// <param name="withHash">If true, split with "#"</param>
        /// <returns></returns>
        public static string GetHexFromColor(Color col, bool withHash)
        {
            // Each channel is padded to at least two characters and the whole is upper-cased,
            // giving RRGGBB with an optional leading # and no alpha.
            string r = NLConvs.ToHexaNumber(col.R).PadLeft(2, '0');
            string g = NLConvs.ToHexaNumber(col.G).PadLeft(2, '0');
            string b = NLConvs.ToHexaNumber(col.B).PadLeft(2, '0');
            string rgb = string.Format("{0}{1}{2}", r, g, b).ToUpper();

            if (withHash) rgb = string.Format("#{0}", rgb);
            return rgb;
        }

        /// <summary>
        /// Tests each character on its own and keeps the matches in order, e.g. "#a1B2c3" becomes
        /// "a1B2c3".
        /// </summary>
        private static string ExtractHexDigits(string input)
        {
            // remove any characters that are not hex digits (like #)
            var rx = new Regex(@"[abcdefABCDEF\d]+", RegexOptions.Compiled);
            string newNums = "";

            foreach (var character in input)
            {
                if (rx.IsMatch(character.ToString()))
                    newNums += character.ToString();
            }
            return newNums;
        }

        /// <summary>
        /// Change bitmap resolution in memory
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="dpiX">Hor res (0-...)</param>
        /// <param name="dpiY">Vert res (0-...)</param>
        /// <returns></returns>
        public static bool SetMyImageResolution(ref Image image, float dpiX, float dpiY)
        {
            // The cast needs a Bitmap; another Image type or a failed SetResolution returns false
            // with LastException set. The object is changed in place and the ref is never
            // reassigned.
            EXC_Clear();
            try
            {
                ((Bitmap)image).SetResolution(dpiX, dpiY);
            }
            catch (Exception ex)
            {
                EXC_Save(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Convert an image to a gray scale
        /// </summary>
        /// <param name="sourceImage">Image</param>
        /// <returns>Image</returns>
        public static Image ConvertToGrayscale(Image sourceImage)
        {
            // clone the image
            Bitmap source = new Bitmap(sourceImage, sourceImage.Size);

            // process each pixel ,  
            // make a Bitmap the same size as the image
            Bitmap output = new Bitmap(sourceImage, source.Width,
            source.Height);
            // Each pixel is replaced by a luminance value weighted 0.3 red, 0.59 green and 0.11
            // blue. The weights sum to 1, so the value stays within 0 to 255; pure red 255,0,0
            // gives 76.5, truncated to 76. Alpha is dropped because the three-argument FromArgb
            // makes each pixel opaque.
            for (int y = 0; y < output.Height; y++)
                for (int x = 0; x < output.Width; x++)
                {
                    Color pixelColour = source.GetPixel(x, y);
                    int s = (int)(pixelColour.R * 0.3 + pixelColour.G * 0.59 + pixelColour.B * 0.11);
                    var gray = Color.FromArgb(s, s, s);
                    output.SetPixel(x, y, gray);
                }

            // Only the temporary copy is disposed; the caller owns the returned bitmap.
            source.Dispose();
            return output;
        }

        /// <summary>
        /// Save an image to Filename with jpeg compression
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="fileName">File name</param>
        /// <param name="quality">quality 0-100</param>
        /// <param name="compression">compression 0-100</param>
        /// <returns></returns>
        public static bool SaveCompressedJpeg(Image image, string fileName, int quality, int compression)
        {
            EXC_Clear();
            try
            {
                // Quality and compression go to the JPEG codec as two encoder parameters. Any
                // failure is caught, saved in LastException and reported as false.
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(2);
                encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                encoderParams.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)compression);


                System.Drawing.Imaging.ImageCodecInfo encoderInfo = GetEncoderInfo("image/jpeg");

                image.Save(fileName, encoderInfo, encoderParams);
            }
            catch (Exception ex)
            {
                EXC_Save(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save an image to Filename with jpeg compression
        /// </summary>
        /// <param name="image">Image</param>
        /// <param name="data">MemoryStream</param>
        /// <param name="quality">quality 0-100</param>
        /// <param name="compression">compression 0-100</param>
        /// <returns></returns>
        public static bool SaveCompressedJpeg(Image image, MemoryStream data, int quality, int compression)
        {
            EXC_Clear();
            try
            {
                // Same as the file overload, but the stream is left positioned after the written
                // bytes, so a caller must reset Position before reading it back.
                System.Drawing.Imaging.EncoderParameters encoderParams = new System.Drawing.Imaging.EncoderParameters(2);
                encoderParams.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                encoderParams.Param[1] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)compression);


                System.Drawing.Imaging.ImageCodecInfo encoderInfo = GetEncoderInfo("image/jpeg");

                image.Save(data, encoderInfo, encoderParams);
            }
            catch (Exception ex)
            {
                EXC_Save(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// String equality is ordinal and case-sensitive; the first match wins, and null comes back
        /// when no encoder matches.
        /// </summary>
        public static System.Drawing.Imaging.ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            System.Drawing.Imaging.ImageCodecInfo[] encoders;
            encoders = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < encoders.Length; i++)
            {
                if (encoders[i].MimeType == mimeType)
                    return encoders[i];
            }
            return null;
        }

        /// <summary>
        /// Re-encodes as BMP in memory and decodes again, giving an Image object separate from the
        /// original. Position goes back to 0 because Save leaves it at the end. No exception is
        /// caught here.
        /// </summary>
        public static Image GetSafeQualityImage(Image image)
        {
            var data = new MemoryStream();
            image.Save(data, System.Drawing.Imaging.ImageFormat.Bmp);
            data.Position = 0;
            // The stream stays open, as the returned image reads from it for its whole life.
            image = Image.FromStream(data);
            return image;
        }

        /// <summary>
        /// Get the image format from the name
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <returns></returns>
        public static System.Drawing.Imaging.ImageFormat GetImageFormat(string fileName)
        {
            // " Photo.JPEG " maps to Jpeg after trimming and lower-casing; an unrecognized
            // extension keeps MemoryBmp.
            var format = System.Drawing.Imaging.ImageFormat.MemoryBmp;
            var fn = fileName.Trim().ToLower();
            if (fn.EndsWith(".jpg") || fn.EndsWith(".jpeg")) format = System.Drawing.Imaging.ImageFormat.Jpeg;
            if (fn.EndsWith(".bmp")) format = System.Drawing.Imaging.ImageFormat.Bmp;
            if (fn.EndsWith(".png")) format = System.Drawing.Imaging.ImageFormat.Png;
            if (fn.EndsWith(".tif") || fn.EndsWith(".tiff")) format = System.Drawing.Imaging.ImageFormat.Tiff;

            return format;
        }

        /// <summary>
        /// Resize an image
        /// </summary>
        /// <param name="img">Image</param>
        /// <param name="newX">New size X</param>
        /// <param name="newY">New size Y</param>
        /// <param name="setDpi">Set Dpi</param>
        /// <param name="interpolation">Interpolation mode</param>
        /// <returns></returns>
        public static System.Drawing.Image ImageResize(System.Drawing.Image img, int newX, int newY,
            int setDpi, System.Drawing.Drawing2D.InterpolationMode interpolation)
        {
            // Stretches img to exactly newX by newY, so the aspect ratio holds only if the caller
            // picks matching sizes, for instance from ZoomSize. A setDpi of zero or less keeps the
            // default resolution. The result belongs to the caller, and img is not disposed.
            var nuSize = new Bitmap(newX, newY);
            if (setDpi > 0)
                nuSize.SetResolution(setDpi, setDpi);
            System.Drawing.Graphics gr_dest = System.Drawing.Graphics.FromImage(nuSize);
            gr_dest.InterpolationMode = interpolation;
            gr_dest.DrawImage(img, 0, 0, newX, newY);
            gr_dest.Dispose();
            return nuSize;
        }

        /// <summary>
        /// Maps true to HighQualityBicubic and false to Default before delegating.
        /// </summary>
        public static Image ImageResize(Image img, int newX, int newY,
            int setDpi, bool useHighQuality)
        {
            var interpol = System.Drawing.Drawing2D.InterpolationMode.Default;
            if (useHighQuality)
                interpol = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            return ImageResize(img, newX, newY, setDpi, interpol);
        }
    }
}
