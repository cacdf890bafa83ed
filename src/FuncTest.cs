/*
 * Runs a Windows Forms test panel that drives an OPOS receipt printer and cash drawer through
 * their control objects. The constructor reads the printer device name from app settings, derives
 * the drawer name from it and subscribes to device events. Each printer button routes to Do and
 * each drawer button to Do_CashDrawer. On first use, each of these opens, claims and enables its
 * device, then branches on the clicked sender. The isOpenedPrinter and isOpenedCashDrawer flags
 * are the shared state that makes opening lazy and closing repeatable, so FormClosing and the
 * Close button can both release the devices. Device events arrive in three handlers that only show
 * message boxes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OposSample_CSharp
{
    public class FuncTest : Form
    {
        //OPOS Result Codes
        private const int OPOS_SUCCESS = 0;
        /// <summary>
        /// Result codes are offsets from these two bases. For example, OPOS_E_BUSY is 100 + 13 =
        /// 113 and OPOS_E_TIMEOUT is 112, and the drawer code compares returned values against
        /// these derived numbers.
        /// </summary>
        private const int OPOSERR = 100;
        private const int OPOSERREXT = 200;

        private const int OPOS_E_CLOSED = OPOSERR + 1; 
        private const int OPOS_E_CLAIMED = OPOSERR + 2;
        private const int OPOS_E_NOTCLAIMED = OPOSERR + 3;
        private const int OPOS_E_NOSERVICE = OPOSERR + 4;
        private const int OPOS_E_DISABLED = OPOSERR + 5;
        private const int OPOS_E_ILLEGAL = OPOSERR + 6;
        private const int OPOS_E_NOHARDWARE = OPOSERR + 7;
        private const int OPOS_E_OFFLINE = OPOSERR + 8;
        private const int OPOS_E_NOEXIST = OPOSERR + 9;
        private const int OPOS_E_EXISTS = OPOSERR + 10;
        private const int OPOS_E_FAILURE = OPOSERR + 11;
        private const int OPOS_E_TIMEOUT = OPOSERR + 12;
        private const int OPOS_E_BUSY = OPOSERR + 13;
        private const int OPOS_E_EXTENDED = OPOSERR + 14;
        private const int OPOS_E_DEPRECATED = OPOSERR + 15;

        private const int OPOS_EX_NOTSUPPORTED = OPOSERREXT + 100;
        private const int OPOS_EX_BADPARAM = OPOSERREXT + 101;
        private const int OPOS_ESTATS_ERROR = OPOSERREXT + 80;
        private const int OPOS_EFIRMWARE_BAD_FILE = OPOSERREXT + 81;
        private const int OPOS_ESTATS_DEPENDENCY = OPOSERREXT + 82;

        // OpenResult
        private const int OPOS_OR_ALREADYOPEN = OPOSERREXT + 101;
        /// <summary>
        /// OpenResult values share the 200 base, so OPOS_OR_REGBADNAME is 302 and OPOS_ORS_NOPORT
        /// is 401. OPOS_OR_ALREADYOPEN evaluates to 301, the same number as OPOS_EX_BADPARAM, so a
        /// single switch can carry a case for only one of those two names.
        /// </summary>
        private const int OPOS_OR_REGBADNAME = OPOSERREXT + 102;
        private const int OPOS_OR_REGPROGID = OPOSERREXT + 103;
        private const int OPOS_OR_CREATE = OPOSERREXT + 104;
        private const int OPOS_OR_BADIF = OPOSERREXT + 105;
        private const int OPOS_OR_FAILEDOPEN = OPOSERREXT + 106;
        private const int OPOS_OR_BADVERSION = OPOSERREXT + 107;
        private const int OPOS_ORS_NOPORT = OPOSERREXT + 201;
        private const int OPOS_ORS_NOTSUPPORTED = OPOSERREXT + 202;
        private const int OPOS_ORS_CONFIG = OPOSERREXT + 203;
        private const int OPOS_ORS_SPECIFIC = OPOSERREXT + 250;

        // BinaryConversion
        private const int OPOS_BC_NONE = 0;
        private const int OPOS_BC_NIBBLE = 1;
        private const int OPOS_BC_DECIMAL = 2;

        // CheckHealth
        private const int OPOS_CH_INTERNAL = 1;
        private const int OPOS_CH_EXTERNAL = 2;
        private const int OPOS_CH_INTERACTIVE = 3;

        //* States */
        private const int OPOS_S_CLOSED = 1;
        private const int OPOS_S_IDLE = 2;
        private const int OPOS_S_BUSY = 3;
        private const int OPOS_S_ERROR = 4;

        //* Common Constant Definitions */
        private const int OPOS_FOREVER = -1;

        // CapPowerReporting
        private const int OPOS_PR_NONE = 0;
        private const int OPOS_PR_STANDARD = 1;
        private const int OPOS_PR_ADVANCED = 2;

        // PowerNotify
        private const int OPOS_PN_DISABLED = 0;
        private const int OPOS_PN_ENABLED = 1;

        // PowerState
        private const int OPOS_PS_UNKNOWN = 2000;
        private const int OPOS_PS_ONLINE = 2001;
        private const int OPOS_PS_OFF = 2002;
        private const int OPOS_PS_OFFLINE = 2003;
        private const int OPOS_PS_OFF_OFFLINE = 2004;

        // CompareFirmwareVersion
        private const int OPOS_CFV_FIRMWARE_OLDER = 1;
        private const int OPOS_CFV_FIRMWARE_SAME = 2;
        private const int OPOS_CFV_FIRMWARE_NEWER = 3;
        private const int OPOS_CFV_FIRMWARE_DIFFERENT = 4;
        private const int OPOS_CFV_FIRMWARE_UNKNOWN = 5;

        // ErrorLevel
        private const int OPOS_EL_OUTPUT = 1;
        private const int OPOS_EL_INPUT = 2;
        private const int OPOS_EL_INPUT_DATA = 3;

        // ErrorReponse
        private const int OPOS_ER_RETRY = 11;
        private const int OPOS_ER_CLEAR = 12;
        private const int OPOS_ER_CONTINUEINPUT = 13;

        //* StatusUpdate event status codes */
        private const int OPOS_SUE_POWER_ONLINE = 2001;
        private const int OPOS_SUE_POWER_OFF = 2002;
        private const int OPOS_SUE_POWER_OFFLINE = 2003;
        private const int OPOS_SUE_POWER_OFF_OFFLINE = 2004;

        //Firmware Update Status Codes
        private const int OPOS_SUE_UF_PROGRESS = 2100;
        private const int OPOS_SUE_UF_COMPLETE = 2200;
        /// <summary>
        /// Evaluates to 2200 + 5 = 2205, which places it after the failure codes 2201 to 2204
        /// listed below it.
        /// </summary>
        private const int OPOS_SUE_UF_COMPLETE_DEV_NOT_RESTORED = (OPOS_SUE_UF_COMPLETE + 5);
        private const int OPOS_SUE_UF_FAILED_DEV_OK = 2201;
        private const int OPOS_SUE_UF_FAILED_DEV_UNRECOVERABLE = 2202;
        private const int OPOS_SUE_UF_FAILED_DEV_NEEDS_FIRMWARE = 2203;
        private const int OPOS_SUE_UF_FAILED_DEV_UNKNOWN = 2204;
        /* Printer Constant Definitions */
        // CapRecPresent, CapSlpPresent, CapRecPaperNear, CapSlpPaperNear, SetCartridgeNotify,
        // SetCurrentCartridge, and ChangePrintSide */
        private const int PTR_S_JOURNAL = 1;
        private const int PTR_S_RECEIPT = 2;
        private const int PTR_S_SLIP = 4;
        /// <summary>
        /// Station values are single bits (1, 2, 4), so a combination is their sum: JOURNAL_RECEIPT
        /// is 3 and RECEIPT_SLIP is 6. Every device call in this class passes PTR_S_RECEIPT.
        /// </summary>
        private const int PTR_S_JOURNAL_RECEIPT = (PTR_S_JOURNAL + PTR_S_RECEIPT);
        private const int PTR_S_JOURNAL_SLIP = (PTR_S_JOURNAL + PTR_S_SLIP);
        private const int PTR_S_RECEIPT_SLIP = (PTR_S_RECEIPT + PTR_S_SLIP);

        private const int PTR_TWO_RECEIPT_JOURNAL = 32771;
        private const int PTR_TWO_SLIP_JOURNAL = 32773;
        private const int PTR_TWO_SLIP_RECEIPT = 32774;

        //* TransactionPrint control parameter */
        private const int PTR_TP_TRANSACTION = 11;
        private const int PTR_TP_NORMAL = 12;

        //* MapCharacterSet  8.42 */
        private const int PTR_CS_CH = 936;
        private const int PTR_CS_UNICODE = 997;
        private const int PTR_CS_ASCII = 998;
        private const int PTR_CS_WINDOWS = 999; // Same as ANSI
        /// <summary>
        /// WINDOWS and ANSI share 999, just as GS1DATABAR and RSS14 share 131 below, so a switch
        /// over these constants can name only one of each pair.
        /// </summary>
        private const int PTR_CS_ANSI = 999;

        //* MapCharacterSet */
        private const int PTR_CCS_ALPHA = 1;
        private const int PTR_CCS_UNICODE = 997;
        private const int PTR_CCS_ASCII = 998;
        private const int PTR_CCS_KANA = 10;
        private const int PTR_CCS_KANJI = 11;

        // GS1 Databar
        private const int PTR_BCS_GS1DATABAR = 131;
        private const int PTR_BCS_RSS14 = 131;
        private const int PTR_BCS_GS1DATABAR_E = 132;
        private const int PTR_BCS_RSS_EXPANDED = 132;
        private const int PTR_BCS_GS1DATABAR_S = 133;
        private const int PTR_BCS_GS1DATABAR_E_S = 134;

        //* Color Constant     */
        private const int PTR_COLOR_PRIMARY = 1;
        private const int PTR_COLOR_CUSTOM1 = 2;
        private const int PTR_COLOR_CUSTOM2 = 4;
        private const int PTR_COLOR_CUSTOM3 = 8;
        private const int PTR_COLOR_CUSTOM4 = 16;
        private const int PTR_COLOR_CUSTOM5 = 32;
        private const int PTR_COLOR_CUSTOM6 = 64;
        private const int PTR_COLOR_CYAN = 256;
        private const int PTR_COLOR_MAGENTA = 512;
        private const int PTR_COLOR_YELLOW = 1024;
        /// <summary>
        /// Declared long because 2147483648 is one more than int.MaxValue (2147483647) and would
        /// not fit an int constant.
        /// </summary>
        private const long PTR_COLOR_FULL = 2147483648;

        // int StatusUpdateEvent */
        private const int PTR_SUE_COVER_OPEN = 11;
        private const int PTR_SUE_COVER_OK = 12;
        private const int PTR_SUE_JRN_COVER_OPEN = 60;
        private const int PTR_SUE_JRN_COVER_OK = 61;
        private const int PTR_SUE_REC_COVER_OPEN = 62;
        private const int PTR_SUE_REC_COVER_OK = 63;
        private const int PTR_SUE_SLP_COVER_OPEN = 64;
        private const int PTR_SUE_SLP_COVER_OK = 65;
        private const int PTR_SUE_JRN_EMPTY = 21;
        private const int PTR_SUE_JRN_NEAREMPTY = 22;
        private const int PTR_SUE_JRN_PAPEROK = 23;
        private const int PTR_SUE_REC_EMPTY = 24;
        private const int PTR_SUE_REC_NEAREMPTY = 25;
        private const int PTR_SUE_REC_PAPEROK = 26;
        private const int PTR_SUE_SLP_EMPTY = 27;
        private const int PTR_SUE_SLP_NEAREMPTY = 28;
        private const int PTR_SUE_SLP_PAPEROK = 29;
        private const int PTR_SUE_JRN_CARTRIDGE_EMPTY = 41;
        private const int PTR_SUE_JRN_CARTRIDGE_NEAREMPTY = 42;
        private const int PTR_SUE_JRN_HEAD_CLEANING = 43;
        private const int PTR_SUE_JRN_CARTRIDGE_OK = 44;
        private const int PTR_SUE_REC_CARTRIDGE_EMPTY = 45;
        private const int PTR_SUE_REC_CARTRIDGE_NEAREMPTY = 46;
        private const int PTR_SUE_REC_HEAD_CLEANING = 47;
        private const int PTR_SUE_REC_CARTRIDGE_OK = 48;
        private const int PTR_SUE_SLP_CARTRIDGE_EMPTY = 49;
        private const int PTR_SUE_SLP_CARTRIDGE_NEAREMPTY = 50;
        private const int PTR_SUE_SLP_HEAD_CLEANING = 51;
        private const int PTR_SUE_SLP_CARTRIDGE_OK = 52;
        private const int PTR_SUE_IDLE = 1001;   //* Completion of an asynchronous output operation only */

        // int ErrorStatus */
        private const int OPOS_EPTR_COVER_OPEN = 201;
        private const int OPOS_EPTR_JRN_EMPTY = 202;
        private const int OPOS_EPTR_REC_EMPTY = 203;
        private const int OPOS_EPTR_SLP_EMPTY = 204;
        private const int OPOS_EPTR_SLP_FORM = 205;
        private const int OPOS_EPTR_TOOBIG = 206;
        private const int OPOS_EPTR_BADFORMAT = 207;
        private const int OPOS_EPTR_JRN_CARTRIDGE_REMOVED = 208;
        private const int OPOS_EPTR_JRN_CARTRIDGE_EMPTY = 209;
        private const int OPOS_EPTR_JRN_HEAD_CLEANING = 210;
        private const int OPOS_EPTR_REC_CARTRIDGE_REMOVED = 211;
        private const int OPOS_EPTR_REC_CARTRIDGE_EMPTY = 212;
        private const int OPOS_EPTR_REC_HEAD_CLEANING = 213;
        private const int OPOS_EPTR_SLP_CARTRIDGE_REMOVED = 214;
        private const int OPOS_EPTR_SLP_CARTRIDGE_EMPTY = 215;
        private const int OPOS_EPTR_SLP_HEAD_CLEANING = 216;

        /* Cartridge Sensors     */
        private const int PTR_CART_UNKNOWN = 268435456;
        /// <summary>
        /// OK is 0 and the other states are the single bits 1, 2, 4 and 8, so several of them can
        /// be combined with bitwise OR in one value.
        /// </summary>
        private const int PTR_CART_OK = 0;
        private const int PTR_CART_REMOVED = 1;
        private const int PTR_CART_EMPTY = 2;
        private const int PTR_CART_NEAREND = 4;
        private const int PTR_CART_CLEANING = 8;

        //* CartridgeNotify */
        private const int PTR_CN_DISABLED = 0;
        private const int PTR_CN_ENABLED = 1;

        //* PrintBarCode, PrintBitmap alignment constant */
        private const int PTR_BC_LEFT = -1;
        /// <summary>
        /// These negative values select an alignment in the same PrintBarCode argument that
        /// otherwise takes a position. Do passes PTR_BC_LEFT and PTR_BC_CENTER.
        /// </summary>
        private const int PTR_BC_CENTER = -2;
        private const int PTR_BC_RIGHT = -3;

        // PrintBarCode text position constant */
        private const int PTR_BC_TEXT_NONE = -11;
        private const int PTR_BC_TEXT_ABOVE = -12;
        private const int PTR_BC_TEXT_BELOW = -13;

        //* Bar code definition types */
        private const int PTR_BCS_UPCA = 101;
        private const int PTR_BCS_UPCE = 102;
        private const int PTR_BCS_JAN8 = 103;
        private const int PTR_BCS_EAN8 = 103;
        private const int PTR_BCS_JAN13 = 104;
        private const int PTR_BCS_EAN13 = 104;
        private const int PTR_BCS_TF = 105;
        private const int PTR_BCS_ITF = 106;
        private const int PTR_BCS_Codabar = 107;
        private const int PTR_BCS_Code39 = 108;
        private const int PTR_BCS_Code93 = 109;
        private const int PTR_BCS_Code128 = 110;
        private const int PTR_BCS_UPCA_S = 111;
        private const int PTR_BCS_UPCE_S = 112;
        private const int PTR_BCS_UPCD1 = 113;
        private const int PTR_BCS_UPCD2 = 114;
        private const int PTR_BCS_UPCD3 = 115;
        private const int PTR_BCS_UPCD4 = 116;
        private const int PTR_BCS_UPCD5 = 117;
        private const int PTR_BCS_EAN8_S = 118;
        private const int PTR_BCS_EAN13_S = 119;
        private const int PTR_BCS_EAN128 = 120;
        private const int PTR_BCS_OCRA = 121;
        private const int PTR_BCS_OCRB = 122;
        private const int PTR_BCS_Code128_Parsed = 123;
        private const int PTR_BCS_PDF417 = 201;
        private const int PTR_BCS_MAXICODE = 202;
        private const int PTR_BCS_DATAMATRIX = 203;
        private const int PTR_BCS_QRCODE = 204;
        private const int PTR_BCS_UQRCODE = 205;
        private const int PTR_BCS_AZTEC = 206;
        private const int PTR_BCS_UPDF417 = 207;
        private const int PTR_BCS_OTHER = 501;


        //* PrintBitmap width parameter constant */
        private const int PTR_BM_ASIS = -11;
        /// <summary>
        /// PTR_BM_ASIS (-11) in the width argument prints a bitmap at its own size. The PrintImage
        /// button prints opos.bmp once this way and once with an explicit width of 200.
        /// </summary>
        private const int PTR_BM_LEFT = -1;
        private const int PTR_BM_CENTER = -2;
        private const int PTR_BM_RIGHT = -3;

        //* PrintBitmap BitmapType parameter constant */
        private const int PTR_BMT_BMP = 1;
        private const int PTR_BMT_JPEG = 2;
        private const int PTR_BMT_GIF = 3;

        //* PrintBitmap RotatePrint */
        private const int PTR_RP_NORMAL = 1;
        /// <summary>
        /// Rotation values are summed with the PTR_RP_BARCODE and PTR_RP_BITMAP flags. The Rotate
        /// button passes 258 + 8192 + 4096 = 12546.
        /// </summary>
        private const int PTR_RP_RIGHT90 = 257;
        private const int PTR_RP_LEFT90 = 258;
        private const int PTR_RP_ROTATE180 = 259;
        private const int PTR_RP_BARCODE = 4096;
        private const int PTR_RP_BITMAP = 8192;

        //* PrintBarCode, PrintBitmap position */
        private const int PTR_L_TOP = 1;
        private const int PTR_L_BOTTOM = 2;

        //* CapRecPageMode */
        private const int PTR_PM_BITMAP = 1;
        private const int PTR_PM_BARCODE = 2;
        private const int PTR_PM_BM_ROTATE = 4;
        private const int PTR_PM_BC_ROTATE = 8;
        private const int PTR_PM_OPAQUE = 16;

        //* PageModePrint PageMode constant */
        private const int PTR_PM_PAGE_MODE = 1;
        /// <summary>
        /// The page-mode block in Do enters page mode with PTR_PM_PAGE_MODE and prints and leaves
        /// it with PTR_PM_NORMAL.
        /// </summary>
        private const int PTR_PM_PRINT_SAVE = 2;
        private const int PTR_PM_NORMAL = 3;
        private const int PTR_PM_CANCEL = 4;

        //* PageModePrintDirection constant */
        private const int PTR_PD_LEFT_TO_RIGHT = 1;
        private const int PTR_PD_BOTTOM_TO_TOP = 2;
        private const int PTR_PD_RIGHT_TO_LEFT = 3;
        private const int PTR_PD_TOP_TO_BOTTOM = 4;

        // Cut Type */
        private const int PTR_CP_FULLCUT = 100;

        // RuleLine direction and line styles - deprecated */
        private const int PTR_RL_HORIZONTAL = 1;
        private const int PTR_RL_VERTICAL = 2;
         
        private const int PTR_LS_SINGLE_SOLID_LINE = 1;
        private const int PTR_LS_DOUBLE_SOLID_LINE = 2;
        private const int PTR_LS_BROKEN_LINE = 3;
        private const int PTR_LS_CHAIN_LINE = 4;

        // ChangePrintSide - Deprecated */
        private const int PTR_PS_UNKNOWN = 0;
        private const int PTR_PS_SIDE1 = 1;
        private const int PTR_PS_SIDE2 = 2;
        private const int PTR_PS_OPPOSITE = 3;

        // MarkFeed paramaters - deprecated */
        private const int PTR_MF_TO_TAKEUP = 1;
        private const int PTR_MF_TO_CUTTER = 2;
        private const int PTR_MF_TO_CURRENT_TOF = 4;
        private const int PTR_MF_TO_NEXT_TOF = 8;

        // ErrorLevel */
        private const int PTR_EL_NONE = 1;
        private const int PTR_EL_RECOVERABLE = 2;
        private const int PTR_EL_FATAL = 3;

        // UnitsOfMeasure - deprecated */
        private const int PTR_MM_DOTS = 1;
        private const int PTR_MM_TWIPS = 2;
        private const int PTR_MM_ENGLISH = 3;
        private const int PTR_MM_METRIC = 4;

        /// <summary>
        /// Drawer status values handled by cashdrawer_StatusUpdateEvent: 0 means closed and 1 means
        /// open, and any other value is shown as its raw number.
        /// </summary>
        private const int CASH_SUE_DRAWERCLOSED = 0;
        private const int CASH_SUE_DRAWEROPEN = 1;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnCheckHealth;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnCutPaper;
        private System.Windows.Forms.Button btnPrintImage;
        private System.Windows.Forms.Button btnPrintBarcode;
        private System.Windows.Forms.Button btnPrintNormal;
        private System.Windows.Forms.Button btnPageMode;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btnAsync;
        private System.Windows.Forms.Button btnRotateMode;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnTransaction;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnCashDrawerCheckHealth;
        private System.Windows.Forms.Button btnQueryDrawerStatus;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnOpenDrawer;
        private System.Windows.Forms.Button btnWaitForClose;

        /// <summary>
        /// Each flag is set only after Open, ClaimDevice and DeviceEnabled all succeed, and is
        /// cleared by the matching Close method. Do and Do_CashDrawer test these flags to decide
        /// whether to open the device first.
        /// </summary>
        bool isOpenedPrinter = false;
        bool isOpenedCashDrawer = false;
        /// <summary>
        /// Control-object instances created once in the constructor and reused across every open
        /// and close, so each event subscription is made only once.
        /// </summary>
        OposPOSPrinter_CCO.OPOSPOSPrinter posprinter1;
        OposCashDrawer_CCO.OPOSCashDrawer cashdrawer1;

        /// <summary>
        /// printerName comes from the PrinterName app setting and is the device name given to
        /// posprinter1.Open. The drawer opens the same name with _01 appended, and is58printer
        /// selects the narrower rotated layout in Do.
        /// </summary>
        string printerName;
        bool is58printer;
        /// <summary>
        /// Text built as ESC + "|..." is sent as an escape sequence. A literal "ESC|..." without
        /// the character 27 is printed as plain text, which Do uses for labels.
        /// </summary>
        string ESC = ((char)27).ToString(); //  term indicate ascii 27.

        public FuncTest()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // If PrinterName is missing from the config file, AppSettings returns null and the
            // Contains call on the next line throws NullReferenceException, so the form cannot be
            // built.
            printerName = System.Configuration.ConfigurationManager.AppSettings["PrinterName"];
            // Any occurrence of 58 counts: a name containing 580 or 1058 also selects the narrow
            // layout.
            is58printer = printerName.Contains("58");
            posprinter1 = new OposPOSPrinter_CCO.OPOSPOSPrinter();
            cashdrawer1 = new OposCashDrawer_CCO.OPOSCashDrawer();
            // Handlers are attached before any device is opened, so events raised once a device is
            // enabled reach the message-box handlers at the end of the class.
            posprinter1.OutputCompleteEvent += posprinter1_OutputCompleteEvent;
            posprinter1.StatusUpdateEvent += printer_StatusUpdateEvent;
            cashdrawer1.StatusUpdateEvent += cashdrawer_StatusUpdateEvent;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call (disposing true), never from
            // a finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Each button in the first two group boxes is wired to Do and each drawer
        /// button to Do_CashDrawer, and both tell buttons apart by comparing sender with the button
        /// fields. ControlBox is off, so there is no title-bar close button, and btnClose is also
        /// the CancelButton, so pressing Esc clicks it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FuncTest));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnAsync = new System.Windows.Forms.Button();
            this.btnCutPaper = new System.Windows.Forms.Button();
            this.btnPrintImage = new System.Windows.Forms.Button();
            this.btnPrintBarcode = new System.Windows.Forms.Button();
            this.btnPrintNormal = new System.Windows.Forms.Button();
            this.btnCheckHealth = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnPageMode = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnTransaction = new System.Windows.Forms.Button();
            this.btnRotateMode = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblNote = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnWaitForClose = new System.Windows.Forms.Button();
            this.btnCashDrawerCheckHealth = new System.Windows.Forms.Button();
            this.btnQueryDrawerStatus = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.btnOpenDrawer = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnAsync);
            this.groupBox1.Controls.Add(this.btnCutPaper);
            this.groupBox1.Controls.Add(this.btnPrintImage);
            this.groupBox1.Controls.Add(this.btnPrintBarcode);
            this.groupBox1.Controls.Add(this.btnPrintNormal);
            this.groupBox1.Controls.Add(this.btnCheckHealth);
            this.groupBox1.Font = new System.Drawing.Font("Consolas", 9F);
            this.groupBox1.Location = new System.Drawing.Point(9, 46);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(586, 137);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Printer Base Function";
            // 
            // btnAsync
            // 
            this.btnAsync.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAsync.Location = new System.Drawing.Point(401, 78);
            this.btnAsync.Name = "btnAsync";
            this.btnAsync.Size = new System.Drawing.Size(151, 43);
            this.btnAsync.TabIndex = 10;
            this.btnAsync.Text = "Async";
            this.btnAsync.UseVisualStyleBackColor = true;
            this.btnAsync.Click += new System.EventHandler(this.Do);
            // 
            // btnCutPaper
            // 
            this.btnCutPaper.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCutPaper.Location = new System.Drawing.Point(228, 29);
            this.btnCutPaper.Name = "btnCutPaper";
            this.btnCutPaper.Size = new System.Drawing.Size(151, 43);
            this.btnCutPaper.TabIndex = 1;
            this.btnCutPaper.Text = "CutPaper";
            this.btnCutPaper.UseVisualStyleBackColor = true;
            this.btnCutPaper.Click += new System.EventHandler(this.Do);
            // 
            // btnPrintImage
            // 
            this.btnPrintImage.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrintImage.Location = new System.Drawing.Point(228, 78);
            this.btnPrintImage.Name = "btnPrintImage";
            this.btnPrintImage.Size = new System.Drawing.Size(151, 43);
            this.btnPrintImage.TabIndex = 5;
            this.btnPrintImage.Text = "PrintImage";
            this.btnPrintImage.UseVisualStyleBackColor = true;
            this.btnPrintImage.Click += new System.EventHandler(this.Do);
            // 
            // btnPrintBarcode
            // 
            this.btnPrintBarcode.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrintBarcode.Location = new System.Drawing.Point(55, 78);
            this.btnPrintBarcode.Name = "btnPrintBarcode";
            this.btnPrintBarcode.Size = new System.Drawing.Size(151, 43);
            this.btnPrintBarcode.TabIndex = 4;
            this.btnPrintBarcode.Text = "PrintBarcode";
            this.btnPrintBarcode.UseVisualStyleBackColor = true;
            this.btnPrintBarcode.Click += new System.EventHandler(this.Do);
            // 
            // btnPrintNormal
            // 
            this.btnPrintNormal.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPrintNormal.Location = new System.Drawing.Point(401, 29);
            this.btnPrintNormal.Name = "btnPrintNormal";
            this.btnPrintNormal.Size = new System.Drawing.Size(151, 43);
            this.btnPrintNormal.TabIndex = 2;
            this.btnPrintNormal.Text = "PrintNormal";
            this.btnPrintNormal.UseVisualStyleBackColor = true;
            this.btnPrintNormal.Click += new System.EventHandler(this.Do);
            // 
            // btnCheckHealth
            // 
            this.btnCheckHealth.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCheckHealth.Location = new System.Drawing.Point(55, 29);
            this.btnCheckHealth.Name = "btnCheckHealth";
            this.btnCheckHealth.Size = new System.Drawing.Size(151, 43);
            this.btnCheckHealth.TabIndex = 0;
            this.btnCheckHealth.Text = "CheckHealth";
            this.btnCheckHealth.UseVisualStyleBackColor = true;
            this.btnCheckHealth.Click += new System.EventHandler(this.Do);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblInfo.Location = new System.Drawing.Point(12, 387);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(49, 14);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "      ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Consolas", 19F);
            this.label1.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(546, 31);
            this.label1.TabIndex = 2;
            this.label1.Text = "Opos PosPrinter/CashDrawer C# Sample  ";
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(410, 387);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(151, 41);
            this.btnClose.TabIndex = 3;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnPageMode
            // 
            this.btnPageMode.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnPageMode.Location = new System.Drawing.Point(228, 32);
            this.btnPageMode.Name = "btnPageMode";
            this.btnPageMode.Size = new System.Drawing.Size(151, 43);
            this.btnPageMode.TabIndex = 8;
            this.btnPageMode.Text = "PageMode";
            this.btnPageMode.UseVisualStyleBackColor = true;
            this.btnPageMode.Click += new System.EventHandler(this.Do);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnTransaction);
            this.groupBox2.Controls.Add(this.btnRotateMode);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.btnPageMode);
            this.groupBox2.Font = new System.Drawing.Font("Consolas", 9F);
            this.groupBox2.Location = new System.Drawing.Point(9, 187);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(586, 92);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Print Receiption";
            // 
            // btnTransaction
            // 
            this.btnTransaction.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnTransaction.Location = new System.Drawing.Point(55, 32);
            this.btnTransaction.Name = "btnTransaction";
            this.btnTransaction.Size = new System.Drawing.Size(151, 43);
            this.btnTransaction.TabIndex = 10;
            this.btnTransaction.Text = "Transaction";
            this.btnTransaction.UseVisualStyleBackColor = true;
            this.btnTransaction.Click += new System.EventHandler(this.Do);
            // 
            // btnRotateMode
            // 
            this.btnRotateMode.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnRotateMode.Location = new System.Drawing.Point(401, 32);
            this.btnRotateMode.Name = "btnRotateMode";
            this.btnRotateMode.Size = new System.Drawing.Size(151, 43);
            this.btnRotateMode.TabIndex = 9;
            this.btnRotateMode.Text = "Rotate";
            this.btnRotateMode.UseVisualStyleBackColor = true;
            this.btnRotateMode.Click += new System.EventHandler(this.Do);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.RoyalBlue;
            this.label2.Location = new System.Drawing.Point(53, 251);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(49, 14);
            this.label2.TabIndex = 1;
            this.label2.Text = "      ";
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Font = new System.Drawing.Font("Consolas", 12F);
            this.lblStatus.ForeColor = System.Drawing.Color.DeepPink;
            this.lblStatus.Location = new System.Drawing.Point(41, 311);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(45, 19);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "    ";
            // 
            // lblNote
            // 
            this.lblNote.ForeColor = System.Drawing.Color.Red;
            this.lblNote.Location = new System.Drawing.Point(9, 438);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(585, 25);
            this.lblNote.TabIndex = 8;
            this.lblNote.Text = "Note: Default printer which is predefined by setup. Please confirm that has connec" +
    "ted via USB and power on.";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btnWaitForClose);
            this.groupBox3.Controls.Add(this.btnCashDrawerCheckHealth);
            this.groupBox3.Controls.Add(this.btnQueryDrawerStatus);
            this.groupBox3.Controls.Add(this.label3);
            this.groupBox3.Controls.Add(this.btnOpenDrawer);
            this.groupBox3.Font = new System.Drawing.Font("Consolas", 9F);
            this.groupBox3.Location = new System.Drawing.Point(9, 284);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(586, 92);
            this.groupBox3.TabIndex = 11;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "CashDrawer";
            // 
            // btnWaitForClose
            // 
            this.btnWaitForClose.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnWaitForClose.Location = new System.Drawing.Point(311, 32);
            this.btnWaitForClose.Name = "btnWaitForClose";
            this.btnWaitForClose.Size = new System.Drawing.Size(108, 43);
            this.btnWaitForClose.TabIndex = 11;
            this.btnWaitForClose.Text = "WaitForClose";
            this.btnWaitForClose.UseVisualStyleBackColor = true;
            this.btnWaitForClose.Click += new System.EventHandler(this.Do_CashDrawer);
            // 
            // btnCashDrawerCheckHealth
            // 
            this.btnCashDrawerCheckHealth.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCashDrawerCheckHealth.Location = new System.Drawing.Point(55, 32);
            this.btnCashDrawerCheckHealth.Name = "btnCashDrawerCheckHealth";
            this.btnCashDrawerCheckHealth.Size = new System.Drawing.Size(108, 43);
            this.btnCashDrawerCheckHealth.TabIndex = 10;
            this.btnCashDrawerCheckHealth.Text = "CheckHealth";
            this.btnCashDrawerCheckHealth.UseVisualStyleBackColor = true;
            this.btnCashDrawerCheckHealth.Click += new System.EventHandler(this.Do_CashDrawer);
            // 
            // btnQueryDrawerStatus
            // 
            this.btnQueryDrawerStatus.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnQueryDrawerStatus.Location = new System.Drawing.Point(439, 32);
            this.btnQueryDrawerStatus.Name = "btnQueryDrawerStatus";
            this.btnQueryDrawerStatus.Size = new System.Drawing.Size(108, 43);
            this.btnQueryDrawerStatus.TabIndex = 9;
            this.btnQueryDrawerStatus.Text = "QueryStatus";
            this.btnQueryDrawerStatus.UseVisualStyleBackColor = true;
            this.btnQueryDrawerStatus.Click += new System.EventHandler(this.Do_CashDrawer);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.RoyalBlue;
            this.label3.Location = new System.Drawing.Point(53, 251);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 14);
            this.label3.TabIndex = 1;
            this.label3.Text = "      ";
            // 
            // btnOpenDrawer
            // 
            this.btnOpenDrawer.Font = new System.Drawing.Font("Consolas", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOpenDrawer.Location = new System.Drawing.Point(183, 32);
            this.btnOpenDrawer.Name = "btnOpenDrawer";
            this.btnOpenDrawer.Size = new System.Drawing.Size(108, 43);
            this.btnOpenDrawer.TabIndex = 8;
            this.btnOpenDrawer.Text = "OpenDrawer";
            this.btnOpenDrawer.UseVisualStyleBackColor = true;
            this.btnOpenDrawer.Click += new System.EventHandler(this.Do_CashDrawer);
            // 
            // FuncTest
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(606, 471);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBox1);
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FuncTest";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Opos Sample";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FuncTest_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //打开指定的打印机
        private int OpenOposPrinter()
        {
            // Stays OPOS_SUCCESS unless Open fails, when it becomes the OpenResult code. Do
            // ignores the returned value and checks isOpenedPrinter instead.
            int resultCode = OPOS_SUCCESS;

            // A call while the printer is already open does nothing and returns OPOS_SUCCESS.
            if (!isOpenedPrinter)
            {
                posprinter1.Open(printerName);
                // Each step's outcome is read from ResultCode right after the call. A non-zero
                // value stops the sequence before the next step runs.
                if (posprinter1.ResultCode != OPOS_SUCCESS)
                {
                    resultCode = posprinter1.OpenResult;
                    // Pre-filled with the numeric code, so an OpenResult with no case below, such
                    // as OPOS_ORS_SPECIFIC (450), is still shown as its number.
                    string openMsg = resultCode.ToString().Trim();

                    switch (resultCode)
                    {
                        case OPOS_OR_ALREADYOPEN:
                            openMsg = "Control Object already open";
                            break;
                        case OPOS_OR_REGBADNAME:
                            openMsg = "The registry does not contain a key for the specified device name";
                            break;
                        case OPOS_OR_REGPROGID:
                            openMsg = "Could not read the device name key's default value, or could not convert this Prog ID to a valid Class ID";
                            break;
                        case OPOS_OR_CREATE:
                            openMsg = "Could not create a service object instance";
                            break;
                        case OPOS_OR_BADIF:
                            openMsg = "The service object does not support one or more of the method required by its release";
                            break;
                        case OPOS_OR_FAILEDOPEN:
                            openMsg = "The service object returned a failure status";
                            break;
                        case OPOS_OR_BADVERSION:
                            openMsg = "The service object major version number is not 1";
                            break;
                        case OPOS_ORS_NOPORT:
                            openMsg = "Configured port is invalid or inaccessible";
                            break;
                        case OPOS_ORS_NOTSUPPORTED:
                            openMsg = "Does not support the specified device";
                            break;
                        case OPOS_ORS_CONFIG:
                            openMsg = "Configuration information error";
                            break;
                    }
                    System.Windows.Forms.MessageBox.Show("PosPrinter Failed Open: " + openMsg + "!");
                    return resultCode;
                }

                // ClaimDevice waits up to 1000 ms for exclusive access. If it fails, only Close is
                // needed, because nothing else has been set up yet.
                posprinter1.ClaimDevice(1000); //Request the exclusive right 
                if (posprinter1.ResultCode != OPOS_SUCCESS)
                {
                    posprinter1.Close();
                    System.Windows.Forms.MessageBox.Show("Fails to get the exclusive right for the device.");
                    return resultCode;
                }
                // Enabling is the last step. A failure here undoes the claim and then the open, in
                // reverse order, so the device is left closed and the flag stays false.
                posprinter1.DeviceEnabled = true;
                if (posprinter1.ResultCode != OPOS_SUCCESS)
                {
                    posprinter1.ReleaseDevice();
                    posprinter1.Close();
                    System.Windows.Forms.MessageBox.Show("Fails to get the exclusive right for the device.");
                    return resultCode;
                }
                // 从应用程序的根目录缓存logo  
                posprinter1.SetBitmap(1, PTR_S_RECEIPT, "LOGO.bmp", PTR_BM_ASIS, PTR_BM_CENTER);
                // Bitmap number 1, registered just above, is what the ESC|1B sequences in Do
                // print. The flag is set whatever SetBitmap reports.
                isOpenedPrinter = true;   // Set Flag.
            }
            return resultCode;
        }
        //关闭指定的打印机
        private void CloseOposPrinter()
        {
            // Releases in the reverse order of OpenOposPrinter: disable, release, close. The flag
            // check makes a second call, such as FormClosing after btnClose_Click, do nothing.
            if (isOpenedPrinter)
            {
                posprinter1.DeviceEnabled = false;
                posprinter1.ReleaseDevice();
                posprinter1.Close();
                isOpenedPrinter = false;   // Set Flag.
            }
        }
        private void OpenOposCashDrawer()
        {
            if (!isOpenedCashDrawer)
            {
                // The drawer opens under the printer's device name with _01 appended, so printer
                // and drawer need separate OPOS device names that differ by that suffix.
                cashdrawer1.Open(printerName + "_01"); //错开驱动程序名字，免的和打印机冲突
                if (cashdrawer1.ResultCode != OPOS_SUCCESS)
                {
                    int resultCode = cashdrawer1.OpenResult;
                    // Unlike the printer switch, this one has a default branch, so an unlisted
                    // code is shown as OpenResult: followed by its number.
                    string openMsg = "";

                    switch (resultCode)
                    {
                        case OPOS_OR_ALREADYOPEN:
                            openMsg = "Control Object already open";
                            break;
                        case OPOS_OR_REGBADNAME:
                            openMsg = "The registry does not contain a key for the specified device name";
                            break;
                        case OPOS_OR_REGPROGID:
                            openMsg = "Could not read the device name key's default value, or could not convert this Prog ID to a valid Class ID";
                            break;
                        case OPOS_OR_CREATE:
                            openMsg = "Could not create a service object instance";
                            break;
                        case OPOS_OR_BADIF:
                            openMsg = "The service object does not support one or more of the method required by its release";
                            break;
                        case OPOS_OR_FAILEDOPEN:
                            openMsg = "The service object returned a failure status";
                            break;
                        case OPOS_OR_BADVERSION:
                            openMsg = "The service object major version number is not 1";
                            break;
                        case OPOS_ORS_NOPORT:
                            openMsg = "Configured port is invalid or inaccessible";
                            break;
                        case OPOS_ORS_NOTSUPPORTED:
                            openMsg = "Does not support the specified device";
                            break;
                        case OPOS_ORS_CONFIG:
                            openMsg = "Configuration information error";
                            break;
                        default:
                            openMsg = "OpenResult:" + resultCode.ToString().Trim();
                            break;
                    }
                    System.Windows.Forms.MessageBox.Show("Cashdrawer failed to open: " + openMsg + "!");
                    return;
                }
                // Same claim-then-enable sequence as the printer, each failure undoing the steps
                // before it.
                cashdrawer1.ClaimDevice(1000); //Request the exclusive right 
                if (cashdrawer1.ResultCode != OPOS_SUCCESS)
                {
                    cashdrawer1.Close();
                    System.Windows.Forms.MessageBox.Show("Cashdrawer failed to get the exclusive right for the device.");
                    return;
                }
                cashdrawer1.DeviceEnabled = true;
                if (cashdrawer1.ResultCode != OPOS_SUCCESS)
                {
                    cashdrawer1.ReleaseDevice();
                    cashdrawer1.Close();
                    System.Windows.Forms.MessageBox.Show("Cashdrawer failed to get the exclusive right for the device.");
                    return;
                }
                // Without status capability, the QueryStatus button is disabled. WaitForClose
                // stays clickable but does nothing, because Do_CashDrawer checks CapStatus too.
                if (!cashdrawer1.CapStatus)
                {
                    btnQueryDrawerStatus.Enabled = false;
                }
                isOpenedCashDrawer = true;
            }
        }
        private void CloseOposCashDrawer()
        {
            // Mirror of CloseOposPrinter for the drawer, guarded by its own flag so repeated calls
            // are no-ops.
            if (isOpenedCashDrawer)
            {
                cashdrawer1.DeviceEnabled = false;
                cashdrawer1.ReleaseDevice();
                cashdrawer1.Close();
                isOpenedCashDrawer = false;
            }
        }
        //1.打印机测试
        private void Do(Object sender, EventArgs e)
        {
            // The first click on any printer button opens, claims and enables the printer. If that
            // fails, the flag stays false and the click ends here, after OpenOposPrinter has
            // already shown its own failure message.
            if (!isOpenedPrinter)
            {
                OpenOposPrinter();
                if (!isOpenedPrinter)
                {
                    MessageBox.Show("Cann't print anything due to printer fail!");
                    return;
                }
            }
            //1.1 检测打印机健康状态
            if (sender == btnCheckHealth)
            {
                // OPOS_CH_INTERACTIVE (3) requests the interactive check, and the device's report
                // is then read back from CheckHealthText.
                posprinter1.CheckHealth(OPOS_CH_INTERACTIVE);
                lblInfo.Text = posprinter1.CheckHealthText;

                MessageBox.Show(lblInfo.Text);
                return;
            }
            //1.2 切纸
            if (sender == btnCutPaper)
            {
                // PTR_CP_FULLCUT is 100, passed as the cut percentage.
                posprinter1.CutPaper(PTR_CP_FULLCUT);
                lblInfo.Text = "CutPaper .";

                MessageBox.Show("CutPaper.");
                return;
            }
            //1.3 打印一般文本
            if (sender == btnPrintNormal)
            {
                // Everything printed between this call and the PTR_TP_NORMAL call at the end of
                // the block is gathered as one transaction and output when the transaction ends.
                posprinter1.TransactionPrint(PTR_S_RECEIPT, PTR_TP_TRANSACTION);

                //设置 Bottom Logo 数据， LOGO.bmp 顶部logo， which defined caching by SetBitmap() method.
                posprinter1.SetLogo(PTR_L_TOP, ESC + "|cA" + ESC + "|1B");
                // The top logo centres bitmap 1. The bottom logo feeds paper, centres, and prints
                // underlined size-2C text. Both are only stored here; they print where ESC|tL and
                // ESC|bL appear below.
                posprinter1.SetLogo(PTR_L_BOTTOM, ESC + "|50uF" + ESC + "|cA" + ESC + "|1B" + ESC + "|uC" + ESC + "|2CIt's Bottom Log.\n");

                // Each line prints a plain label such as ESC|bC: (no character 27, so it is not
                // interpreted) followed by the real sequence built from ESC. The receipt therefore
                // shows each sequence's name beside its effect.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|tL:\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|tL\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|bC:" + ESC + "|bCSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|bC:" + ESC + "|bCSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|!bC:" + ESC + "|!bCSampleCode\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|uC:" + ESC + "|uCSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|!uC:" + ESC + "|!uCSampleCode\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|1C:" + ESC + "|1CSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|2C:" + ESC + "|2CSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|3C:" + ESC + "|3CSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|4C:" + ESC + "|4CSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|rvC:" + ESC + "|rvCSampleCode\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|N:" + ESC + "|N Normal\n"); //Print sample style text.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Unicode:\n");
                // CharacterSet is switched before each non-Latin line and not restored. Later
                // prints from any button therefore use the last value set in this block.
                posprinter1.CharacterSet = PTR_CS_CH;
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Simplified Chinese：简体中文。\n");
                posprinter1.CharacterSet = 932;
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Katakana:カタカナ。\n");
                posprinter1.CharacterSet = 949;
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Korean: 한국어\n");
                posprinter1.CharacterSet = 862;
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Hebrew: ברוך הבא\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|bL:\n");
                // ESC|bL prints the bottom logo stored above. The next line prints the ESC|fP
                // label and then the sequence itself.
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|bL");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "ESC|fP" + ESC + "|fP");
                // Ends the transaction begun at the top of the block. If any call above throws,
                // this line is skipped and the transaction stays open.
                posprinter1.TransactionPrint(PTR_S_RECEIPT, PTR_TP_NORMAL);

                lblInfo.Text = "Print sample style text.";
                MessageBox.Show("Print sample style text.");
                return;
            }

            //1.4 打印条码
            if (sender == btnPrintBarcode)
            {
                // height and width apply to the Code128 symbol only; the QR code below passes its
                // own 200 by 200.
                int height = 50;
                int width = 3;

                string str = "123456789012";
                posprinter1.PrintNormal(PTR_S_RECEIPT, "Code128 Auto:" + str + '\n');
                posprinter1.PrintBarCode(PTR_S_RECEIPT, str, PTR_BCS_Code128, height, width, PTR_BC_LEFT, PTR_BC_TEXT_BELOW);
      
                str = "1234567890abcdefghijklmnopqrstuvwxyzabcd";
                posprinter1.PrintNormal(PTR_S_RECEIPT, "QRCode:" + str + '\n');
                posprinter1.PrintBarCode(PTR_S_RECEIPT, str, PTR_BCS_QRCODE, 200, 200, PTR_BC_CENTER, PTR_BC_TEXT_BELOW);
                
                lblInfo.Text = "Print Barcode sample.";
                MessageBox.Show("Print Barcode sample.");
                return;
            }
            //1.5 打印图象
            if (sender == btnPrintImage)
            {
                // Prints the same file twice, first at its own size on the left, then scaled to
                // width 200 and centred, so the effect of the width argument can be compared.
                posprinter1.PrintBitmap(PTR_S_RECEIPT, "opos.bmp", PTR_BM_ASIS, PTR_BM_LEFT);
                posprinter1.PrintBitmap(PTR_S_RECEIPT, "opos.bmp", 200, PTR_BM_CENTER);

                lblInfo.Text = "Print LOGO.bmp .";
                MessageBox.Show("Print program_install_path\\opos.bmp .");
                return;
            }
            //1.6 事务打印 Transaction print, with extended BitMap loading and BarCode.
            if (sender == btnTransaction) 
            {
                // Builds a sample receipt from five fixed items. The costs sum to 150, tax at 5%
                // is 7.50, the total is 157.50 and the change from 200 is 42.50.
                lblInfo.Text = "Transaction in  progressing...";

                //prepare the data
                string[] items = new string[5];
                float[] cost = new float[5];

                string date = DateTime.Now.ToString("yyyy-MM-dd");
                string BarCode = "12345678901234567890";

                items[0] = "apples"; cost[0] = 10f;
                items[1] = "grapes"; cost[1] = 20f;
                items[2] = "bananas"; cost[2] = 30f;
                items[3] = "lemons"; cost[3] = 40f;
                items[4] = "oranges"; cost[4] = 50f;

                //打印事务操作  print the receipt
                posprinter1.TransactionPrint(PTR_S_RECEIPT, PTR_TP_TRANSACTION);    //begin transation process

                //打印之前支持的图形
                if (posprinter1.CapRecBitmap)
                {
                    // Prints bitmap 1, registered by SetBitmap when the printer was opened,
                    // centred. It is skipped if the receipt station reports no bitmap support.
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|cA" + ESC + "|1B");
                }
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|N123xxstreet,xxxcity,xxxxstate \n");//打印地址信息
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|rATEL 9999-99-9999   C#2\n"); //打印座机号
                // The |#uF sequences feed paper by the given amount to space out the receipt's
                // sections.
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|20uF");
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|cA" + date + "\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|30uF");

                // Line width in characters, used only by the tax-line padding below.
                int ColSize = posprinter1.RecLineChars;

                double totalCost = 0;
                for (int i = 0; i < 5; i++)
                {
                    totalCost += cost[i];
                    // The $#.00 format always shows two decimals but no leading zero: 10f gives
                    // $10.00, while 0.5 would give $.50.
                    string price = cost[i].ToString("$#.00");

                    // The item name prints at the left and ESC|rA right-aligns the price on the
                    // same line.
                    posprinter1.PrintNormal(PTR_S_RECEIPT, items[i] + ESC + "|rA" + price + "\n");
                }

                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|100uF"); //We need a little clrarance line

                string strSummary = "Before adding tax";
                string strValue = totalCost.ToString("$#.00");
                posprinter1.PrintNormal(PTR_S_RECEIPT, strSummary + ESC + "|rA" + strValue + "\n");
                strSummary = "tax   5.0%";
                string paddingStr = "";
                strValue = (totalCost * 0.05).ToString("$#.00");
                // strValue holds the tax ("$7.50", 5 chars) here, so the padding is ColSize - 15
                // spaces, e.g. 27 for a 42-column printer. If ColSize is below 15, PadLeft gets a
                // negative width and throws ArgumentOutOfRangeException.
                paddingStr = paddingStr.PadLeft((ColSize - (strSummary.Length + strValue.Length)), ' ');
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|uC" + strSummary + paddingStr + ESC + "|rA" + strValue + "\n");

                strSummary = "total";
                strValue = (totalCost * 1.05).ToString("$#.00");
                // The total is 150 * 1.05 = 157.5, printed as $157.50, bold and at size 2C.
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|bC" + ESC + "|2C" + strSummary + ESC + "|rA" + strValue + "\n");

                strSummary = "Customer's payment";
                strValue = 200.ToString("$#.00");
                posprinter1.PrintNormal(PTR_S_RECEIPT, strSummary + ESC + "|rA" + strValue + "\n");

                strSummary = "Change";
                // 200 - 157.5 = 42.5 prints as $42.50. The payment is fixed at 200, so a total
                // above it would print negative change.
                strValue = (200 - totalCost * 1.05).ToString("$#.00");
                posprinter1.PrintNormal(PTR_S_RECEIPT, strSummary + ESC + "|rA" + strValue + "\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|30uF");
                if (posprinter1.CapRecBarCode)
                {
                    // Issued inside the transaction, so the barcode comes out together with the
                    // rest of the receipt.
                    posprinter1.PrintBarCode(PTR_S_RECEIPT, BarCode, PTR_BCS_Code128, 100, 300, PTR_BC_CENTER, PTR_BC_TEXT_BELOW);
                }

                posprinter1.TransactionPrint(PTR_S_RECEIPT, PTR_TP_NORMAL); //end transation process

                lblInfo.Text = "Transaction Completed.";
                MessageBox.Show(lblInfo.Text);
                return;
            }
            //1.7 页模式 Page mode
            if (sender == btnPageMode)
            {
                // Page mode places each print at explicitly set positions on a page, which is
                // printed in one go when PTR_PM_NORMAL is sent at the end of the block.
                lblInfo.Text = "PageMode in  progressing...";
              
                //prepare the data
                double totalCost = 0;
                string strSummary, price;
                string[] items = new string[5];
                float[] cost = new float[5];

                string BarCode = "123456789012";

                items[0] = "apples"; cost[0] = 10f;
                items[1] = "grapes"; cost[1] = 20f;
                items[2] = "bananas"; cost[2] = 30f;
                items[3] = "lemons"; cost[3] = 40f;
                items[4] = "oranges"; cost[4] = 50f;

                int height = 20;
                bool hasBarcode = posprinter1.CapRecBarCode;

                // The station is chosen first, so that entering page mode applies to the receipt
                // station.
                posprinter1.PageModeStation = PTR_S_RECEIPT;//Set station
                posprinter1.PageModePrint(PTR_PM_PAGE_MODE);

                //计算页模式的高度  calculate the height of page mode
                int pageheight = Convert.ToInt32(posprinter1.PageModeArea.Substring(0, posprinter1.PageModeArea.IndexOf(',')));
                // pageheight is the text before the first comma of PageModeArea, e.g. "512,1600"
                // gives 512, and it becomes the third value of the print area, with the fourth
                // fixed at 600. If PageModeArea has no comma, IndexOf returns -1 and Substring
                // throws ArgumentOutOfRangeException. A non-numeric part makes Convert.ToInt32
                // throw FormatException.
                posprinter1.PageModePrintArea = "0,0," + pageheight.ToString().Trim() + ",600"; //Set the width=600

                // Layout starts at the top-left corner of the print area.
                posprinter1.PageModeHorizontalPosition = 0;
                posprinter1.PageModeVerticalPosition = 0;

                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|N");

                //居中显示

                strSummary = "OPOS Store";//居中处理比较费事，先普通文本打印，看似居中，更好玩哈
                // Worked example: "OPOS Store" is 10 chars; with 42 columns, i = (42 - 20) / 4 =
                // 5, so 5 spaces go on each side and the 20-char title at 4C (double width) fills
                // 40 columns. The loop below counts down to exactly zero, so it relies on i being
                // zero or more, i.e. RecLineChars of at least 20.
                int i = (posprinter1.RecLineChars - strSummary.Length * 2) / 4; //近似取能放下两个时候的高度，方便后期放下条形码

                // Each pass adds one space to each side, so after i passes the title is 10 + 2i
                // characters long.
                for (; i != 0; i--)  //居中对齐，加个空格
                {
                    strSummary = " " + strSummary + " ";
                }
                // Vertical step per row. Before the item loop, the explicit increments below total
                // 2 * 60 + 60 + 60 + 60 = 300.
                int lineheight = 60;

                posprinter1.PageModeHorizontalPosition = 0;
                // The padded title prints centred at size 4C and double-underlined, which is why
                // the header advances two rows after it.
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|4C" + ESC + "|cA" + ESC + "|2uC" + strSummary + "\n");//像qq聊天字体那样放大2倍
                posprinter1.PageModeVerticalPosition += 2 * lineheight;
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|rA123xxStreet,xxCity,xxState\n");
                posprinter1.PageModeVerticalPosition += lineheight;
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|rATEL 9999-99-9999\n");
                posprinter1.PageModeVerticalPosition += lineheight;
                posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|rA" + DateTime.Now.ToString("yyyy-MM-dd") + "\n");
                posprinter1.PageModeVerticalPosition += lineheight;


                //Content
                for (i = 0; i < 5; i++)
                {
                    totalCost += cost[i];

                    price = cost[i].ToString("$#.00").Trim();
                    // The position advances before each item, so these increments alone place the
                    // five items at 360, 420, 480, 540 and 600.
                    posprinter1.PageModeVerticalPosition += lineheight;
                    // Name and right-aligned price are sent as two PrintNormal calls at the same
                    // vertical position.
                    posprinter1.PrintNormal(PTR_S_RECEIPT, items[i]);
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|rA" + price + "\n");
                }

                if (hasBarcode)
                {
                    height = 100;
                    // Leaves two rows plus the barcode height, 2 * 60 + 100 = 220 units, before
                    // the barcode is placed.
                    posprinter1.PageModeVerticalPosition += (2 * lineheight + height); //一行空格距离
                    posprinter1.PrintBarCode(PTR_S_RECEIPT, BarCode, PTR_BCS_Code128, height, 260, PTR_BC_CENTER, PTR_BC_TEXT_BELOW);
                }
                // Prints the composed page and leaves page mode. If an earlier call throws, this
                // is skipped and the printer stays in page mode.
                posprinter1.PageModePrint(PTR_PM_NORMAL);

                lblInfo.Text = "PageMode Completed.";
                MessageBox.Show(lblInfo.Text);
                return;
            }
            //1.8 旋转打印 Rotate print, with BitMap and BarCode.
            if (sender == btnRotateMode) 
            {
                lblInfo.Text = "RotatePrint in progressing...";

                bool hasBarcode =  posprinter1.CapRecBarCode;
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                string BarCode = "1234567890";

                // Everything up to the PTR_RP_NORMAL call prints rotated 90 degrees left, and the
                // added flags include bitmaps and barcodes in the rotation.
                posprinter1.RotatePrint(PTR_S_RECEIPT, PTR_RP_LEFT90 + PTR_RP_BITMAP + PTR_RP_BARCODE);

                //"电费收据",四倍宽高差不多能到瘦高字体了
                if (is58printer)
                {
                    // The is58printer branch uses shorter runs of spaces. Only the other branch
                    // prints the serial-number line.
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|4C" + ESC + "|bCReceipt  " + ESC + "|3C  Mr. Green\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC                             \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, date + " Received" + ESC + "|N             Phone#(9999)99-9998\n\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC" + ESC + "|3CTotal payment       $" + ESC + "|4C21.00");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|1C\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|uC Details                      \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|uC   Cloth                18.00 \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC   CDROM                 2.00 \n\n");
                }
                else
                {
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|4C" + ESC + "|bCReceipt     " + ESC + "|3C           Mr. Green\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC                                                  \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, date + " Received" + ESC + "|N           Phone#(9999)99-9998\n\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC" + ESC + "|3CTotal payment                         $" + ESC + "|4C21.00");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|1C\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|uC Details                                          \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|uC   Cloth                                    18.00 \n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|2uC   CDROM                                     2.00 \n\n");
                    posprinter1.PrintNormal(PTR_S_RECEIPT, ESC + "|!uC Receiption SN: " + BarCode + "\n\n");
                }
                if (hasBarcode)
                {
                    // Still inside the rotated section, so when CapRecBarCode is true the barcode
                    // is rotated with the text.
                    posprinter1.PrintBarCode(PTR_S_RECEIPT, BarCode, PTR_BCS_Code128, 50, 3, PTR_BC_CENTER, PTR_BC_TEXT_BELOW);
                }

                // Leaves rotated mode, so prints from other buttons come out in normal
                // orientation.
                posprinter1.RotatePrint(PTR_S_RECEIPT, PTR_RP_NORMAL);

                lblInfo.Text = "RotatePrint Completed.";
                MessageBox.Show(lblInfo.Text);
                return;
            }
            //1.9 异步方式打印 Async Printing
            if (sender == btnAsync) 
            {
                lblInfo.Text = "AsyncMode start";

                // With AsyncMode on, each PrintNormal is queued and returns at once.
                // OutputCompleteEvent later reports each request's OutputID.
                posprinter1.AsyncMode = true;
                // The text is built before PrintNormal runs, so the number embedded is whatever
                // OutputID held at that moment, not the ID this request is assigned.
                posprinter1.PrintNormal(PTR_S_RECEIPT, "AsyncMode task:\"" + posprinter1.OutputID.ToString().Trim() + "\" has completed.\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "AsyncMode task:\"" + posprinter1.OutputID.ToString().Trim() + "\" has completed.\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "AsyncMode task:\"" + posprinter1.OutputID.ToString().Trim() + "\" has completed.\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "AsyncMode task:\"" + posprinter1.OutputID.ToString().Trim() + "\" has completed.\n");
                posprinter1.PrintNormal(PTR_S_RECEIPT, "AsyncMode task:\"" + posprinter1.OutputID.ToString().Trim() + "\" has completed.\n");
                // Turning it off keeps the other buttons' prints synchronous. The label below
                // changes without waiting for the queued prints to complete.
                posprinter1.AsyncMode = false;//必须关闭异步模式
                lblInfo.Text = "AsyncMode Test Completed.";
                return;
            }
        }

        //2.钱箱测试
        private void Do_CashDrawer(Object sender, EventArgs e)
        {
            // The first drawer click opens, claims and enables the drawer. On failure,
            // OpenOposCashDrawer has already shown the reason and this adds a second message.
            if (!isOpenedCashDrawer)
            {
                OpenOposCashDrawer();
                if (!isOpenedCashDrawer)
                {
                    MessageBox.Show("Cann't control CashDrawer due to CashDrawer fail!");
                    return;
                }
            }
            if (sender == btnCashDrawerCheckHealth)
            {
                cashdrawer1.CheckHealth(OPOS_CH_INTERACTIVE);
                lblInfo.Text = cashdrawer1.CheckHealthText;

                MessageBox.Show(lblInfo.Text);
                return;
            }
            if (sender == btnOpenDrawer)
            {
                // Retries OpenDrawer with no delay while it returns OPOS_E_BUSY (113). Any
                // exception from the call ends the click with a failure message.
                int rtn = OPOS_SUCCESS;
                int Count = 0;
                bool Loop = true;
                while (Loop)
                {
                    Loop = false;
                    try
                    {
                        rtn = cashdrawer1.OpenDrawer();
                    }
                    catch
                    {
                        MessageBox.Show("Open CashDrawer Fail!");
                        return;
                    }
                    // Count is incremented before the test, so the 1000th busy result ends the
                    // loop with rtn still 113, which falls to the failure message.
                    Count++;

                    //OPOS_E_BUSY OPOS_SUCCESS OPOS_E_FAILURE OPOS_E_OFFLINE
                    if (rtn == OPOS_E_BUSY && Count < 1000)
                    {
                        Loop = true;
                    }
                }
                if (rtn == OPOS_SUCCESS)
                {
                    MessageBox.Show("Open CashDrawer Success!");
                }
                else
                {
                    // A cover-open extended code (201) gets its own message. Any other failure
                    // shows both rtn and ResultCodeExtended.
                    if (cashdrawer1.ResultCodeExtended == OPOS_EPTR_COVER_OPEN)
                    {
                        MessageBox.Show("OpenDrawer Error.\r\nPrinter Cover Open");
                    }
                    else
                    {
                        MessageBox.Show("OpenDrawer Fail.\r\nResult:" + rtn + "\r\nResultCodeExtended:" + cashdrawer1.ResultCodeExtended + "!");
                    }

                }
                return;
            }
            if (sender == btnWaitForClose)
            {
                // When CapStatus is false, this block is skipped and control falls to the
                // QueryStatus test, which does not match, so the click shows nothing.
                int rtn = OPOS_SUCCESS;

                // 检测是否有盒子状态,ps: 和当前例子相关，不同硬件不同情况，只是例子的话，不用管这些
                if (cashdrawer1.CapStatus)
                {
                    // The call blocks until the drawer closes or fails. OPOS_E_TIMEOUT (112) is
                    // reported apart from other failures.
                    rtn = cashdrawer1.WaitForDrawerClose(1000, 1000, 200, 200);

                    if (rtn == OPOS_SUCCESS)
                    {
                        System.Windows.Forms.MessageBox.Show("WaitForDrawerClose Success!");
                    }
                    else if (OPOS_E_TIMEOUT == rtn)
                    {
                        System.Windows.Forms.MessageBox.Show("TimeOut!");
                    }
                    else
                    {
                        MessageBox.Show("WaitForDrawerClose Fail.\r\nResult:" + rtn + "ResultCodeExtended:" + cashdrawer1.ResultCodeExtended + "!");
                    }

                    return;
                }
            }
            if (sender == btnQueryDrawerStatus)
            {
                if (cashdrawer1.CapStatus)
                {
                    // DrawerOpened is read only when CapStatus is true. Otherwise the click
                    // returns silently, and OpenOposCashDrawer has already disabled the button in
                    // that case.
                    System.Windows.Forms.MessageBox.Show("CashDrawer is " + ((cashdrawer1.DrawerOpened) ? "opened!" : "closed!"));
                }
                return;
            }
        }
        /// <summary>
        /// Runs on every close, including the one started by btnClose_Click. In that case both
        /// flags are already false, so nothing is released twice.
        /// </summary>
        private void FuncTest_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            CloseOposCashDrawer();
            CloseOposPrinter();
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Devices are released before the form closes, then Application.Exit ends the
            // application's message loop as well.
            CloseOposCashDrawer();
            CloseOposPrinter();
            this.Close();
            System.Windows.Forms.Application.Exit();
        }

        //小票打印异步输出的回调方法，告诉上层应用异步执行已经完成 
        /// <summary>
        /// AsyncMode task:"3" has completed.
        /// AsyncMode task:"4" has completed.
        /// AsyncMode task:"5" has completed.
        /// AsyncMode task:"6" has completed.
        /// AsyncMode task:"7" has completed.
        /// </summary>
        void posprinter1_OutputCompleteEvent(int outputID)
        {
            // Shows one box per completed asynchronous request, so the Async button can raise up
            // to five of them after its own label update.
            System.Windows.Forms.MessageBox.Show(string.Format("TaskID:\"{0}\" has completed!", outputID.ToString().Trim()));
        }
        //小票事件监控 打印机状态[横盖已打开，横纸已无，横盖已关，横纸已有，横纸快无] 'StatusUpdateEvent' 
        void printer_StatusUpdateEvent(int data)
        {
            // Only receipt-station cover and paper codes get a text. Journal, slip, cartridge and
            // PTR_SUE_IDLE codes fall to the last branch and show their raw number.
            if (data == PTR_SUE_REC_COVER_OPEN) System.Windows.Forms.MessageBox.Show("Covert Opened!");
            else if (data == PTR_SUE_REC_EMPTY) System.Windows.Forms.MessageBox.Show("Paper Out!");
            else if (data == PTR_SUE_REC_COVER_OK) System.Windows.Forms.MessageBox.Show("Cover Closed!");
            else if (data == PTR_SUE_REC_PAPEROK) System.Windows.Forms.MessageBox.Show("Paper In!");
            else if (data == PTR_SUE_REC_NEAREMPTY) System.Windows.Forms.MessageBox.Show("Paper Near End!");
            else System.Windows.Forms.MessageBox.Show("Printer StatusUpdate:" + data.ToString());
        }
        //钱箱事件监控
        void cashdrawer_StatusUpdateEvent(int data)
        {
            // 0 and 1 match the drawer constants. Any other status, such as a power code like
            // OPOS_SUE_POWER_OFFLINE (2003), is shown as its number.
            if (data == CASH_SUE_DRAWERCLOSED) System.Windows.Forms.MessageBox.Show("CashDrawer Closed!");
            else if (data == CASH_SUE_DRAWEROPEN) System.Windows.Forms.MessageBox.Show("CashDrawer Opened!");
            else System.Windows.Forms.MessageBox.Show("CashDrawer StatusUpdate:" + data.ToString());
        }
    }
}
