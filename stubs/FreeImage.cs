// Stand-in for the FreeImage.NET wrapper (FreeImageAPI): the few calls the client makes,
// passed through P/Invoke to Debian's native libfreeimage3.
using System;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_BMP = 0,
        FIF_JPEG = 2,
        FIF_PNG = 13,
        FIF_TIFF = 18,
        FIF_PSD = 20,
        FIF_GIF = 25,
    }

    public enum FREE_IMAGE_COLOR_DEPTH
    {
        FICD_24_BPP = 24,
    }

    [Flags]
    public enum FREE_IMAGE_SAVE_FLAGS
    {
        DEFAULT = 0,
        JPEG_QUALITYSUPERB = 0x80,
    }

    /// <summary>
    /// A handle to a native bitmap.
    /// </summary>
    public struct FIBITMAP
    {
        internal IntPtr data;

        public bool IsNull
        {
            get { return data == IntPtr.Zero; }
        }
    }

    public static class FreeImage
    {
        const string Lib = "libfreeimage.so.3";

        [DllImport(Lib, EntryPoint = "FreeImage_GetVersion")]
        static extern IntPtr GetVersion();

        [DllImport(Lib, EntryPoint = "FreeImage_GetFileType")]
        static extern FREE_IMAGE_FORMAT GetFileType(string filename, int size);

        [DllImport(Lib, EntryPoint = "FreeImage_GetFIFFromFilename")]
        static extern FREE_IMAGE_FORMAT GetFIFFromFilename(string filename);

        [DllImport(Lib, EntryPoint = "FreeImage_Load")]
        static extern IntPtr Load(FREE_IMAGE_FORMAT fif, string filename, int flags);

        [DllImport(Lib, EntryPoint = "FreeImage_Save")]
        static extern bool Save(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);

        [DllImport(Lib, EntryPoint = "FreeImage_Unload")]
        static extern void Unload(IntPtr dib);

        [DllImport(Lib, EntryPoint = "FreeImage_GetBPP")]
        static extern uint GetBPP(IntPtr dib);

        [DllImport(Lib, EntryPoint = "FreeImage_ConvertTo24Bits")]
        static extern IntPtr ConvertTo24Bits(IntPtr dib);

        /// <summary>
        /// True when the native library can be loaded.
        /// </summary>
        public static bool IsAvailable()
        {
            try
            {
                return GetVersion() != IntPtr.Zero;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Loads a file; an unknown format is found from the file's content, then its name,
        /// and written back into format. A file that can't be read gives a null bitmap.
        /// </summary>
        public static FIBITMAP LoadEx(string filename, ref FREE_IMAGE_FORMAT format)
        {
            if (format == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
            {
                format = GetFileType(filename, 0);
                if (format == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
                {
                    format = GetFIFFromFilename(filename);
                }
            }
            FIBITMAP dib = new FIBITMAP();
            if (format != FREE_IMAGE_FORMAT.FIF_UNKNOWN)
            {
                dib.data = Load(format, filename, 0);
            }
            return dib;
        }

        public static uint GetBPP(FIBITMAP dib)
        {
            return GetBPP(dib.data);
        }

        /// <summary>
        /// Returns a new bitmap of the given depth; the source is left loaded.
        /// </summary>
        public static FIBITMAP ConvertColorDepth(FIBITMAP dib, FREE_IMAGE_COLOR_DEPTH colorDepth)
        {
            FIBITMAP result = new FIBITMAP();
            result.data = ConvertTo24Bits(dib.data);
            return result;
        }

        /// <summary>
        /// As above; with unloadSource the source is unloaded once a new bitmap was made.
        /// </summary>
        public static FIBITMAP ConvertColorDepth(FIBITMAP dib, FREE_IMAGE_COLOR_DEPTH colorDepth, bool unloadSource)
        {
            FIBITMAP result = ConvertColorDepth(dib, colorDepth);
            if (unloadSource && !result.IsNull && result.data != dib.data)
            {
                UnloadEx(ref dib);
            }
            return result;
        }

        /// <summary>
        /// Saves in the given format and depth; with unloadSource the bitmap is unloaded after.
        /// </summary>
        public static bool SaveEx(ref FIBITMAP dib, string filename, FREE_IMAGE_FORMAT format,
            FREE_IMAGE_SAVE_FLAGS flags, FREE_IMAGE_COLOR_DEPTH colorDepth, bool unloadSource)
        {
            FIBITMAP toSave = GetBPP(dib) == (uint)colorDepth ? dib : ConvertColorDepth(dib, colorDepth);
            bool saved = Save(format, toSave.data, filename, (int)flags);
            if (toSave.data != dib.data)
            {
                Unload(toSave.data);
            }
            if (unloadSource)
            {
                UnloadEx(ref dib);
            }
            return saved;
        }

        public static void UnloadEx(ref FIBITMAP dib)
        {
            if (!dib.IsNull)
            {
                Unload(dib.data);
                dib.data = IntPtr.Zero;
            }
        }
    }
}
