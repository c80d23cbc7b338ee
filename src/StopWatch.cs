/*
 * Developer support: times a named section. Start notes the time; Stop records the elapsed
 * milliseconds in WB.tidmeddelande and, for a section slower than SlowMs, writes the name and the
 * time to Timer.xml through WB.WriteTimerMsgToFile.
 */
using System;

namespace JalnoNia
{
    /// <summary>One time message: the section's name, its time in milliseconds and when it ended.</summary>
    public class tidsdata
    {
        public string Namn;
        public int Millisekunder;
        public DateTime Tid;
    }

    public class StopWatch
    {
        /// <summary>Sections at least this slow are written to Timer.xml.</summary>
        public const int SlowMs = 50;
        /// <summary>How many time messages WB.tidmeddelande keeps.</summary>
        private const int MaxEntries = 200;
        private string name;
        private int startTick;

        public StopWatch(string name)
        {
            this.name = name;
            startTick = Environment.TickCount;
        }

        public void Start()
        {
            startTick = Environment.TickCount;
        }

        public void Stop()
        {
            int ms = Environment.TickCount - startTick;
            WhiteBoard WB = WhiteBoard.GetInstance();
            tidsdata t = new tidsdata();
            t.Namn = name;
            t.Millisekunder = ms;
            t.Tid = DateTime.Now;
            lock (WB.tidmeddelande)
            {
                WB.tidmeddelande.Add(t);
                if (WB.tidmeddelande.Count > MaxEntries)
                    WB.tidmeddelande.RemoveAt(0);
            }
            if (ms >= SlowMs)
                WB.WriteTimerMsgToFile(name, ms.ToString());
        }
    }

    public static class Utvecklarsupport
    {
        public class StopWatch : global::JalnoNia.StopWatch
        {
            public StopWatch(string name) : base(name) { }
        }
    }
}
