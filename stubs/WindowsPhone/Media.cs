// Stand-in for the Windows Phone 8 SDK and phone: colours, fonts, bitmaps and storyboards. The renderer is a
// stand-in: an element's picture is a blank bitmap of its size; SaveJpeg writes a real JPEG (StbImageWriteSharp).
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }

        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    /// <summary>Keeps its source string only: no fonts are shipped here.</summary>
    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }

    public class Transform
    {
    }

    public class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }

        public int PixelHeight { get; protected set; }
    }

    public class BitmapImage : BitmapSource
    {
        internal byte[] Data;

        /// <summary>Reads the picture from the stream, which the caller may close right after.</summary>
        public void SetSource(Stream streamSource)
        {
            var copy = new MemoryStream();
            streamSource.CopyTo(copy);
            Data = copy.ToArray();
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        /// <summary>The element's picture: a blank bitmap of its Width x Height.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var e = (FrameworkElement)element;
            PixelWidth = (int)e.Width;
            PixelHeight = (int)e.Height;
            Pixels = new int[PixelWidth * PixelHeight];
        }

        public int[] Pixels { get; }
    }

    public static class Extensions
    {
        /// <summary>Writes the bitmap as a JPEG of targetWidth x targetHeight, scaled to it.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            var rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                for (int x = 0; x < targetWidth; x++)
                {
                    int argb = bitmap.Pixels[y * bitmap.PixelHeight / targetHeight * bitmap.PixelWidth + x * bitmap.PixelWidth / targetWidth];
                    int i = (y * targetWidth + x) * 3;
                    rgb[i] = (byte)(argb >> 16);
                    rgb[i + 1] = (byte)(argb >> 8);
                    rgb[i + 2] = (byte)argb;
                }
            }
            new ImageWriter().WriteJpg(rgb, targetWidth, targetHeight, ColorComponents.RedGreenBlue, targetStream, quality);
        }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline
    {
        /// <summary>Storyboard.TargetName and Storyboard.TargetProperty, as the XAML sets them.</summary>
        internal string TargetName, TargetProperty;

        public Duration Duration { get; set; }

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    /// <summary>A visual state sets its last key frame's value at once (Control.GoToState).</summary>
    public class ObjectAnimationUsingKeyFrames : Timeline
    {
        public List<DiscreteObjectKeyFrame> KeyFrames { get; } = new List<DiscreteObjectKeyFrame>();
    }

    public class DiscreteObjectKeyFrame
    {
        public object Value { get; set; }
    }

    /// <summary>Nothing is animated: Begin completes at once.</summary>
    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        public void Begin()
        {
            RaiseCompleted();
        }
    }
}
