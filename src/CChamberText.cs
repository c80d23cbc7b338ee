/*
 * Shows the product of one of the ten chambers (WhiteBoard's Chamber1_Product..Chamber10_Product)
 * and follows WB.ProductChamberChanged, which a CChamber raises when the product is chosen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CChamberText : Label
    {
        private WhiteBoard WB;
        private int cChamber;

        public CChamberText()
        {
            WB = WhiteBoard.GetInstance();
            UseMnemonic = false;
            WB.ProductChamberChanged += new CProductChamberChanged(WB_ProductChamberChanged);
        }

        /// <summary>The chamber, 1..10, whose product is shown.</summary>
        public int Chamber
        {
            get { return cChamber; }
            set { cChamber = value; WB_ProductChamberChanged(WB, EventArgs.Empty); }
        }

        private void WB_ProductChamberChanged(object sender, EventArgs e)
        {
            if (CChamber.ProductField(cChamber) != null)
                Text = (string)CChamber.ProductField(cChamber).GetValue(WB);
        }

        protected override void Dispose(bool disposing)
        {
            WB.ProductChamberChanged -= new CProductChamberChanged(WB_ProductChamberChanged);
            base.Dispose(disposing);
        }
    }
}
