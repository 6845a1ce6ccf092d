// Stand-in for a ZKTeco attendance and access terminal, not ZKTeco's code: it lives in memory in this
// process, at the ip and port where a caller (a test, the example) sets one up, and is reached through
// the zkemkeeper.CZKEM stand-in beside it. PutFinger and ShowCard play the people who use it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace zkemkeeper
{
    public class Fingerprint
    {
        public int Flag;
        public string Template;
    }

    public class TerminalUser
    {
        public string Name;
        public string Password;
        public int Privilege;
        public bool Enabled;
        public string Card = "0";
        public int Group = 1;
        public readonly Dictionary<int, Fingerprint> Templates = new Dictionary<int, Fingerprint>();
    }

    public class AttendanceRecord
    {
        public int EnrollNumber;
        public int VerifyMethod;
        public int InOutState;
        public int WorkCode;
        public DateTime Time;
    }

    public class Terminal
    {
        private static readonly Dictionary<string, Terminal> Standing = new Dictionary<string, Terminal>();

        public readonly int CommKey;
        public readonly string FirmwareVersion;
        public readonly string ProductCode;
        public readonly Dictionary<int, int> Settings = new Dictionary<int, int>();
        public readonly SortedDictionary<int, TerminalUser> Users = new SortedDictionary<int, TerminalUser>();
        public readonly List<AttendanceRecord> Log = new List<AttendanceRecord>();
        public readonly Dictionary<int, string> TimeZones = new Dictionary<int, string>();
        public readonly Dictionary<int, string> UserTimeZones = new Dictionary<int, string>();
        public readonly Dictionary<int, string> GroupTimeZones = new Dictionary<int, string>();
        public readonly Dictionary<int, string> Lcd = new Dictionary<int, string>();
        public readonly List<string> Sounds = new List<string>();
        public bool Enabled = true;
        public int Restarts;
        public int Refreshes;
        public int DoorUnlockDelay;
        public TimeSpan ClockOffset;
        // When set, the network link drops after that many more calls to the terminal, as a pulled cable would.
        public int? CallsBeforeLinkDrops;

        internal readonly List<CZKEM> Connected = new List<CZKEM>();
        internal readonly List<Action<CZKEM>> RealTimeBuffer = new List<Action<CZKEM>>();
        private int? _enrollUser;
        private int _enrollFinger;

        private Terminal(int commKey, string firmwareVersion, string productCode)
        {
            CommKey = commKey;
            FirmwareVersion = firmwareVersion;
            ProductCode = productCode;
        }

        // Puts a new terminal at ip:port, in place of any that stood there.
        public static Terminal SetUp(string ip, int port, int commKey, string firmwareVersion, string productCode)
        {
            lock (Standing)
            {
                return Standing[ip + ":" + port] = new Terminal(commKey, firmwareVersion, productCode);
            }
        }

        internal static Terminal At(string ip, int port)
        {
            lock (Standing)
            {
                Terminal terminal;
                Standing.TryGetValue(ip + ":" + port, out terminal);
                return terminal;
            }
        }

        public DateTime Clock
        {
            get { return DateTime.Now + ClockOffset; }
        }

        internal bool LinkDrops()
        {
            return CallsBeforeLinkDrops.HasValue && CallsBeforeLinkDrops-- <= 0;
        }

        internal void StartEnroll(int user, int finger)
        {
            _enrollUser = user;
            _enrollFinger = finger;
        }

        internal void EndEnroll()
        {
            _enrollUser = null;
        }

        // Someone puts a finger on the sensor: while enrolling it is stored, otherwise it is identified.
        public void PutFinger(string template, int score)
        {
            if (!Enabled) return;
            if (_enrollUser.HasValue)
            {
                int user = _enrollUser.Value, finger = _enrollFinger;
                EndEnroll();
                Raise(c => c.RaiseFingerFeature(score));
                bool repeated = Users.Values.Any(u => u.Templates.Values.Any(t => t.Template == template));
                TerminalUser owner;
                if (!repeated && Users.TryGetValue(user, out owner))
                {
                    owner.Templates[finger] = new Fingerprint { Flag = 1, Template = template };
                }
                Raise(c => c.RaiseEnrollFinger(user, finger, repeated ? 5 : 0, template.Length));
                return;
            }
            Identify(EnabledUser(u => u.Templates.Values.Any(t => t.Template == template)), 1);
        }

        // Someone holds a card to the reader; the SDK hands its 32-bit number on as an int.
        public void ShowCard(uint cardNumber)
        {
            if (!Enabled) return;
            Raise(c => c.RaiseHIDNum(unchecked((int)cardNumber)));
            Identify(EnabledUser(u => u.Card == cardNumber.ToString()), 2);
        }

        private int? EnabledUser(Func<TerminalUser, bool> match)
        {
            foreach (KeyValuePair<int, TerminalUser> user in Users)
            {
                if (user.Value.Enabled && match(user.Value)) return user.Key;
            }
            return null;
        }

        private void Identify(int? user, int verifyMethod)
        {
            if (!user.HasValue)
            {
                Raise(c => c.RaiseVerify(-1));
                return;
            }
            DateTime now = Clock;
            AttendanceRecord record = new AttendanceRecord
            {
                EnrollNumber = user.Value,
                VerifyMethod = verifyMethod,
                Time = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond))
            };
            Log.Add(record);
            Raise(c => c.RaiseVerify(record.EnrollNumber));
            Raise(c => c.RaiseAttTransactionEx(record));
        }

        // Raised at once on every connection that asked for events with RegEvent, or kept in the
        // real-time buffer for ReadRTLog and GetRTLog when there is none.
        private void Raise(Action<CZKEM> realTimeEvent)
        {
            List<CZKEM> listeners = Connected.Where(c => c.Registered).ToList();
            if (listeners.Count == 0)
            {
                RealTimeBuffer.Add(realTimeEvent);
            }
            foreach (CZKEM listener in listeners)
            {
                realTimeEvent(listener);
            }
        }
    }
}
