/*
 * Plays and stops sound files on the device through Helpers.PlaySound, and reports any exception
 * to WB instead of throwing.
 */
using System;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace JalnoNia
{
    public class Sound
    {
        private WhiteBoard WB = WhiteBoard.GetInstance();

        public void Play(string strFileName)
        {
            try
            {
                // A missing file is skipped; SND_NODEFAULT also keeps PlaySound from using the
                // system default sound, and SND_ASYNC returns without waiting for playback.
                if (WB.FileExists(strFileName))
                {
                    Helpers.PlaySound(strFileName, IntPtr.Zero, Helpers.PlaySoundFlags.SND_NOWAIT
                       | Helpers.PlaySoundFlags.SND_ASYNC | Helpers.PlaySoundFlags.SND_FILENAME
                       | Helpers.PlaySoundFlags.SND_NODEFAULT);
                }
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Play (PDA)", e.Message);
            }
        }
       
       
        public void Stop()
        {
            try
            {
                // A null sound name with SND_ASYNC stops the sound that is playing.
                Helpers.PlaySound(null, IntPtr.Zero, Helpers.PlaySoundFlags.SND_ASYNC | Helpers.PlaySoundFlags.SND_FILENAME);
            }
            catch (Exception e)
            {
                WB.NotifyAboutError("Stop (PDA)", e.Message);
            }
        }
    }
}
