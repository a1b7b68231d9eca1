// Stand-in for Microsoft.PointOfService.CashDrawer (Microsoft POS for .NET 1.14): a drawer that opens on command, reports
// its state through StatusUpdateEvent (1 open, 0 closed) and is closed by the operator while it is waited on.
namespace Microsoft.PointOfService
{
    public class CashDrawer : PosCommon
    {
        private const int DRAWER_CLOSED = 0;
        private const int DRAWER_OPEN = 1;

        public bool DrawerOpened { get; private set; }

        public void OpenDrawer()
        {
            CheckEnabled();
            DrawerOpened = true;
            RaiseStatusUpdate(DRAWER_OPEN);
        }

        public void WaitForDrawerClose(int beepTimeout, int beepFrequency, int beepDuration, int beepDelay)
        {
            CheckEnabled();
            if (DrawerOpened)
            {
                DrawerOpened = false;
                RaiseStatusUpdate(DRAWER_CLOSED);
            }
        }
    }
}
