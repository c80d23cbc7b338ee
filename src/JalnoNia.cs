/*
 * The program's main form and its entry point. Main names the UI thread "Main" before anything
 * touches the WhiteBoard (its error log and the alive log check that name) and runs the form. The
 * form holds Form1Panel, the base panel under every screen: the project's name, the link's
 * status, a button that shows the start screen and one that quits. It builds the Project, reads
 * Ini.xml, loads the project file (the first argument, else Project.cxs beside the executable),
 * shows the start screen, starts the link and the thread that saves the controls' values. Closing
 * the form takes all of it down again in the opposite order.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace JalnoNia
{
    public class JalnoNia : Form
    {
        /// <summary>The base panel that B_EXIT brings forward over every screen.</summary>
        public Panel Form1Panel;
        private WhiteBoard WB;
        private Label ProjectLabel;
        private Label StatusLabel;

        [STAThread]
        public static void Main(string[] args)
        {
            Thread.CurrentThread.Name = "Main";
            WhiteBoard.GetInstance();
            Application.Run(new JalnoNia(args.Length > 0 ? args[0] : null));
        }

        /// <summary>Starts the panel with the project file ProjectFile, or Project.cxs beside the executable when it is null.</summary>
        public JalnoNia(string ProjectFile)
        {
            WB = WhiteBoard.GetInstance();
            Text = "JalnoNia";
            ClientSize = new Size(800, 480);
            StartPosition = FormStartPosition.Manual;
            Location = Point.Empty;

            Form1Panel = new Panel();
            Form1Panel.Dock = DockStyle.Fill;
            Form1Panel.BackColor = Color.White;
            ProjectLabel = new Label();
            ProjectLabel.SetBounds(20, 20, 760, 40);
            ProjectLabel.Font = new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold);
            StatusLabel = new Label();
            StatusLabel.SetBounds(20, 70, 760, 30);
            Button StartButton = new Button();
            StartButton.SetBounds(20, 120, 200, 60);
            StartButton.Text = "Startsida";
            StartButton.Click += new EventHandler(StartButton_Click);
            Button QuitButton = new Button();
            QuitButton.SetBounds(240, 120, 200, 60);
            QuitButton.Text = "Avsluta";
            QuitButton.Click += new EventHandler(QuitButton_Click);
            Form1Panel.Controls.AddRange(new Control[] { ProjectLabel, StatusLabel, StartButton, QuitButton });
            Controls.Add(Form1Panel);
            WB.GrundForm = this;

            WB.P = new Project();
            WB.P.LoadIni();
            WB.COM.ComStatusChanged += new EventComStatusChanged(COM_ComStatusChanged);
            if (ProjectFile == null)
                ProjectFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\Project.cxs";
            WB.P.LoadXML(ProjectFile);
            ProjectLabel.Text = WB.P.Name;
            ShowStartScreen();
            if (WB.AnvändTangentlås)
                WB.P.Locked = true;
            WB.TimeoutForm = new TimeOutForm();
            WB.COM.Offline += new EventOffline(COM_Offline);
            WB.COM.TimeOut += new EventTimeOut(COM_TimeOut);
            WB.COM.Online += new EventOnline(COM_Online);
            WB.COM.Start();
            SettingsSaver.GetInstance().StartSettingSaverThread();
            FormClosing += new FormClosingEventHandler(JalnoNia_FormClosing);
        }

        /// <summary>Shows screen Startsida, or the first loaded screen when Startsida is 0.</summary>
        public void ShowStartScreen()
        {
            int start = WB.P.Startsida;
            for (int i = 1; start == 0 && i < 100; i++)
                if (WB.P.getWindow(i) != null)
                    start = i;
            if (start > 0)
                WB.P.ShowWindow(start);
        }

        private void COM_ComStatusChanged(object sender, EventArgs e, E_ComStatus status)
        {
            StatusLabel.Text = WB.COM.PortName + ": " + status.ToString();
        }

        /// <summary>Lets Com go Offline, so that the link can be started again.</summary>
        private void COM_Offline(object sender, EventArgs e)
        {
        }

        /// <summary>The link is lost: says so and restarts it.</summary>
        private void COM_TimeOut(object sender, EventArgs e)
        {
            WB.TimeoutForm.Show();
            WB.COM.Stop();
            WB.COM.Start();
        }

        private void COM_Online(object sender, EventArgs e)
        {
            WB.TimeoutForm.Hide();
        }

        private void StartButton_Click(object sender, EventArgs e)
        {
            ShowStartScreen();
        }

        private void QuitButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void JalnoNia_FormClosing(object sender, FormClosingEventArgs e)
        {
            WB.COM.ComStatusChanged -= new EventComStatusChanged(COM_ComStatusChanged);
            WB.COM.Offline -= new EventOffline(COM_Offline);
            WB.COM.TimeOut -= new EventTimeOut(COM_TimeOut);
            WB.COM.Online -= new EventOnline(COM_Online);
            SettingsSaver.GetInstance().StopSettingsSaverThread();
            WB.P.SaveComponentValues();
            WB.COM.Stop();
            if (WB.Victron != null)
                WB.Victron.Stop();
            WB.P.CloseAllWindows();
            WB.P.CloseThisShit();
        }
    }
}
