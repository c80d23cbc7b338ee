/*
 * Keeps a single SettingsSaver that owns the background thread for periodic saving. GetInstance
 * creates the object on first use and counts the calls. StartSettingSaverThread replaces any
 * running worker with a new thread whose body, ThreadFunction, builds a SettingsSaver_ThreadClass
 * and runs its loop. StopSettingsSaverThread first asks that loop to end through its Stop flag and
 * then aborts the thread.
 */
using System;
using System.Threading;

using System.Windows.Forms;             


namespace JalnoNia
{
    /// <summary>
    /// Runs a worker thread that periodically saves the component values.
    /// </summary>

    class SettingsSaver
    {
        private static SettingsSaver instance;
        /// <summary>
        /// Incremented on every GetInstance call; nothing in this class decrements it.
        /// </summary>
        private static int numOfReference;

        private Thread m_WorkerThread;
        /// <summary>
        /// Assigned on the worker thread inside ThreadFunction, so right after a start it can still
        /// be null or point to the previous loop object.
        /// </summary>
        private SettingsSaver_ThreadClass SendT;

        private ManualResetEvent m_EventStopThread;
        private ManualResetEvent m_EventThreadStopped;

        private WhiteBoard WB;

        private SettingsSaver()
        {
            numOfReference = 0;
            WB = WhiteBoard.GetInstance();
        }

        public static SettingsSaver GetInstance()
        {
            if (instance == null)
            {
                instance = new SettingsSaver();
            }
            numOfReference++;
            return instance;
        }

        /// <summary>
        /// Run the worker thread
        /// </summary>
        public void StartSettingSaverThread()
        {
            try
            {
                // The previous loop is told to stop and its thread is aborted before a new thread
                // is created, so a restart replaces the earlier loop instead of adding a second
                // one.
                if (SendT != null)
                {
                    SendT.Stop();
                }
                if (m_WorkerThread != null)
                {
                    m_WorkerThread.Abort();
                }
                m_WorkerThread = new Thread(new ThreadStart(ThreadFunction));
                m_WorkerThread.Priority = ThreadPriority.Normal;
                m_WorkerThread.Name = "SettingSaverThread";
                m_WorkerThread.Start();
            }
            catch (Exception e)
            {
                // Exceptions whose Message is exactly the text ThreadAbortException are not
                // reported; all others go to NotifyAboutError.
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.StartSettingSaverThread", e.Message);
                }
            }
        }

        /// <summary>
        /// Request a stop of the worker thread.
        /// </summary>
        public void StopSettingsSaverThread()
        {
            try
            {
                if (SendT != null)
                {
                    SendT.Stop();
                }
                // The loop checks its flag every 100 ms, so this wait gives it time to end on its
                // own before Abort is used; the later 200 ms wait gives the abort time to take
                // effect.
                System.Threading.Thread.Sleep(100);
                if (m_WorkerThread != null)
                {
                    m_WorkerThread.Abort();
                    System.Threading.Thread.Sleep(200);
                }
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.StopSettingsSaverThread", e.Message);
                }
            }
        }


        /// <summary>
        /// Called by m_WorkerThread to run the thread.
        /// </summary>
        private void ThreadFunction()
        {
            try
            {
                SendT = new SettingsSaver_ThreadClass(m_EventStopThread, m_EventThreadStopped);
                if (SendT != null)
                {
                    // Run blocks until Stop clears its flag, so ThreadFunction lasts as long as
                    // the worker loop.
                    SendT.Run();
                }
            }
            catch (Exception e)
            {
                if (e.Message != "ThreadAbortException")
                {
                    WB.NotifyAboutError("SettingsSaver.ThreadFunction", e.Message);
                }
            }
        }

    }
}
