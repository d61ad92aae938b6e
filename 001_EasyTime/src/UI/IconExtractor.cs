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
            // icon, and the method then returns null rather than throwing.
            IntPtr hIcon = Win32.ExtractIcon(parentHandle, fileName, 0);

            // Check for optimization - if hIcon's handle has zero value return.
            if (IntPtr.Zero == hIcon)
            {
                return null;
            }

            // The Icon wraps the native handle rather than copying it, so the handle must stay
            // valid for as long as the icon is used.
            Icon icon = Icon.FromHandle(hIcon);

            return icon;
        }
    }
}
