// Stand-in for the OPOS control objects, the service objects and the devices behind them: the part
// that the POS printer and the cash drawer share. The OPOS registry is the device list
// OposDevices.txt, and each device's sensors are its status file <name>.status.txt, both beside
// the program.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace OposStandIn
{
    public abstract class OposDevice
    {
        protected const int OPOS_SUCCESS = 0;
        protected const int OPOS_E_CLOSED = 101;
        protected const int OPOS_E_NOTCLAIMED = 103;
        protected const int OPOS_E_DISABLED = 105;
        protected const int OPOS_E_ILLEGAL = 106;
        protected const int OPOS_E_NOEXIST = 109;
        protected const int OPOS_E_TIMEOUT = 112;
        private const int OPOS_OR_ALREADYOPEN = 301;
        private const int OPOS_OR_REGBADNAME = 302;

        private readonly string deviceClass;
        // Events are raised on the thread that created the control, as a COM control raises them.
        private readonly SynchronizationContext context;
        private readonly object statusLock = new object();
        private Timer statusWatch;
        private int lastStatus;
        // The claim holds <name>.claim beside the program unshared, so a claim is exclusive among
        // the program's controls.
        private FileStream claim;
        private bool claimed { get { return claim != null; } }
        private bool enabled;

        /// <summary>The open device's name, null while closed.</summary>
        protected string DeviceName;
        /// <summary>The open device's line of the device list, split into its fields.</summary>
        protected string[] DeviceEntry;

        protected OposDevice(string deviceClass)
        {
            this.deviceClass = deviceClass;
            context = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        public int ResultCode { get; private set; }
        public int OpenResult { get; private set; }
        public string CheckHealthText { get; private set; }
        public event Action<int> StatusUpdateEvent;

        /// <summary>The status the device has when its status file is first made.</summary>
        protected abstract int DefaultStatus { get; }
        /// <summary>Whether the device is ready, and why not, for a status.</summary>
        protected abstract string Health(int status);

        /// <summary>A file in the program's folder; an absolute name stays as it is.</summary>
        protected static string ProgramFile(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        private string StatusFile { get { return ProgramFile(DeviceName + ".status.txt"); } }

        /// <summary>The sensors' state as the status file holds it; setting it raises its change.</summary>
        protected int Status
        {
            get { lock (statusLock) return ReadStatus(); }
            set
            {
                lock (statusLock) File.WriteAllText(StatusFile, value + Environment.NewLine);
                WatchStatus(null);
            }
        }

        public int Open(string name)
        {
            if (DeviceName != null)
            {
                OpenResult = OPOS_OR_ALREADYOPEN;
                return ResultCode = OPOS_E_ILLEGAL;
            }
            string[] entry = File.ReadLines(ProgramFile("OposDevices.txt"))
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .FirstOrDefault(fields => fields.Length > 1 && fields[0] == name && fields[1] == deviceClass);
            if (entry == null)
            {
                OpenResult = OPOS_OR_REGBADNAME;
                return ResultCode = OPOS_E_NOEXIST;
            }
            DeviceName = name;
            DeviceEntry = entry;
            if (!File.Exists(StatusFile)) Status = DefaultStatus;
            OpenResult = OPOS_SUCCESS;
            return ResultCode = OPOS_SUCCESS;
        }

        public int ClaimDevice(int timeout)
        {
            if (DeviceName == null) return ResultCode = OPOS_E_CLOSED;
            Stopwatch waited = Stopwatch.StartNew();
            while (claim == null)
            {
                try
                {
                    claim = new FileStream(ProgramFile(DeviceName + ".claim"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException)
                {
                    if (waited.ElapsedMilliseconds >= timeout) return ResultCode = OPOS_E_TIMEOUT;
                    Thread.Sleep(50);
                }
            }
            return ResultCode = OPOS_SUCCESS;
        }

        public bool DeviceEnabled
        {
            get { return enabled; }
            set
            {
                if (!claimed)
                {
                    ResultCode = DeviceName == null ? OPOS_E_CLOSED : OPOS_E_NOTCLAIMED;
                    return;
                }
                lock (statusLock)
                {
                    if (value && !enabled)
                    {
                        lastStatus = ReadStatus();
                        statusWatch = new Timer(WatchStatus, null, 100, 100);
                    }
                    else if (!value && statusWatch != null)
                    {
                        statusWatch.Dispose();
                        statusWatch = null;
                    }
                    enabled = value;
                }
                ResultCode = OPOS_SUCCESS;
            }
        }

        public int ReleaseDevice()
        {
            if (!claimed) return ResultCode = DeviceName == null ? OPOS_E_CLOSED : OPOS_E_NOTCLAIMED;
            DeviceEnabled = false;
            claim.Dispose();
            claim = null;
            return ResultCode = OPOS_SUCCESS;
        }

        public int Close()
        {
            if (DeviceName == null) return ResultCode = OPOS_E_CLOSED;
            if (claimed) ReleaseDevice();
            DeviceName = null;
            DeviceEntry = null;
            return ResultCode = OPOS_SUCCESS;
        }

        public int CheckHealth(int level)
        {
            return Call(() =>
            {
                string levelName = level == 1 ? "Internal" : level == 2 ? "External" : "Interactive";
                CheckHealthText = levelName + " CheckHealth of " + DeviceName + ": " + Health(Status);
                return OPOS_SUCCESS;
            });
        }

        /// <summary>Runs a device method when the device is enabled and keeps its result.</summary>
        protected int Call(Func<int> method)
        {
            return ResultCode = enabled ? method() : OPOS_E_DISABLED;
        }

        /// <summary>Raises an event through the creating thread's context.</summary>
        protected void Raise(Action raise)
        {
            context.Post(state => raise(), null);
        }

        // Reads the status file, which a person may be editing: while it cannot be read, the last
        // status read stays.
        private int ReadStatus()
        {
            int status;
            try
            {
                using (StreamReader reader = new StreamReader(new FileStream(StatusFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    if (int.TryParse(reader.ReadToEnd().Trim(), out status)) return status;
                }
            }
            catch (IOException)
            {
            }
            return lastStatus;
        }

        // Raises a change of the status while the device is enabled.
        private void WatchStatus(object state)
        {
            int status;
            lock (statusLock)
            {
                if (!enabled) return;
                status = ReadStatus();
                if (status == lastStatus) return;
                lastStatus = status;
            }
            Raise(() => StatusUpdateEvent?.Invoke(status));
        }
    }
}
