/*
 * Converts a GDI+ Bitmap into a WPF BitmapSource for smart tag icons by way of a native HBITMAP,
 * which is deleted after each attempt. Conversions are serialized on a single static lock. If the
 * lock is already held, the call does not wait; it logs and returns null, just as it returns null
 * for a null bitmap or a failed conversion.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using TalreLio.Core.ExceptionHandling;

namespace DocumentationMaintenance
{
    internal static class BitmapSourceConverter
    {
        #region Methods (2) 

        // Public Methods (1) 

        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            if (bitmap == null)
                return null;

            // TryEnter without a timeout returns false at once when another thread holds the lock,
            // so the call falls through to the log and returns null.
            if (Monitor.TryEnter(_lockObject))
            {
                try
                {
                    // GetHbitmap creates a GDI object that the garbage collector does not free, so
                    // it must be released with DeleteObject.
                    IntPtr hBitmap = bitmap.GetHbitmap();

                    try
                    {
                        var imageSource = Imaging.CreateBitmapSourceFromHBitmap(
                            hBitmap,
                            IntPtr.Zero,
                            Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

                        return imageSource;
                    }
                    catch (Exception ex)
                    {
                        UnhandledExceptionManager.LogExceptionHandler("SmartTagImaging->DeleteObject", ex);

                        // Eat all exceptions.
                        // Not much we can do if the image is bad.
                        return null;
                    }
                    finally
                    {
                        // This runs after the return value is computed, so the handle is deleted
                        // on both the success path and the failure path; the result of the delete
                        // is ignored.
                        bool result = DeleteObject(hBitmap);
                    }
                }
                finally
                {
                    // Releases the lock only on the path where TryEnter succeeded.
                    Monitor.Exit(_lockObject);
                }
            }

            UnhandledExceptionManager.LogHandler("CreateBitmapSourceFromBitmap->_lockObject lock failed.");
            return null;
        }

        #endregion Methods 

        #region Fields (1) 

        private static object _lockObject = new object();

        #endregion Fields

        // Private Methods (1) 

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
