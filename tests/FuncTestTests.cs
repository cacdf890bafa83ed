using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using OposSample_CSharp;
using Xunit;

namespace OposSample.Tests
{
    /// <summary>
    /// Each test opens the window as Program does, presses its buttons and reads the message boxes,
    /// the printer's paper and the devices' status files. All of it runs on one window thread.
    /// </summary>
    public class FuncTestTests : IDisposable
    {
        private const string ESC = "\x1b";
        private static readonly string Paper = ProgramFile("POS80.paper.txt");
        private static readonly string PrinterStatus = ProgramFile("POS80.status.txt");
        private static readonly string DrawerStatus = ProgramFile("POS80_01.status.txt");
        private static readonly string DeviceList = ProgramFile("OposDevices.txt");
        /// <summary>
        /// Static, so the thread is started once for the class and every test's window lives on it.
        /// </summary>
        private static readonly BlockingCollection<Action> windowThreadWork = StartWindowThread();

        /// <summary>
        /// Read before any test rewrites the file, so Dispose can put it back.
        /// </summary>
        private readonly string deviceList = File.ReadAllText(DeviceList);
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// Boxes already recorded, so a box still open at the next tick is not recorded twice.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        private FuncTest window;
        private System.Windows.Forms.Timer messageReader;

        public FuncTestTests()
        {
            // Written before the window opens, because Open makes a status file only when none
            // exists; 26 matches the printer's default status and 0 the closed drawer.
            File.Delete(Paper);
            File.WriteAllText(PrinterStatus, "26");
            File.WriteAllText(DrawerStatus, "0");
            OnWindowThread(() =>
            {
                // Created on the window thread, so its ticks run there: during Press's DoEvents
                // loop and inside the modal loop of an open message box, which is how a box that
                // blocks the click handler still gets closed.
                messageReader = new System.Windows.Forms.Timer { Interval = 50 };
                messageReader.Tick += ReadMessageBoxes;
                messageReader.Start();
                OpenWindow();
            });
        }

        public void Dispose()
        {
            OnWindowThread(() =>
            {
                // The window may already be gone when a test pressed btnClose.
                if (!window.IsDisposed) window.Close();
            });
            // Expecting 0 pumps for the full 200 ms, letting the close and any boxes it shows
            // finish before the timer is disposed.
            Press(null, 0, 200);
            OnWindowThread(messageReader.Dispose);
            File.WriteAllText(DeviceList, deviceList);
        }

        [Fact]
        public void PrinterCheckHealthShowsTheHealthText()
        {
            Assert.Equal(new[] { "Interactive CheckHealth of POS80: ready" }, Press("btnCheckHealth"));
        }

        [Fact]
        public void CutPaperCutsThePaper()
        {
            Assert.Equal(new[] { "CutPaper." }, Press("btnCutPaper"));
            Assert.Equal("[cut 100%]\n", File.ReadAllText(Paper));
        }

        [Fact]
        public void PrintNormalPrintsTheStyledSampleWithBothLogos()
        {
            Assert.Equal(new[] { "Print sample style text." }, Press("btnPrintNormal"));
            // The bitmap line can sit inside a logo because Expand replaces ESC|tL and ESC|bL
            // before it replaces ESC|nB.
            string logo = "[bitmap LOGO.bmp width -11 alignment -2]\n";
            // Other text may lie between the parts; only their presence and order are checked.
            AssertInOrder(File.ReadAllText(Paper),
                "ESC|tL:\n" + ESC + "|cA" + logo,
                "ESC|bC:" + ESC + "|bCSampleCode\n",
                "ESC|N:" + ESC + "|N Normal\n",
                "Simplified Chinese：简体中文。\n", "Katakana:カタカナ。\n", "Korean: 한국어\n", "Hebrew: ברוך הבא\n",
                "ESC|bL:\n" + ESC + "|50uF" + ESC + "|cA" + logo + ESC + "|uC" + ESC + "|2CIt's Bottom Log.\n",
                "ESC|fP" + ESC + "|fP");
        }

        [Fact]
        public void PrintBarcodePrintsCode128AndQrCode()
        {
            Assert.Equal(new[] { "Print Barcode sample." }, Press("btnPrintBarcode"));
            AssertInOrder(File.ReadAllText(Paper),
                "Code128 Auto:123456789012\n",
                "[barcode symbology 110 data 123456789012 height 50 width 3 alignment -1 text -13]\n",
                "QRCode:1234567890abcdefghijklmnopqrstuvwxyzabcd\n",
                "[barcode symbology 204 data 1234567890abcdefghijklmnopqrstuvwxyzabcd height 200 width 200 alignment -2 text -13]\n");
        }

        [Fact]
        public void PrintImagePrintsOposBmpAsIsAndCentred()
        {
            Assert.Equal(new[] { "Print program_install_path\\opos.bmp ." }, Press("btnPrintImage"));
            // The paper holds only these two lines. If opos.bmp were missing beside the program,
            // PrintBitmap would return OPOS_E_NOEXIST and nothing would be written.
            Assert.Equal("[bitmap opos.bmp width -11 alignment -1]\n[bitmap opos.bmp width 200 alignment -2]\n",
                File.ReadAllText(Paper));
        }

        [Fact]
        public void AsyncReportsEachQueuedPrintAsItCompletes()
        {
            // The event ids run 1 to 5 while the printed task numbers run 0 to 4, because OutputID
            // is incremented before each queued print. The chained tasks keep the five prints, and
            // so their events, in queue order.
            List<string> shown = Press("btnAsync", 5);
            Assert.Equal(Enumerable.Range(1, 5).Select(id => "TaskID:\"" + id + "\" has completed!"), shown);
            Assert.Equal(string.Concat(Enumerable.Range(0, 5).Select(id => "AsyncMode task:\"" + id + "\" has completed.\n")),
                File.ReadAllText(Paper));
        }

        [Fact]
        public void TransactionPrintsTheReceiptWithItsTotals()
        {
            // The sums check out as printed: 5.0% of $150.00 is $7.50, $150.00 + $7.50 is $157.50,
            // and $200.00 − $157.50 gives $42.50 change.
            Assert.Equal(new[] { "Transaction Completed." }, Press("btnTransaction"));
            AssertInOrder(File.ReadAllText(Paper),
                ESC + "|cA[bitmap LOGO.bmp width -11 alignment -2]\n",
                "apples" + ESC + "|rA$10.00\n",
                "oranges" + ESC + "|rA$50.00\n",
                "Before adding tax" + ESC + "|rA$150.00\n",
                ESC + "|uCtax   5.0%" + new string(' ', 27) + ESC + "|rA$7.50\n",
                "total" + ESC + "|rA$157.50\n",
                "Customer's payment" + ESC + "|rA$200.00\n",
                "Change" + ESC + "|rA$42.50\n",
                "[barcode symbology 110 data 12345678901234567890 height 100 width 300 alignment -2 text -13]\n");
        }

        [Fact]
        public void PageModePrintsTheComposedPage()
        {
            Assert.Equal(new[] { "PageMode Completed." }, Press("btnPageMode"));
            string paper = File.ReadAllText(Paper);
            // PageText opens with the print area and sorts the held pieces by vertical position.
            // The first piece lies at 0, and later ones at 360, 600 and 820 follow in that order
            // whatever order they were printed in.
            Assert.StartsWith("[page 0,0,504,600]\n[y 0]", paper);
            Assert.EndsWith("[page end]\n", paper);
            AssertInOrder(paper,
                ESC + "|4C" + ESC + "|cA" + ESC + "|2uC     OPOS Store     \n",
                "[y 360]apples" + ESC + "|rA$10.00\n",
                "[y 600]oranges" + ESC + "|rA$50.00\n",
                "[y 820][barcode symbology 110 data 123456789012 height 100 width 260 alignment -2 text -13]\n");
        }

        [Fact]
        public void RotatePrintsTheReceiptBetweenTheRotationMarks()
        {
            Assert.Equal(new[] { "RotatePrint Completed." }, Press("btnRotateMode"));
            string paper = File.ReadAllText(Paper);
            // The rotation value is printed as received. RotatePrint with PTR_RP_NORMAL writes the
            // closing "[rotate end]" mark.
            Assert.StartsWith("[rotate 12546]\n" + ESC + "|4C" + ESC + "|bCReceipt", paper);
            AssertInOrder(paper, "Mr. Green", "Receiption SN: 1234567890",
                "[barcode symbology 110 data 1234567890 height 50 width 3 alignment -2 text -13]\n[rotate end]\n");
            Assert.EndsWith("[rotate end]\n", paper);
        }

        [Fact]
        public void DrawerCheckHealthShowsTheHealthText()
        {
            Assert.Equal(new[] { "Interactive CheckHealth of POS80_01: ready, drawer closed" }, Press("btnCashDrawerCheckHealth"));
        }

        [Fact]
        public void OpenDrawerOpensItAndReportsTheOpening()
        {
            // Two boxes: one for the call's result and one from the status update, which the
            // Status setter raises at once through WatchStatus.
            Assert.Equal(new[] { "Open CashDrawer Success!", "CashDrawer Opened!" }, Press("btnOpenDrawer", 2));
            Assert.Equal("1", File.ReadAllText(DrawerStatus).Trim());
        }

        [Fact]
        public void WaitForCloseWaitsForTheDrawerOrTimesOut()
        {
            Press("btnOpenDrawer", 2);
            // A pool thread closes the drawer 300 ms later while WaitForDrawerClose polls the file
            // every 50 ms on the window thread. The "Closed" box comes from the status update
            // posted afterwards.
            Task.Delay(300).ContinueWith(delay => File.WriteAllText(DrawerStatus, "0"));
            Assert.Equal(new[] { "WaitForDrawerClose Success!", "CashDrawer Closed!" }, Press("btnWaitForClose", 2));

            Press("btnOpenDrawer", 2);
            // Nobody closes the drawer this time, so the wait ends with OPOS_E_TIMEOUT. This needs
            // the window's timeout to be shorter than Press's 5000 ms.
            Assert.Equal(new[] { "TimeOut!" }, Press("btnWaitForClose"));
        }

        [Fact]
        public void QueryStatusTellsOpenedFromClosed()
        {
            Assert.Equal(new[] { "CashDrawer is closed!" }, Press("btnQueryDrawerStatus"));
            Press("btnOpenDrawer", 2);
            Assert.Equal(new[] { "CashDrawer is opened!" }, Press("btnQueryDrawerStatus"));
        }

        [Fact]
        public void CloseReleasesBothDevicesAndANewWindowOpensThemAgain()
        {
            Press("btnCheckHealth");
            Press("btnCashDrawerCheckHealth");
            // Expecting 0 just pumps for 200 ms so the close completes.
            Press("btnClose", 0, 200);
            Assert.True(window.IsDisposed);

            // The closed window's devices are disabled, so WatchStatus returns early and these
            // edits raise no box. The new window then reads them: 62 gives "cover open" and 1
            // gives "drawer open".
            File.WriteAllText(PrinterStatus, "62");
            File.WriteAllText(DrawerStatus, "1");
            Assert.Empty(Press(null, 0, 500));

            OnWindowThread(OpenWindow);
            Assert.Equal(new[] { "Interactive CheckHealth of POS80: not ready, cover open" }, Press("btnCheckHealth"));
            Assert.Equal(new[] { "Interactive CheckHealth of POS80_01: ready, drawer open" }, Press("btnCashDrawerCheckHealth"));
        }

        [Fact]
        public void DeviceMissingFromTheDeviceListGivesTheOpenFailure()
        {
            string reason = "The registry does not contain a key for the specified device name!";
            // With only the drawer listed, Open of POS80 finds no matching line and fails with
            // OPOS_OR_REGBADNAME, so no paper file is created.
            File.WriteAllText(DeviceList, "POS80_01 CashDrawer\n");
            Assert.Equal(new[] { "PosPrinter Failed Open: " + reason, "Cann't print anything due to printer fail!" },
                Press("btnPrintNormal", 2));
            Assert.False(File.Exists(Paper));

            // The third field, 42, is what RecLineChars reads for this line.
            File.WriteAllText(DeviceList, "POS80 POSPrinter 42\n");
            Assert.Equal(new[] { "Cashdrawer failed to open: " + reason, "Cann't control CashDrawer due to CashDrawer fail!" },
                Press("btnOpenDrawer", 2));
            Assert.Equal("0", File.ReadAllText(DrawerStatus).Trim());
        }

        [Fact]
        public void DeviceClaimedElsewhereFailsThenOpensOnceReleased()
        {
            // These controls live on the test thread and hold the .claim files unshared, so the
            // window's ClaimDevice times out until Close disposes those streams.
            var printer = new OposPOSPrinter_CCO.OPOSPOSPrinter();
            var drawer = new OposCashDrawer_CCO.OPOSCashDrawer();
            printer.Open("POS80");
            printer.ClaimDevice(0);
            drawer.Open("POS80_01");
            drawer.ClaimDevice(0);
            Assert.Equal(new[] { "Fails to get the exclusive right for the device.", "Cann't print anything due to printer fail!" },
                Press("btnCheckHealth", 2));
            Assert.Equal(new[] { "Cashdrawer failed to get the exclusive right for the device.", "Cann't control CashDrawer due to CashDrawer fail!" },
                Press("btnCashDrawerCheckHealth", 2));

            printer.Close();
            drawer.Close();
            Assert.Equal(new[] { "Interactive CheckHealth of POS80: ready" }, Press("btnCheckHealth"));
            Assert.Equal(new[] { "Interactive CheckHealth of POS80_01: ready, drawer closed" }, Press("btnCashDrawerCheckHealth"));
        }

        [Fact]
        public void StatusChangesShowTheirMessages()
        {
            Press("btnCheckHealth");
            Press("btnCashDrawerCheckHealth");
            // The enabled devices' 100 ms timers notice each edit and post one update per changed
            // value.
            File.WriteAllText(PrinterStatus, "62");
            Assert.Equal(new[] { "Covert Opened!" }, Press(null));
            File.WriteAllText(PrinterStatus, "23");
            Assert.Equal(new[] { "Printer StatusUpdate:23" }, Press(null));
            Press("btnOpenDrawer", 2);
            File.WriteAllText(DrawerStatus, "0");
            Assert.Equal(new[] { "CashDrawer Closed!" }, Press(null));
        }

        private static string ProgramFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        private static void AssertInOrder(string paper, params string[] parts)
        {
            // Each part is searched from the end of the previous match, ordinally. For example,
            // with parts "ab" and "c" in "xabyc", "ab" is found at 1, the search resumes at 3, and
            // "c" is found at 4.
            int from = 0;
            foreach (string part in parts)
            {
                int at = paper.IndexOf(part, from, StringComparison.Ordinal);
                Assert.True(at >= 0, "Not found in order: " + part + "\nPaper:\n" + paper);
                from = at + part.Length;
            }
        }

        private void OpenWindow()
        {
            window = new FuncTest();
            // Show, not ShowDialog, so the window thread returns to its work queue; its messages
            // are pumped only by Press and by message-box loops.
            window.Show();
        }

        /// <summary>
        /// Presses a button (none for null) and returns the messages shown until the expected
        /// number has come, or the time is up.
        /// </summary>
        private List<string> Press(string button, int expected = 1, int milliseconds = 5000)
        {
            List<string> shown = null;
            OnWindowThread(() =>
            {
                messages.Clear();
                // Find searches nested controls too. Single throws when the name is missing or
                // repeated, and OnWindowThread rethrows that on the test thread.
                if (button != null) ((Button)window.Controls.Find(button, true).Single()).PerformClick();
                Stopwatch waited = Stopwatch.StartNew();
                // With expected 0 the loop always runs until the time is up, which is how a test
                // waits for boxes that should never come.
                while ((expected == 0 || messages.Count < expected) && waited.ElapsedMilliseconds < milliseconds)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                // messages is touched only on the window thread, by this loop and the timer, so it
                // needs no lock.
                shown = messages.ToList();
            });
            return shown;
        }

        // Under Mono a message box is a MessageBoxForm with its text in msgbox_text. The newest
        // box is the innermost modal loop, so it is the one closed.
        private void ReadMessageBoxes(object sender, EventArgs e)
        {
            List<Form> boxes = Application.OpenForms.Cast<Form>()
                .Where(form => form.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm").ToList();
            foreach (Form box in boxes.Where(seen.Add))
            {
                messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
            }
            // Only one box closes per tick, so nested boxes close innermost first, one every 50
            // ms.
            if (boxes.Count > 0) boxes.Last().Close();
        }

        private static BlockingCollection<Action> StartWindowThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                // Blocks until work arrives and runs each action in the order it was added.
                foreach (Action action in work.GetConsumingEnumerable()) action();
            });
            // Background, so the idle thread never keeps the test process alive; WinForms needs
            // the STA apartment.
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        private static void OnWindowThread(Action action)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                windowThreadWork.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    done.Set();
                });
                done.Wait();
            }
            // The caller blocks until the action has run. An exception from it is rethrown here
            // with its original stack trace, so failures on the window thread fail the test.
            if (error != null) error.Throw();
        }
    }
}
