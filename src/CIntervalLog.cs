using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalnoNia
{
    public class CIntervalLog : Panel
    {

    }
}
