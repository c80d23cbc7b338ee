/*
 * Runs the saving loop on a worker thread, calling SaveComponentValues on the shared WhiteBoard's
 * P member every five seconds until Stop is called. The stop request is a plain flag that the loop
 * polls every 100 ms, so Stop returns at once and the loop ends at its next check.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace JalnoNia
{
    /// <summary>
    /// Worker thread SettingsSaver_ThreadClass.
    /// </summary>

    public class SettingsSaver_ThreadClass
    {
        const bool verbose = false;

        private ManualResetEvent m_EventStop;               // Signaled to tell the worker thread to stop
        private ManualResetEvent m_EventStopped;            // Signaled when the worker thread has stopped

        private WhiteBoard whiteboard;
        /// <summary>
        /// Set to true by Run and to false by Stop; the loop reads it on the worker thread while
        /// Stop writes it from the caller's thread.
        /// </summary>
        private bool running;

        /// <summary>
        /// Constructor - saves signal events.
        /// </summary>
        /// <param name="eventStop"> Signaled when the worker thread should stop</param>
        /// <param name="eventStopped"> Signaled when the worker thread has stopped.</param>
        public SettingsSaver_ThreadClass(ManualResetEvent eventStop, ManualResetEvent eventStopped)
        {
            m_EventStop = eventStop;
            m_EventStopped = eventStopped;
            whiteboard = WhiteBoard.GetInstance();
        }


        /// <summary>
        /// Run the thread - saves the component values every five seconds.
        /// </summary>
        public void Run()
        {
            try
            {

                running = true;
                while (running)
                {
                    // Fifty 100 ms sleeps make up the 5 s period, and a stop request ends the wait
                    // within about 100 ms.
                    for (int i = 0; i < 50; i++)
                    {
                        

                        if (!running)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                    
                    // Checked again so that a Stop during the wait does not trigger one last save.
                    if (running)
                    {
                        whiteboard.P.SaveComponentValues();
                    }
                }
            }
            catch (Exception e)
            {
                if (!(e is System.Threading.ThreadAbortException))
                {
                    NotifyAboutErrorSettingsSaver("SettingsSaver.Run", e.Message);
                }
            }
        }

        /// <summary>
        /// Request the stop of the thread
        /// </summary>
        public void Stop()
        {
            running = false;
        }

        public void NotifyAboutErrorSettingsSaver(String method, String error)
        {
        }

    }
}
