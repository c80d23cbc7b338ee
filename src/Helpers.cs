/*
 * Declares the Windows CE PlaySound call from coredll and its flag values, which Sound combines to
 * play and stop sound files, and the loading of image files.
 */
using System;
using System.Runtime.InteropServices;

namespace JalnoNia
{
    /// <summary>
    /// class to represent all helpers for this utility
    /// </summary>
    internal class Helpers
    {
        /// <summary>
        /// enum to hold values for all available
        /// PlaySound system flags
        /// </summary>
        [Flags]
        public enum PlaySoundFlags : int
        {
            /// <summary>
            /// Values are bit flags combined with |; SND_SYNC is zero, so it means only that
            /// SND_ASYNC is absent.
            /// </summary>
            SND_SYNC = 0x0000,
            SND_ASYNC = 0x0001,
            SND_NODEFAULT = 0x0002,
            SND_MEMORY = 0x0004,
            SND_LOOP = 0x0008,
            SND_NOSTOP = 0x0010,
            SND_NOWAIT = 0x00002000,
            SND_ALIAS = 0x00010000,
            /// <summary>
            /// SND_ALIAS_ID contains the SND_ALIAS bit and SND_RESOURCE contains the SND_MEMORY
            /// bit, so a bit test for those also matches these.
            /// </summary>
            SND_ALIAS_ID = 0x00110000,
            SND_FILENAME = 0x00020000,
            SND_RESOURCE = 0x00040004
        }
        /// <summary>
        /// This function will be used to play any sound file;
        /// we simply need to fire a PlaySound command to the device with desired path.
        /// see description: http://msdn.microsoft.com/en-us/library/ms830329.aspx
        /// </summary>
        /// <param name="szSound">The path of the sound file.</param>
        /// <param name="hMod">Not used in our case.</param>
        /// <param name="flags">All flags to control Sound. Please see reference link for above struct.</param>
        /// <returns></returns>
        [DllImport("coredll", EntryPoint = "PlaySound",
         CharSet = CharSet.Unicode)]
        public static extern bool PlaySound(string szSound, IntPtr hMod,
         PlaySoundFlags flags);

        /// <summary>
        /// Loads an image file into memory through a FileStream, so the file is closed again and a
        /// path written with backslashes is opened the same way as every other file of the program.
        /// </summary>
        public static System.Drawing.Bitmap LoadBitmap(string path)
        {
            using (System.IO.FileStream fs = System.IO.File.OpenRead(path))
            using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(fs))
                return new System.Drawing.Bitmap(b);
        }
     }


}
