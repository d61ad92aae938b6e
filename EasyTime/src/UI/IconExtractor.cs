using System;
using EasyTime.Interop;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace EasyTime.UI
{
    /// <summary>
    /// Icon extraction helper class.
    /// </summary>
    public class IconExtractor
    {
        private string iconsFolder;

        public IconExtractor(string iconsFolder)
        {
            // As in Database, argument errors here are wrapped in TypeInitializationException. The
            // folder is stored but not used by the static extraction method.
            if (iconsFolder == null)
            {
                throw new TypeInitializationException("EasyTime.UI.IconExtractor", new ArgumentNullException("iconsFolder"));
            }

            if (iconsFolder.Length == 0)
            {
                throw new TypeInitializationException("EasyTime.UI.IconExtractor", new ArgumentException("iconsFolder"));
            }

            this.iconsFolder = iconsFolder;
        }

        /// <summary>
        /// Extrac icons from .exe and .dll files.
        /// </summary>
        /// <param name="fileName">The full path of the image file.</param>
        /// <param name="parentHandle">The parent form handle.</param>
        /// <returns>Returns extracted icon.</returns>
        public static Icon ExtracIconFromFile(string fileName, IntPtr parentHandle)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (fileName.Length == 0)
            {
                throw new ArgumentException("Parameter's [fileName] length is invalid.");
            }

            if (IntPtr.Zero == parentHandle)
            {
                throw new ArgumentNullException("parentHandle");
            }

            // Check for optimization - if file doesn't exist return.
            if (!File.Exists(fileName))
            {
                return null;
            }

            // Index 0 requests the first icon in the file. A zero handle means the file has no
            // icon, and 1 that it is no executable, library or icon file; the method then returns
            // null rather than throwing.
            IntPtr hIcon = Win32.ExtractIcon(parentHandle, fileName, 0);

            // Check for optimization - if hIcon's handle has zero value return.
            if (IntPtr.Zero == hIcon || new IntPtr(1) == hIcon)
            {
                return null;
            }

            // The Icon keeps a copy of the native icon, so the extracted handle is destroyed here.
            Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
            Win32.DestroyIcon(hIcon);

            return icon;
        }
    }
}
