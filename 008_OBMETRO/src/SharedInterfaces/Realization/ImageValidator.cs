/*
 * Decides by extension alone whether a path names an image, comparing the upper-cased extension
 * with a fixed list; paths that Path.GetExtension rejects with ArgumentException count as
 * non-images.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SharedInterfaces.Realization
{
    public static class ImageValidator
    {
        public static readonly List<string> ImageExtensions = new List<string> { ".JPG", ".JPEG", ".BMP", ".GIF", ".PNG", ".TIF", ".TIFF" };

        public static bool IsImageFile(string filePath)
        {
            try
            {
                var ext = Path.GetExtension(filePath);
                return ext != null && ImageExtensions.Contains(ext.ToUpperInvariant());
            }
            catch (ArgumentException) { return false; }
        }
    }
}
