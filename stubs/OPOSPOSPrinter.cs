// Stand-in for the OPOS POS printer control, its service object and the receipt printer. What the
// printer puts on its paper is appended to <name>.paper.txt beside the program: text as received,
// a line for each barcode, bitmap and cut, and marks for pages and rotated output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OposStandIn;

namespace OposPOSPrinter_CCO
{
    public class OPOSPOSPrinter : OposDevice
    {
        private const int PTR_S_RECEIPT = 2;
        private const int PTR_TP_TRANSACTION = 11;
        private const int PTR_TP_NORMAL = 12;
        private const int PTR_PM_PAGE_MODE = 1;
        private const int PTR_PM_NORMAL = 3;
        private const int PTR_PM_CANCEL = 4;
        private const int PTR_RP_NORMAL = 1;
        private const int PTR_L_TOP = 1;
        private const int PTR_L_BOTTOM = 2;
        private const int PTR_SUE_COVER_OPEN = 11;
        private const int PTR_SUE_REC_EMPTY = 24;
        private const int PTR_SUE_REC_PAPEROK = 26;
        private const int PTR_SUE_REC_COVER_OPEN = 62;
        // The print head's dots for one column, and the length of a page, of this printer.
        private const int DotsPerColumn = 12;
        private const int PageHeight = 1600;
        private const string ESC = "\x1b";

        private readonly object paper = new object();
        private readonly Dictionary<int, StringBuilder> transactions = new Dictionary<int, StringBuilder>();
        private readonly Dictionary<int, string> bitmaps = new Dictionary<int, string>();
        private readonly Dictionary<int, string> logos = new Dictionary<int, string>();
        // What page mode holds, with the vertical position each piece was printed at; null outside it.
        private List<KeyValuePair<int, string>> page;
        private Task asyncOutput = Task.FromResult(0);

        public OPOSPOSPrinter() : base("POSPrinter") { }

        public event Action<int> OutputCompleteEvent;
        public bool AsyncMode { get; set; }
        public int OutputID { get; private set; }
        public bool CapRecBitmap { get { return true; } }
        public bool CapRecBarCode { get { return true; } }
        public int CharacterSet { get; set; }
        /// <summary>
        /// The line width comes from the third field of the device's line in the device list, and
        /// this stub gives no setter for it, unlike OPOS, where RecLineChars can be written.
        /// </summary>
        public int RecLineChars { get { return int.Parse(DeviceEntry[2]); } }
        public int PageModeStation { get; set; }
        public string PageModeArea { get { return RecLineChars * DotsPerColumn + "," + PageHeight; } }
        public string PageModePrintArea { get; set; }
        public int PageModeHorizontalPosition { get; set; }
        public int PageModeVerticalPosition { get; set; }

        protected override int DefaultStatus { get { return PTR_SUE_REC_PAPEROK; } }

        protected override string Health(int status)
        {
            if (status == PTR_SUE_REC_EMPTY) return "not ready, paper out";
            if (status == PTR_SUE_COVER_OPEN || status == PTR_SUE_REC_COVER_OPEN) return "not ready, cover open";
            return "ready";
        }

        public int PrintNormal(int station, string data)
        {
            return Call(() =>
            {
                // Escape sequences other than the logos and ESC|nB go onto the paper as they came,
                // unlike a real printer, which acts on them (ESC|cA centres the line).
                if (!AsyncMode) return Output(station, Expand(data));
                int id = ++OutputID;
                asyncOutput = asyncOutput.ContinueWith(done =>
                {
                    Output(station, Expand(data));
                    Raise(() => OutputCompleteEvent?.Invoke(id));
                });
                return OPOS_SUCCESS;
            });
        }

        public int PrintBarCode(int station, string data, int symbology, int height, int width, int alignment, int textPosition)
        {
            return Call(() => Output(station, "[barcode symbology " + symbology + " data " + data + " height " + height
                + " width " + width + " alignment " + alignment + " text " + textPosition + "]\n"));
        }

        public int PrintBitmap(int station, string fileName, int width, int alignment)
        {
            return Call(() => File.Exists(ProgramFile(fileName))
                ? Output(station, BitmapLine(fileName, width, alignment)) : OPOS_E_NOEXIST);
        }

        public int SetBitmap(int bitmapNumber, int station, string fileName, int width, int alignment)
        {
            return Call(() =>
            {
                if (!File.Exists(ProgramFile(fileName))) return OPOS_E_NOEXIST;
                bitmaps[bitmapNumber] = BitmapLine(fileName, width, alignment);
                return OPOS_SUCCESS;
            });
        }

        public int SetLogo(int location, string data)
        {
            return Call(() =>
            {
                logos[location] = data;
                return OPOS_SUCCESS;
            });
        }

        public int CutPaper(int percentage)
        {
            return Call(() => Output(PTR_S_RECEIPT, "[cut " + percentage + "%]\n"));
        }

        public int TransactionPrint(int station, int control)
        {
            return Call(() =>
            {
                lock (paper)
                {
                    StringBuilder held;
                    if (control == PTR_TP_TRANSACTION) transactions[station] = new StringBuilder();
                    else if (control == PTR_TP_NORMAL && transactions.TryGetValue(station, out held))
                    {
                        transactions.Remove(station);
                        Output(station, held.ToString());
                    }
                }
                return OPOS_SUCCESS;
            });
        }

        public int PageModePrint(int control)
        {
            return Call(() =>
            {
                lock (paper)
                {
                    if (control == PTR_PM_PAGE_MODE) page = new List<KeyValuePair<int, string>>();
                    else if (page != null && (control == PTR_PM_NORMAL || control == PTR_PM_CANCEL))
                    {
                        List<KeyValuePair<int, string>> held = page;
                        page = null;
                        if (control == PTR_PM_NORMAL) Output(PageModeStation, PageText(held));
                    }
                }
                return OPOS_SUCCESS;
            });
        }

        public int RotatePrint(int station, int rotation)
        {
            return Call(() => Output(station, rotation == PTR_RP_NORMAL ? "[rotate end]\n" : "[rotate " + rotation + "]\n"));
        }

        // The page as it comes out: top to bottom, each new vertical position marked.
        private string PageText(List<KeyValuePair<int, string>> held)
        {
            StringBuilder text = new StringBuilder("[page " + PageModePrintArea + "]\n");
            int? position = null;
            foreach (KeyValuePair<int, string> piece in held.OrderBy(piece => piece.Key))
            {
                if (piece.Key != position) text.Append("[y " + piece.Key + "]");
                position = piece.Key;
                text.Append(piece.Value);
            }
            return text.Append("[page end]\n").ToString();
        }

        private static string BitmapLine(string fileName, int width, int alignment)
        {
            return "[bitmap " + fileName + " width " + width + " alignment " + alignment + "]\n";
        }

        // ESC|tL and ESC|bL print the logos, and ESC|nB prints bitmap n.
        private string Expand(string data)
        {
            string logo;
            data = data.Replace(ESC + "|tL", logos.TryGetValue(PTR_L_TOP, out logo) ? logo : "")
                .Replace(ESC + "|bL", logos.TryGetValue(PTR_L_BOTTOM, out logo) ? logo : "");
            return Regex.Replace(data, ESC + "\\|(\\d+)B", escape =>
            {
                string bitmap;
                // A bitmap number that was never set leaves its escape sequence in the text
                // unchanged.
                return bitmaps.TryGetValue(int.Parse(escape.Groups[1].Value), out bitmap) ? bitmap : escape.Value;
            });
        }

        // Holds the output for a page or a transaction, or else puts it on the paper.
        private int Output(int station, string text)
        {
            lock (paper)
            {
                StringBuilder held;
                if (page != null) page.Add(new KeyValuePair<int, string>(PageModeVerticalPosition, text));
                else if (transactions.TryGetValue(station, out held)) held.Append(text);
                else File.AppendAllText(ProgramFile(DeviceName + ".paper.txt"), text);
            }
            // This stub succeeds whatever the status file holds, unlike a real printer, which
            // fails with OPOS_E_EXTENDED while its cover is open or its paper is out.
            return OPOS_SUCCESS;
        }
    }
}
