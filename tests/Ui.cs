// The program's UI thread for the tests: one thread named "Main", as the program's own, that runs
// a message loop for the WhiteBoard's timers. Tests run their steps on it and wait for its timers.
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JalnoNia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalnoNia.Tests
{
    public static class Ui
    {
        private static Form host;

        static Ui()
        {
            // The native stand-ins belong beside the program, which the test host runs from a shadow copy.
            string built = Path.GetDirectoryName(new Uri(typeof(WhiteBoard).Assembly.CodeBase).LocalPath);
            foreach (string so in Directory.GetFiles(built, "*.so"))
                File.Copy(so, Path.Combine(Dir, Path.GetFileName(so)), true);
            // The thread touches no static of this class, whose initialiser waits for it.
            ManualResetEvent ready = new ManualResetEvent(false);
            Form form = null;
            Thread t = new Thread(() =>
            {
                Thread.CurrentThread.Name = "Main";
                form = new Form();
                IntPtr h = form.Handle;
                WhiteBoard.GetInstance();
                ready.Set();
                Application.Run();
            });
            t.SetApartmentState(ApartmentState.STA);
            t.IsBackground = true;
            t.Start();
            ready.WaitOne();
            host = form;
        }

        /// <summary>The folder of the program, where it keeps its files.</summary>
        public static string Dir
        {
            get { return Path.GetDirectoryName(typeof(WhiteBoard).Assembly.Location); }
        }

        public static WhiteBoard WB
        {
            get { return Get(() => WhiteBoard.GetInstance()); }
        }

        public static void Run(Action action)
        {
            Exception error = null;
            host.Invoke((MethodInvoker)delegate
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            if (error != null)
                throw new Exception("On the UI thread: " + error.Message, error);
        }

        public static T Get<T>(Func<T> f)
        {
            T r = default(T);
            Run(() => { r = f(); });
            return r;
        }

        /// <summary>Waits while the UI thread runs its timers, until cond holds on it or ms have passed.</summary>
        public static bool WaitFor(Func<bool> cond, int ms = 5000)
        {
            int end = Environment.TickCount + ms;
            while (Environment.TickCount - end < 0)
            {
                if (Get(cond))
                    return true;
                Thread.Sleep(20);
            }
            return Get(cond);
        }

        public static void Sleep(int ms)
        {
            Thread.Sleep(ms);
            Run(() => { });
        }

        /// <summary>Writes a project file of the given screens beside the program and returns its path.</summary>
        public static string WriteProject(string windows, int startsida = 1)
        {
            string path = Path.Combine(Dir, "Test.cxs");
            File.WriteAllText(path, "<Project><ProjectName>Test</ProjectName><Startsida>" + startsida + "</Startsida>" + windows + "</Project>");
            return path;
        }

        /// <summary>
        /// Loads the given screens as the program's project, under the program's main form, which is
        /// started once (with the link on its Ini.xml port), and returns the project.
        /// </summary>
        public static Project Load(string windows, int startsida = 1)
        {
            if (Get(() => WhiteBoard.GetInstance().GrundForm == null))
                StartProgram(WriteProject("", 0));
            Run(() =>
            {
                WhiteBoard wb = WhiteBoard.GetInstance();
                if (wb.P != null)
                    wb.P.CloseAllWindows();
                File.Delete(Path.Combine(Dir, "ComponentValues.xml"));
                wb.P = new Project();
                wb.P.LoadXML(WriteProject(windows, startsida));
            });
            return WB.P;
        }

        /// <summary>
        /// Starts the program's main form on the project file path, as Main does, and stops its link
        /// on the Ini.xml port, where no controller answers: the tests that need the link start it.
        /// </summary>
        public static global::JalnoNia.JalnoNia StartProgram(string path)
        {
            return Get(() =>
            {
                global::JalnoNia.JalnoNia form = new global::JalnoNia.JalnoNia(path);
                form.Show();
                WhiteBoard.GetInstance().COM.Stop();
                return form;
            });
        }

        /// <summary>Quits a main form that a test started and gives the other tests back the one before it.</summary>
        public static void EndProgram(global::JalnoNia.JalnoNia form, global::JalnoNia.JalnoNia before)
        {
            Run(() =>
            {
                form.Close();
                WhiteBoard.GetInstance().GrundForm = before;
            });
        }

        /// <summary>The errors logged in Errors.xml beside the program.</summary>
        public static string Errors()
        {
            string path = Path.Combine(Dir, "Errors.xml");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }
    }
}
