// Stand-in for the OPOS cash drawer control, its service object and the drawer. The drawer's
// switch is its status file <name>.status.txt beside the program: 1 open, 0 closed.
using System.Diagnostics;
using System.Threading;
using OposStandIn;

namespace OposCashDrawer_CCO
{
    public class OPOSCashDrawer : OposDevice
    {
        private const int DrawerClosed = 0;
        private const int DrawerOpen = 1;

        public OPOSCashDrawer() : base("CashDrawer") { }

        public bool CapStatus { get { return true; } }
        public bool DrawerOpened { get { return Status == DrawerOpen; } }
        /// <summary>Set only with OPOS_E_EXTENDED, which no method of this drawer returns.</summary>
        public int ResultCodeExtended { get; private set; }

        protected override int DefaultStatus { get { return DrawerClosed; } }

        protected override string Health(int status)
        {
            return "ready, drawer " + (status == DrawerOpen ? "open" : "closed");
        }

        public int OpenDrawer()
        {
            return Call(() =>
            {
                Status = DrawerOpen;
                return OPOS_SUCCESS;
            });
        }

        public int WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
        {
            return Call(() =>
            {
                Stopwatch waited = Stopwatch.StartNew();
                while (Status == DrawerOpen)
                {
                    if (waited.ElapsedMilliseconds >= beepTimeout) return OPOS_E_TIMEOUT;
                    Thread.Sleep(50);
                }
                return OPOS_SUCCESS;
            });
        }
    }
}
