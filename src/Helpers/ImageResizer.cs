using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvroRa.Logging;
using SkiaSharp;

namespace EvroRa.Helpers
{
    /// <summary>
    /// Shrinks photos before they are attached to a claim, so uploads stay small.
    /// </summary>
    public static class ImageResizer
    {
        /// <summary>
        /// The image scaled down, keeping its proportions, to fit within width by height, in its
        /// own format when that is PNG and as JPEG otherwise. An image that already fits, or data
        /// that is not an image, comes back as given. The claim id is only named in the log.
        /// </summary>
        public static Task<byte[]> ResizeImage(byte[] imageData, string claimId, float width, float height)
        {
            return Task.Run(() =>
            {
                using (var codec = SKCodec.Create(new SKMemoryStream(imageData)))
                {
                    if (codec == null)
                    {
                        LogFactory.Get(typeof(ImageResizer)).Debug("Attachment is not an image; sent as it is.",
                            new Dictionary<string, string> { { "ClaimId", claimId } });
                        return imageData;
                    }

                    var format = codec.EncodedFormat == SKEncodedImageFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg;

                    using (var original = SKBitmap.Decode(codec))
                    {
                        var scale = Math.Min(width / original.Width, height / original.Height);
                        if (scale >= 1)
                        {
                            return imageData;
                        }

                        var size = new SKImageInfo(
                            Math.Max(1, (int)Math.Round(original.Width * scale)),
                            Math.Max(1, (int)Math.Round(original.Height * scale)));

                        using (var resized = original.Resize(size, SKFilterQuality.High))
                        using (var image = SKImage.FromBitmap(resized))
                        using (var data = image.Encode(format, 90))
                        {
                            return data.ToArray();
                        }
                    }
                }
            });
        }
    }
}
