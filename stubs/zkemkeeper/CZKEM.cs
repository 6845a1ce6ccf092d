// Stand-in for ZKTeco's zkemkeeper COM SDK (CZKEM), not ZKTeco's code: only the members that the
// connector calls, working against the in-memory Terminal beside it instead of a device on the network.
// GetLastError: 1 after a call that succeeded, 0 when what was asked for is not there, -1 when not connected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace zkemkeeper
{
    public delegate void _IZKEMEvents_OnVerifyEventHandler(int UserID);
    public delegate void _IZKEMEvents_OnAttTransactionEventHandler(int EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month, int Day, int Hour, int Minute, int Second);
    public delegate void _IZKEMEvents_OnAttTransactionExEventHandler(string EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month, int Day, int Hour, int Minute, int Second, int WorkCode);
    public delegate void _IZKEMEvents_OnFingerFeatureEventHandler(int Score);
    public delegate void _IZKEMEvents_OnEnrollFingerEventHandler(int EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength);
    public delegate void _IZKEMEvents_OnHIDNumEventHandler(int CardNumber);

    public class CZKEM
    {
        private const int NotConnected = -1;
        private Terminal _terminal;
        private int _commPassword;
        private int _lastError;
        private string _pendingCard;
        private string _lastCard = "0";
        private IEnumerator<KeyValuePair<int, TerminalUser>> _userWalk;
        private IEnumerator<AttendanceRecord> _logWalk;
        private readonly Queue<Action<CZKEM>> _realTimeLog = new Queue<Action<CZKEM>>();

        public event _IZKEMEvents_OnVerifyEventHandler OnVerify;
        public event _IZKEMEvents_OnAttTransactionEventHandler OnAttTransaction;
        public event _IZKEMEvents_OnAttTransactionExEventHandler OnAttTransactionEx;
        public event _IZKEMEvents_OnFingerFeatureEventHandler OnFingerFeature;
        public event _IZKEMEvents_OnEnrollFingerEventHandler OnEnrollFinger;
        public event _IZKEMEvents_OnHIDNumEventHandler OnHIDNum;

        internal bool Registered { get; private set; }

        #region Connection
        public bool SetCommPassword(int CommKey)
        {
            _commPassword = CommKey;
            return true;
        }

        public bool Connect_Net(string IPAdd, int Portl)
        {
            Terminal terminal = Terminal.At(IPAdd, Portl);
            if (terminal == null || terminal.CommKey != _commPassword)
            {
                _lastError = NotConnected;
                return false;
            }
            Disconnect();
            _terminal = terminal;
            terminal.Connected.Add(this);
            return Answer(true);
        }

        public void Disconnect()
        {
            if (_terminal != null) _terminal.Connected.Remove(this);
            _terminal = null;
            Registered = false;
        }

        public bool GetLastError(ref int dwErrorCode)
        {
            dwErrorCode = _lastError;
            return true;
        }

        /// <summary>
        /// The real SDK registers only the event kinds whose bits are set in EventMask; this stub
        /// keeps only whether the mask is zero and reads no bits.
        /// </summary>
        public bool RegEvent(int dwMachineNumber, int EventMask)
        {
            if (Offline()) return false;
            Registered = EventMask != 0;
            return Answer(true);
        }

        public bool ReadRTLog(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.RealTimeBuffer.ForEach(_realTimeLog.Enqueue);
            _terminal.RealTimeBuffer.Clear();
            return Answer(true);
        }

        public bool GetRTLog(int dwMachineNumber)
        {
            if (Offline() || !Answer(_realTimeLog.Count > 0)) return false;
            _realTimeLog.Dequeue()(this);
            return true;
        }
        #endregion

        #region Device control
        public bool EnableDevice(int dwMachineNumber, bool bFlag)
        {
            if (Offline()) return false;
            _terminal.Enabled = bFlag;
            return Answer(true);
        }

        /// <summary>
        /// A real device reboots and drops the link on a restart; here the terminal only counts the
        /// restart and ends any enrollment, and this connection stays open.
        /// </summary>
        public bool RestartDevice(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.Restarts++;
            _terminal.EndEnroll();
            return Answer(true);
        }

        public bool RefreshData(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.Refreshes++;
            return Answer(true);
        }

        public bool StartEnroll(int UserID, int FingerID)
        {
            if (Offline() || !Answer(_terminal.Users.ContainsKey(UserID))) return false;
            _terminal.StartEnroll(UserID, FingerID);
            return true;
        }

        /// <summary>
        /// The real call puts the device back into waiting for identification; here it only ends an
        /// enrollment in progress, as CancelOperation does.
        /// </summary>
        public bool StartIdentify()
        {
            return CancelOperation();
        }

        public bool CancelOperation()
        {
            if (Offline()) return false;
            _terminal.EndEnroll();
            return Answer(true);
        }

        public bool Beep(int DelayMS)
        {
            if (Offline()) return false;
            _terminal.Sounds.Add("beep " + DelayMS);
            return Answer(true);
        }

        public bool PlayVoiceByIndex(int Index)
        {
            if (Offline()) return false;
            _terminal.Sounds.Add("voice " + Index);
            return Answer(true);
        }

        public bool ClearLCD()
        {
            if (Offline()) return false;
            _terminal.Lcd.Clear();
            return Answer(true);
        }

        public bool WriteLCD(int Row, int Col, string Text)
        {
            if (Offline()) return false;
            _terminal.Lcd[Row] = new string(' ', Col) + Text;
            return Answer(true);
        }

        public bool ACUnlock(int dwMachineNumber, int Delay)
        {
            if (Offline()) return false;
            _terminal.DoorUnlockDelay = Delay;
            return Answer(true);
        }

        public bool SetDeviceTime(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.ClockOffset = TimeSpan.Zero;
            return Answer(true);
        }

        public bool SetDeviceTime2(int dwMachineNumber, int dwYear, int dwMonth, int dwDay, int dwHour, int dwMinute, int dwSecond)
        {
            if (Offline()) return false;
            _terminal.ClockOffset = new DateTime(dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond) - DateTime.Now;
            return Answer(true);
        }
        #endregion

        #region Device information
        public bool GetDeviceStatus(int dwMachineNumber, int dwStatus, ref int dwValue)
        {
            if (Offline()) return false;
            IEnumerable<TerminalUser> users = _terminal.Users.Values;
            switch (dwStatus)
            {
                case 1: dwValue = users.Count(u => u.Privilege != 0); break;
                case 2: dwValue = users.Count(); break;
                case 3: dwValue = users.Sum(u => u.Templates.Count); break;
                case 6: dwValue = _terminal.Log.Count; break;
                default: return Answer(false);
            }
            return Answer(true);
        }

        public bool GetDeviceInfo(int dwMachineNumber, int dwInfo, ref int dwValue)
        {
            if (Offline()) return false;
            return Answer(_terminal.Settings.TryGetValue(dwInfo, out dwValue));
        }

        public bool GetFirmwareVersion(int dwMachineNumber, ref string strVersion)
        {
            if (Offline()) return false;
            strVersion = _terminal.FirmwareVersion;
            return Answer(true);
        }

        public bool GetProductCode(int dwMachineNumber, out string lpszProductCode)
        {
            lpszProductCode = string.Empty;
            if (Offline()) return false;
            lpszProductCode = _terminal.ProductCode;
            return Answer(true);
        }
        #endregion

        #region Users
        public bool SetStrCardNumber(string ACardNumber)
        {
            _pendingCard = ACardNumber;
            return true;
        }

        public bool GetStrCardNumber(out string ACardNumber)
        {
            ACardNumber = _lastCard;
            return true;
        }

        public bool SetUserInfo(int dwMachineNumber, int dwEnrollNumber, string Name, string Password, int Privilege, bool Enable)
        {
            if (Offline()) return false;
            TerminalUser user = User(dwEnrollNumber) ?? (_terminal.Users[dwEnrollNumber] = new TerminalUser());
            user.Name = Name;
            user.Password = Password;
            user.Privilege = Privilege;
            user.Enabled = Enable;
            user.Card = _pendingCard ?? user.Card;
            _pendingCard = null;
            return Answer(true);
        }

        public bool GetUserInfo(int dwMachineNumber, int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            if (Offline()) return false;
            TerminalUser user = User(dwEnrollNumber);
            if (!Answer(user != null)) return false;
            Name = user.Name;
            Password = user.Password;
            Privilege = user.Privilege;
            Enabled = user.Enabled;
            _lastCard = user.Card;
            return true;
        }

        public bool ReadAllUserID(int dwMachineNumber)
        {
            if (Offline()) return false;
            _userWalk = _terminal.Users.ToList().GetEnumerator();
            return Answer(true);
        }

        public bool GetAllUserInfo(int dwMachineNumber, ref int dwEnrollNumber, ref string Name, ref string Password, ref int Privilege, ref bool Enabled)
        {
            if (Offline() || !Answer(_userWalk != null && _userWalk.MoveNext())) return false;
            dwEnrollNumber = _userWalk.Current.Key;
            return GetUserInfo(dwMachineNumber, dwEnrollNumber, ref Name, ref Password, ref Privilege, ref Enabled);
        }

        public bool EnableUser(int dwMachineNumber, int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber, bool bFlag)
        {
            if (Offline()) return false;
            TerminalUser user = User(dwEnrollNumber);
            if (!Answer(user != null)) return false;
            user.Enabled = bFlag;
            return true;
        }

        public bool SetUserGroup(int dwMachineNumber, int dwEnrollNumber, int UserGrp)
        {
            if (Offline()) return false;
            TerminalUser user = User(dwEnrollNumber);
            if (!Answer(user != null)) return false;
            user.Group = UserGrp;
            return true;
        }

        // Backup number 0 to 9: that finger's template; 10: the password; 11: all templates; 12: the user.
        public bool DeleteEnrollData(int dwMachineNumber, int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            if (Offline()) return false;
            TerminalUser user = User(dwEnrollNumber);
            if (!Answer(user != null)) return false;
            switch (dwBackupNumber)
            {
                case 10: user.Password = string.Empty; return true;
                case 11: user.Templates.Clear(); return true;
                case 12: return _terminal.Users.Remove(dwEnrollNumber);
                default: return Answer(user.Templates.Remove(dwBackupNumber));
            }
        }

        public bool ClearAdministrators(int dwMachineNumber)
        {
            if (Offline()) return false;
            foreach (TerminalUser user in _terminal.Users.Values) user.Privilege = 0;
            return Answer(true);
        }

        public bool ClearKeeperData(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.Users.Clear();
            _terminal.Log.Clear();
            return Answer(true);
        }
        #endregion

        #region Templates
        /// <summary>
        /// The real call loads every template into the SDK's buffer; here nothing is read, and the
        /// template getters look at the terminal directly.
        /// </summary>
        public bool ReadAllTemplate(int dwMachineNumber)
        {
            return !Offline() && Answer(true);
        }

        public bool SetUserTmpExStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, int Flag, string TmpData)
        {
            if (Offline()) return false;
            TerminalUser user = User(Convert.ToInt32(dwEnrollNumber));
            if (!Answer(user != null)) return false;
            user.Templates[dwFingerIndex] = new Fingerprint { Flag = Flag, Template = TmpData };
            return true;
        }

        public bool GetUserTmpExStr(int dwMachineNumber, string dwEnrollNumber, int dwFingerIndex, out int Flag, out string TmpData, out int TmpLength)
        {
            Flag = 0;
            TmpData = string.Empty;
            TmpLength = 0;
            Fingerprint fingerprint = Template(Convert.ToInt32(dwEnrollNumber), dwFingerIndex);
            if (fingerprint == null) return false;
            Flag = fingerprint.Flag;
            TmpData = fingerprint.Template;
            TmpLength = TmpData.Length;
            return true;
        }

        public bool GetUserTmpStr(int dwMachineNumber, int dwEnrollNumber, int dwFingerIndex, ref string TmpData, ref int TmpLength)
        {
            int flag;
            return GetUserTmpExStr(dwMachineNumber, dwEnrollNumber.ToString(), dwFingerIndex, out flag, out TmpData, out TmpLength);
        }

        public bool GetEnrollDataStr(int dwMachineNumber, int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber, ref int Flag, ref string TmpData, ref int TmpLength)
        {
            return GetUserTmpExStr(dwMachineNumber, dwEnrollNumber.ToString(), dwBackupNumber, out Flag, out TmpData, out TmpLength);
        }
        #endregion

        #region Attendance log
        public bool ReadAllGLogData(int dwMachineNumber)
        {
            return ReadGeneralLogData(dwMachineNumber);
        }

        public bool ReadGeneralLogData(int dwMachineNumber)
        {
            if (Offline()) return false;
            _logWalk = _terminal.Log.ToList().GetEnumerator();
            return Answer(true);
        }

        public bool GetGeneralExtLogData(int dwMachineNumber, ref int dwEnrollNumber, ref int dwVerifyMode, ref int dwInOutMode, ref int dwYear, ref int dwMonth, ref int dwDay, ref int dwHour, ref int dwMinute, ref int dwSecond, ref int dwWorkCode, ref int dwReserved)
        {
            if (Offline() || !Answer(_logWalk != null && _logWalk.MoveNext())) return false;
            AttendanceRecord record = _logWalk.Current;
            dwEnrollNumber = record.EnrollNumber;
            dwVerifyMode = record.VerifyMethod;
            dwInOutMode = record.InOutState;
            dwYear = record.Time.Year;
            dwMonth = record.Time.Month;
            dwDay = record.Time.Day;
            dwHour = record.Time.Hour;
            dwMinute = record.Time.Minute;
            dwSecond = record.Time.Second;
            dwWorkCode = record.WorkCode;
            return true;
        }

        public bool ClearGLog(int dwMachineNumber)
        {
            if (Offline()) return false;
            _terminal.Log.Clear();
            return Answer(true);
        }

        // Deletes the records from sTime1 to sTime2 ("yyyy-MM-dd HH:mm:ss"), both included.
        public bool DeleteAttlogBetweenByTime(int dwMachineNumber, string sTime1, string sTime2)
        {
            if (Offline()) return false;
            DateTime from = DateTime.ParseExact(sTime1, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            DateTime to = DateTime.ParseExact(sTime2, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            _terminal.Log.RemoveAll(record => record.Time >= from && record.Time <= to);
            return Answer(true);
        }
        #endregion

        #region Access time zones
        public bool SetTZInfo(int dwMachineNumber, int TZIndex, string TZ)
        {
            if (Offline()) return false;
            _terminal.TimeZones[TZIndex] = TZ;
            return Answer(true);
        }

        public bool SetUserTZStr(int dwMachineNumber, int dwEnrollNumber, string TZs)
        {
            if (Offline()) return false;
            _terminal.UserTimeZones[dwEnrollNumber] = TZs;
            return Answer(true);
        }

        public bool SetGroupTZStr(int dwMachineNumber, int GroupIndex, string TZs)
        {
            if (Offline()) return false;
            _terminal.GroupTimeZones[GroupIndex] = TZs;
            return Answer(true);
        }
        #endregion

        #region Real-time events, raised by the terminal
        internal void RaiseVerify(int userId)
        {
            if (OnVerify != null) OnVerify(userId);
        }

        internal void RaiseAttTransactionEx(AttendanceRecord r)
        {
            if (OnAttTransactionEx != null) OnAttTransactionEx(r.EnrollNumber.ToString(), 0, r.InOutState, r.VerifyMethod, r.Time.Year, r.Time.Month, r.Time.Day, r.Time.Hour, r.Time.Minute, r.Time.Second, r.WorkCode);
        }

        internal void RaiseFingerFeature(int score)
        {
            if (OnFingerFeature != null) OnFingerFeature(score);
        }

        internal void RaiseEnrollFinger(int enrollNumber, int fingerIndex, int actionResult, int templateLength)
        {
            if (OnEnrollFinger != null) OnEnrollFinger(enrollNumber, fingerIndex, actionResult, templateLength);
        }

        internal void RaiseHIDNum(int cardNumber)
        {
            if (OnHIDNum != null) OnHIDNum(cardNumber);
        }
        #endregion

        private bool Offline()
        {
            if (_terminal != null && _terminal.LinkDrops()) Disconnect();
            if (_terminal != null) return false;
            _lastError = NotConnected;
            return true;
        }

        private bool Answer(bool found)
        {
            _lastError = found ? 1 : 0;
            return found;
        }

        private TerminalUser User(int enrollNumber)
        {
            TerminalUser user;
            _terminal.Users.TryGetValue(enrollNumber, out user);
            return user;
        }

        private Fingerprint Template(int enrollNumber, int fingerIndex)
        {
            if (Offline()) return null;
            TerminalUser user = User(enrollNumber);
            Fingerprint fingerprint = null;
            if (user != null) user.Templates.TryGetValue(fingerIndex, out fingerprint);
            Answer(fingerprint != null);
            return fingerprint;
        }
    }
}
