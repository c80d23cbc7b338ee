/*
 * The analysis window of B_ANALYSE: the WhiteBoard's in and out tables, 25 modules x 8 ports, one
 * row a module, refreshed twice a second while the window is shown. It is made once and reused,
 * so closing it only hides it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    /// <summary>
    /// The form builds its grid and close button in code, and uses a UI timer to refresh the grid's
    /// cells from WhiteBoard.
    /// </summary>
    public class AnalysForm : Form
    {
        private WhiteBoard WB;
        private DataGridView Tabell = new DataGridView();
        private System.Windows.Forms.Timer UpdateTimer = new System.Windows.Forms.Timer();

        public AnalysForm()
        {
            WB = WhiteBoard.GetInstance();
            Text = "Analys";
            StartPosition = FormStartPosition.Manual;
            Location = Point.Empty;
            ClientSize = new Size(800, 480);
            Tabell.SetBounds(0, 0, 800, 420);
            Tabell.ReadOnly = true;
            Tabell.AllowUserToAddRows = false;
            Tabell.RowHeadersVisible = false;
            // Column 0 holds the module number, columns 1..8 the in ports and columns 9..16 the
            // out ports, so port 3 goes to columns 3 and 11.
            Tabell.ColumnCount = 17;
            Tabell.Columns[0].HeaderText = "Modul";
            for (int p = 1; p <= 8; p++)
            {
                Tabell.Columns[p].HeaderText = "In " + p;
                Tabell.Columns[p + 8].HeaderText = "Ut " + p;
            }
            foreach (DataGridViewColumn c in Tabell.Columns)
                c.Width = 46;
            for (int id = 1; id <= 25; id++)
                Tabell.Rows.Add((object)id);
            Button Stäng = new Button();
            Stäng.SetBounds(640, 425, 150, 50);
            Stäng.Text = "Stäng";
            // Hiding rather than closing keeps the form and its grid for the next time it is
            // shown.
            Stäng.Click += delegate { Hide(); };
            Controls.AddRange(new Control[] { Tabell, Stäng });
            UpdateTimer.Interval = 500;
            UpdateTimer.Tick += new EventHandler(UpdateTimer_Tick);
            // The timer runs only while the form is visible, and the direct call fills the grid at
            // once instead of after the first 500 ms.
            VisibleChanged += delegate { UpdateTimer.Enabled = Visible; UpdateTimer_Tick(this, EventArgs.Empty); };
            FormClosing += new FormClosingEventHandler(AnalysForm_FormClosing);
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                for (byte id = 1; id <= 25; id++)
                    for (byte p = 1; p <= 8; p++)
                    {
                        // Module ids 1..25 map to rows 0..24, so module 4 port 2 fills row 3,
                        // cells 2 and 10.
                        Tabell.Rows[id - 1].Cells[p].Value = WB.getInData(id, p);
                        Tabell.Rows[id - 1].Cells[p + 8].Value = WB.getUtData(id, p);
                    }
            }
            catch (Exception ex)
            {
                // An error is reported and the timer keeps ticking, so the next tick tries again.
                WB.NotifyAboutError("AnalysForm.UpdateTimer_Tick", ex.Message);
            }
        }

        /// <summary>Reused through WB.Analys_fonster, so the user's close hides it.</summary>
        private void AnalysForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is turned into a hide; other close reasons, such as the
            // application exiting, still close the form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }
    }
}
