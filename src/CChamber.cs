/*
 * The product choice of one of the ten chambers, whose products WhiteBoard keeps in
 * Chamber1_Product..Chamber10_Product. A list shows the product names that the project file gives;
 * touching one stores it as the chamber's product and tells the listeners through
 * WB.OnProductChamberChanged. The list follows a choice made for its chamber elsewhere.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CChamber : Panel
    {
        private WhiteBoard WB;
        private ListBox List;
        private int cChamber;

        public CChamber()
        {
            WB = WhiteBoard.GetInstance();
            List = new ListBox();
            List.Dock = DockStyle.Fill;
            Controls.Add(List);
            List.SelectedIndexChanged += new EventHandler(List_SelectedIndexChanged);
            WB.ProductChamberChanged += new CProductChamberChanged(WB_ProductChamberChanged);
        }

        /// <summary>The WhiteBoard field holding the product of chamber nr, null outside 1..10.</summary>
        public static FieldInfo ProductField(int nr)
        {
            return typeof(WhiteBoard).GetField("Chamber" + nr + "_Product");
        }

        /// <summary>The chamber, 1..10, whose product this list chooses.</summary>
        public int Chamber
        {
            get { return cChamber; }
            set { cChamber = value; WB_ProductChamberChanged(WB, EventArgs.Empty); }
        }

        public void addProduct(string name)
        {
            List.Items.Add(name);
            WB_ProductChamberChanged(WB, EventArgs.Empty);
        }

        private void List_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Selecting the chamber's present product, as following does, changes nothing.
                if (List.SelectedIndex < 0 || ProductField(cChamber) == null || (string)List.SelectedItem == (string)ProductField(cChamber).GetValue(WB))
                    return;
                ProductField(cChamber).SetValue(WB, (string)List.SelectedItem);
                WB.updateWatchdog();
                WB.OnProductChamberChanged(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                WB.NotifyAboutError("CChamber.List_SelectedIndexChanged", ex.Message);
            }
        }

        private void WB_ProductChamberChanged(object sender, EventArgs e)
        {
            if (ProductField(cChamber) != null)
                List.SelectedIndex = List.Items.IndexOf(ProductField(cChamber).GetValue(WB));
        }

        protected override void Dispose(bool disposing)
        {
            WB.ProductChamberChanged -= new CProductChamberChanged(WB_ProductChamberChanged);
            base.Dispose(disposing);
        }
    }
}
