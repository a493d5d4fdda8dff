using System;
using System.IO;
using System.Data.Common;
using System.Windows.Media;

using SolraRix;
using SolraRix.Model;
using SolraRix.Model.Managers;
using SolraRix.Model.DTO;

using ElriTo.Connection;

#region Clase de Thumbnail

/// <summary>
/// Clase que maneja los Thumbnails
/// </summary>
internal sealed class ImageResizer
{
    #region Propiedades

    /// <summary>
    /// Default bounding box used by the one-argument Resize. It is public static, so changing it
    /// affects every later call.
    /// </summary>
    public static int ThumbnailWidth = 240;
    public static int ThumbnailHeight = 240;

    #endregion


    #region Metodos

    public static byte[] Resize(byte[] fullSizeImageData)
    {
        return Resize(fullSizeImageData, ThumbnailWidth, ThumbnailHeight);
    }

    /// <summary>
    /// Scales the image to fit inside width x height, keeps the aspect ratio and always re-encodes
    /// as JPEG. Null or empty input, or bytes that do not decode as an image, give null.
    /// </summary>
    public static byte[] Resize(byte[] fullSizeImageData, int width, int height)
    {
        // If the Array is Empty then return Empty
        if (fullSizeImageData == null || fullSizeImageData.Length == 0)
        {
            return null;
        }

        // Create Drawing Image Object using image Data
        System.Drawing.Image theImage;

        try
        {
            theImage = System.Drawing.Image.FromStream(new MemoryStream(fullSizeImageData));
        }

        catch
        {
            return null;
        }

        // Get Image Measurements
        int orgW = theImage.Width;
        int orgH = theImage.Height;

        // Calculate Scale Factor with helper function
        float scale = 0.0F;
        float wPercentage = 0.0F;
        float hPercentage = 0.0F;

        // The smaller of the two ratios is used so that both sides fit. Example: 1000x500 into
        // 240x240 gives 0.24 and 0.48, so the scale is 0.24 and the result is 240x120. Images
        // smaller than the box are enlarged the same way.
        wPercentage = Convert.ToSingle(width) / Convert.ToSingle(orgW);
        hPercentage = Convert.ToSingle(height) / Convert.ToSingle(orgH);

        //calculate the scale we should use to maintain dimension ratios
        if (hPercentage < wPercentage)
        {
            scale = hPercentage;
        }

        else
        {
            scale = wPercentage;
        }

        // The int cast truncates any fraction of a pixel.
        int newImageWidth = (int)(orgW * scale);
        int newImageHeight = (int)(orgH * scale);


        var drawingImage = new System.Drawing.Bitmap(newImageWidth, newImageHeight);
        var graphicsHandle = System.Drawing.Graphics.FromImage(drawingImage);

        // Use High Quality Bicubic Interpolation
        // so our shrunken pics don't look like crap
        graphicsHandle.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

        // Draw the Pic we want to save
        graphicsHandle.DrawImage(theImage, 0, 0, newImageWidth, newImageHeight);
        // The source image and graphics are released before encoding; only the new bitmap is still
        // needed.
        graphicsHandle.Dispose();
        theImage.Dispose();

        // Create Memory Stream to get the Image as an Array
        try
        {
            var ms = new MemoryStream();
            drawingImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);

            return ms.ToArray();
        }

        catch (Exception)
        {
            // If JPEG encoding fails, the caller gets the original bytes back, not null.
            return fullSizeImageData;
        }

        finally
        {
            drawingImage.Dispose();
        }
    }

    #endregion
}

#endregion
