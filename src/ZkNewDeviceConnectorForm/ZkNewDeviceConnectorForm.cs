/*
 * Connects a networked biometric terminal, driven through the zkemkeeper CZKEM SDK object, to the
 * DeviceConnection base class. SDK callbacks become the base class's verify, enroll, card and
 * error events, and SDK calls are wrapped for users, templates, logs, time and access schedules.
 * ConnectEthernet opens the TCP link, attaches the axCZKEM1 handlers, registers for device events
 * and drains buffered real-time records. Disconnect removes the same handlers, so the two must
 * stay paired, and the _isReleasingMoviments flag is shared between the drain and the attendance
 * handlers. Most operations catch SDK exceptions, store a LastError code and its text, raise
 * ErrorConnectingDevice and return a failure value instead of throwing.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using DeviceConnections;
using System.Threading;

namespace ZkNewDeviceConnectorForm
{
    public partial class ZkNewDeviceConnectorForm : DeviceConnection
    {
        /// <summary>
        /// Set only while ReleaseMovimentsOnBuffer drains the real-time log. All four attendance
        /// handlers return at once while it is true, so buffered records read during the drain
        /// never reach UserVerify.
        /// </summary>
        private bool _isReleasingMoviments;
        #region Atributs
        /// <summary>
        /// One SDK object per connector instance. Every device call goes through it, passing
        /// _machineNumber wherever the SDK asks for a machine number, and ConnectEthernet attaches
        /// its handlers to this object's events.
        /// </summary>
        public zkemkeeper.CZKEM axCZKEM1 = new zkemkeeper.CZKEM();
        #endregion
        #region Constructors
        /// <summary>
        /// Hands all connection settings to the base class, then fixes this connector's device and
        /// time-track types. It starts with the drain flag cleared, sets the base buffer timer
        /// interval to 30000 and gives the base relation table an empty Hashtable.
        /// </summary>
        public ZkNewDeviceConnectorForm(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, bool timeDevice, bool accessDevice, bool isAdms, string serialNumber, bool deleteMovimentsAfterImport)
            : base(idDevice, name, location, password, ip, port, enable, machineNumber, timeDevice, accessDevice, isAdms, serialNumber, deleteMovimentsAfterImport)
        {
            _isReleasingMoviments = false;
            _deviceType = DevicesType.ZKNewDeviceConnector;
            _timeTrackDeviceType = TimeTrackDevicesType.ZKNewTimeTrackConnector;
            _timerBufferInterval = 30000;
            _kspIdDevRelations = new Hashtable();
        }
        #endregion
        #region Zk Form events

        void axCZKEM1_OnFinger()
        {

        }
        /// <summary>
        /// The SDK reports a failed match as user ID -1, and only that case raises UserNotVerify.
        /// It is stamped with the PC's current time because the callback carries no time;
        /// successful matches are reported through the attendance handlers instead.
        /// </summary>
        void axCZKEM1_OnVerify(int iUserID)
        {
            if (iUserID == -1)
            {
                DateTime when = DateTime.Now;

                // The event carries only device identity and the moment of the failure, not the
                // user, since no user was matched.
                UserNotVerify(this, new DeviceConnNotVerifyEventArgs(_idDevice, _name, _ip, when));

            }
        }
        /// <summary>
        /// Builds the record time from the six fields the device sends and forwards enroll number,
        /// verify method and attendance state to UserVerify. This callback carries no work code, so
        /// "0" is sent in its place, with fixed "-1" and -1 values for the remaining event fields.
        /// </summary>
        void axCZKEM1_OnAttTransaction(int EnrollNumber, int IsInValid, int AttState, int VerifyMethod, int Year, int Month, int Day, int Hour, int Minute, int Second)
        {
            if (_isReleasingMoviments) return;
            DateTime logData = new DateTime(Year, Month, Day, Hour, Minute, Second);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, EnrollNumber, VerifyMethod, logData, AttState, "0", "-1", -1, -1));
        }
        /// <summary>
        /// The extended callback delivers the enroll number as a string, which is parsed to int. If
        /// parsing throws (e.g. "A12", or a value beyond int range) it stays -1 so the event is
        /// still raised, and a null string converts to 0. The work code is passed on as text, e.g.
        /// 5 becomes "5".
        /// </summary>
        void axCZKEM1_OnAttTransactionEx(string sEnrollNumber, int iIsInValid, int iAttState, int iVerifyMethod, int iYear, int iMonth, int iDay, int iHour, int iMinute, int iSecond, int iWorkCode)
        {
            if (_isReleasingMoviments) return;
            int enrollNumber = -1;
            try
            {
                enrollNumber = Convert.ToInt32(sEnrollNumber);
            }
            catch
            {
            }
            DateTime logData = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, enrollNumber, iVerifyMethod, logData, iAttState, iWorkCode.ToString(), "-1", -1, -1));
        }
        /// <summary>
        /// Forwards the quality score the SDK reports for a finger placed on the sensor as a
        /// FingerOnDevice event.
        /// </summary>
        void axCZKEM1_OnFingerFeature(int iScore)
        {
            FingerOnDevice(this, new FingerEventArgs(_idDevice, _name, _ip, iScore));
        }
        /// <summary>
        /// Turns the SDK enrollment result code into a Portuguese status text: 0 is success, 4
        /// inconsistent prints, 5 a repeated fingerprint and 6 cancelled on the device. Any other
        /// code gets the generic text. The raw code is also passed in the event, so listeners can
        /// branch on the number rather than on the message.
        /// </summary>
        void axCZKEM1_OnEnrollFinger(int iEnrollNumber, int iFingerIndex, int iActionResult, int iTemplateLength)
        {
            string message = string.Empty;

            switch (iActionResult)
            {
                case 0:
                    message = "Impressão digital adicionada com sucesso!";
                    break;

                case 4:
                    message = "Impressões digitais incoerentes!";
                    break;

                case 5:
                    message = "Impressão digital repetida!";
                    break;

                case 6:
                    message = "Operação cancelada no dispositivo.";
                    break;
                default:
                    message = "Impossível identificar resultado -- " + message; break;
            }

            EnrollFingerDevice(this, new EnrollFingerEventArgs(_idDevice, _name, _ip, iEnrollNumber, iFingerIndex, iTemplateLength, message, DateTime.Now, iActionResult, string.Empty));
        }
        void axCZKEM1_OnDeleteTemplate(int iEnrollNumber, int iFingerIndex)
        {
        }
        void axCZKEM1_OnNewUser(int iEnrollNumber)
        {
        }
        /// <summary>
        /// The SDK hands over the card number as a signed int. The unchecked cast keeps the same 32
        /// bits as uint, so a card read as -1 is reported as 4294967295 while 123 stays 123.
        /// </summary>
        void axCZKEM1_OnHIDNum(int iCardNumber)
        {
            RFIDCardVerify(this, new RFIDCardVerifyEventArgs(_idDevice, _name, _ip, unchecked((uint)iCardNumber)));
        }
        void axCZKEM1_OnAlarm(int iAlarmType, int iEnrollNumber, int iVerified)
        {
        }
        void axCZKEM1_OnDoor(int iEventType)
        {

        }
        void axCZKEM1_OnEmptyCard(int iActionResult)
        {
        }
        void axCZKEM1_OnWriteCard(int iEnrollNumber, int iActionResult, int iLength)
        {
        }

        #endregion

        #region Ctrl Bio events

        /// <summary>
        /// The CtrlBioComm handlers take the ActiveX wrapper's event-argument objects and mirror
        /// the axCZKEM1 handlers above, raising the same base events from the fields of e.
        /// </summary>
        public void CtrlBioComm_OnAlarm(object sender, Axzkemkeeper._IZKEMEvents_OnAlarmEvent e)
        {
        }
        /// <summary>
        /// Same as axCZKEM1_OnAttTransaction, including the early return during the buffer drain,
        /// but it sends "-1" as the work code.
        /// </summary>
        public void CtrlBioComm_OnAttTransaction(object sender, Axzkemkeeper._IZKEMEvents_OnAttTransactionEvent e)
        {
            if (_isReleasingMoviments) return;
            DateTime logData = new DateTime(e.year, e.month, e.day, e.hour, e.minute, e.second);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, e.enrollNumber, e.verifyMethod, logData, e.attState, "-1", "-1", -1, -1));
        }
        /// <summary>
        /// Passes the work code through as text, while the enroll number string is converted
        /// directly with Convert.ToInt32.
        /// </summary>
        public void CtrlBioComm_OnAttTransactionEx(object sender, Axzkemkeeper._IZKEMEvents_OnAttTransactionExEvent e)
        {
            if (_isReleasingMoviments) return;
            DateTime logData = new DateTime(e.year, e.month, e.day, e.hour, e.minute, e.second);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, Convert.ToInt32(e.enrollNumber), e.verifyMethod, logData, e.attState, e.workCode.ToString(), "-1", -1, -1));
        }
        /// <summary>
        /// Raises ConnectedDevice before setting _connected, so listeners running inside that event
        /// still see the previous state.
        /// </summary>
        public void CtrlBioComm_OnConnected(object sender, EventArgs e)
        {
            ConnectedDevice(sender, _idDevice);
            _connected = true;
        }
        public void CtrlBioComm_OnDeleteTemplate(object sender, Axzkemkeeper._IZKEMEvents_OnDeleteTemplateEvent e)
        {
        }
        /// <summary>
        /// Mirrors the connected handler: the event fires first and _connected is cleared
        /// afterwards.
        /// </summary>
        public void CtrlBioComm_OnDisConnected(object sender, EventArgs e)
        {
            DisconnectedDevice(sender, _idDevice);
            _connected = false;
        }
        public void CtrlBioComm_OnDoor(object sender, Axzkemkeeper._IZKEMEvents_OnDoorEvent e)
        {
        }
        public void CtrlBioComm_OnEMData(object sender, Axzkemkeeper._IZKEMEvents_OnEMDataEvent e)
        {
        }
        public void CtrlBioComm_OnEmptyCard(object sender, Axzkemkeeper._IZKEMEvents_OnEmptyCardEvent e)
        {
        }
        /// <summary>
        /// Uses the same result-code mapping as axCZKEM1_OnEnrollFinger, so the two switches have
        /// to be kept in step when codes change.
        /// </summary>
        public void CtrlBioComm_OnEnrollFinger(object sender, Axzkemkeeper._IZKEMEvents_OnEnrollFingerEvent e)
        {
            string message = string.Empty;

            switch (e.actionResult)
            {
                case 0:
                    message = "Impressão digital adicionada com sucesso!";
                    break;

                case 4:
                    message = "Impressões digitais incoerentes!";
                    break;

                case 5:
                    message = "Impressão digital repetida!";
                    break;

                case 6:
                    message = "Operação cancelada no dispositivo.";
                    break;
                default:
                    message = "Impossível identificar resultado -- " + message; break;
            }
            EnrollFingerDevice(this, new EnrollFingerEventArgs(_idDevice, _name, _ip, e.enrollNumber, e.fingerIndex, e.templateLength, message, DateTime.Now, e.actionResult,string.Empty));
        }
        public void CtrlBioComm_OnFinger(object sender, EventArgs e)
        {
        }
        public void CtrlBioComm_OnFingerFeature(object sender, Axzkemkeeper._IZKEMEvents_OnFingerFeatureEvent e)
        {
            FingerOnDevice(this, new FingerEventArgs(_idDevice, _name, _ip, e.score));
        }
        /// <summary>
        /// Same signed-to-unsigned reinterpretation of the card number as axCZKEM1_OnHIDNum.
        /// </summary>
        public void CtrlBioComm_OnHIDNum(object sender, Axzkemkeeper._IZKEMEvents_OnHIDNumEvent e)
        {
            RFIDCardVerify(this, new RFIDCardVerifyEventArgs(_idDevice, _name, _ip, unchecked((uint)e.cardNumber)));
        }
        public void CtrlBioComm_OnKeyPress(object sender, Axzkemkeeper._IZKEMEvents_OnKeyPressEvent e)
        {
        }
        public void CtrlBioComm_OnNewUser(object sender, Axzkemkeeper._IZKEMEvents_OnNewUserEvent e)
        {
        }
        /// <summary>
        /// Same -1 rule as axCZKEM1_OnVerify; any other user ID raises nothing.
        /// </summary>
        public void CtrlBioComm_OnVerify(object sender, Axzkemkeeper._IZKEMEvents_OnVerifyEvent e)
        {
            if (e.userID == -1)
            {
                DateTime when = DateTime.Now;

                UserNotVerify(this, new DeviceConnNotVerifyEventArgs(_idDevice, _name, _ip, when));

            }
        }
        public void CtrlBioComm_OnWriteCard(object sender, Axzkemkeeper._IZKEMEvents_OnWriteCardEvent e)
        {
        }
        #endregion

        #region Normal Class Functions

        /// <summary>
        /// Probes the link by asking the device to load its real-time log, and a true return counts
        /// as connected. Any exception is only written to the console and reported as false,
        /// without setting _lastError or raising ErrorConnectingDevice. Buffered records are left
        /// unread.
        /// </summary>
        public override bool CheckConnection()
        {
            bool result = false;
            try
            {

                if (axCZKEM1.ReadRTLog(_machineNumber))
                {
                    result = true;
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }

            return result;
        }
        /// <summary>
        /// Opens the TCP link first and only on success attaches the six axCZKEM1 handlers, so a
        /// failed connect attaches nothing. Each successful call adds the handlers again. It
        /// therefore has to follow a Disconnect, as the reconnect paths in GetGeneralLogData and
        /// BuildAllUserInfoTable do, or each event would reach its handler twice.
        /// </summary>
        public override bool ConnectEthernet()
        {
            bool connection = ConnectEthernetWithoutRelease();
            if (connection)
            {
                axCZKEM1.OnVerify += axCZKEM1_OnVerify;
                axCZKEM1.OnAttTransaction += axCZKEM1_OnAttTransaction;
                axCZKEM1.OnAttTransactionEx += axCZKEM1_OnAttTransactionEx;
                axCZKEM1.OnFingerFeature += axCZKEM1_OnFingerFeature;
                axCZKEM1.OnEnrollFinger += axCZKEM1_OnEnrollFinger;
                axCZKEM1.OnHIDNum += axCZKEM1_OnHIDNum;
                // RegEvent comes after the handlers are attached and ReleaseMovimentsOnBuffer
                // comes last. Records held on the device are therefore drained with the flag set
                // rather than reported as live transactions. The return value reflects only the
                // connection, not the drain.
                axCZKEM1.RegEvent(_machineNumber, 65535);
                ReleaseMovimentsOnBuffer();
            }
            return connection;
        }
        /// <summary>
        /// Detaches exactly the handlers ConnectEthernet attached, then closes the SDK link. Only
        /// an exception counts as failure: it sets ErrorGeneralConnection, raises
        /// ErrorConnectingDevice and leaves _connected unchanged.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                axCZKEM1.OnVerify -= axCZKEM1_OnVerify;
                axCZKEM1.OnAttTransaction -= axCZKEM1_OnAttTransaction;
                axCZKEM1.OnAttTransactionEx -= axCZKEM1_OnAttTransactionEx;
                axCZKEM1.OnFingerFeature -= axCZKEM1_OnFingerFeature;
                axCZKEM1.OnEnrollFinger -= axCZKEM1_OnEnrollFinger;
                axCZKEM1.OnHIDNum -= axCZKEM1_OnHIDNum;
                axCZKEM1.Disconnect();
                _connected = false;
                return true;
            }
            catch
            {
                _lastError = LastError.ErrorGeneralConnection;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Like CheckConnection, but after ReadRTLog succeeds it keeps calling GetRTLog until the
        /// device reports no more entries, emptying the real-time buffer. The work happens in the
        /// loop condition, so the body is empty. ReleaseMovimentsOnBuffer relies on this.
        /// </summary>
        public bool CheckConnect()
        {
            bool result = false;
            try
            {
                if (axCZKEM1.ReadRTLog(_machineNumber))
                {
                    do
                    {
                    }
                    while (axCZKEM1.GetRTLog(_machineNumber));
                    result = true;
                }
            }
            catch (Exception err)
            {
                Console.WriteLine(err.Message);
            }

            return result;
        }
        /// <summary>
        /// Serial connections are not offered by this connector. The thrown exception only routes
        /// control into the catch, which records ErrorNotSupportedOnCOMMode, raises
        /// ErrorConnectingDevice and returns false.
        /// </summary>
        public override bool ConnectCOM()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Most wrappers below share this catch: store a specific LastError, derive its text with
        /// GetStringFromLastError, raise ErrorConnectingDevice with the current time, and return a
        /// failure value. A false result from the SDK itself is returned as is, without setting an
        /// error or raising the event.
        /// </summary>
        public override bool EnableDevice(bool enable)
        {
            try
            {
                return axCZKEM1.EnableDevice(_machineNumber, enable);
            }
            catch
            {
                _lastError = LastError.ErrorEnablingDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Asks the device to reboot; the connection is not reopened here.
        /// </summary>
        public override bool Restart()
        {
            try
            {
                return axCZKEM1.RestartDevice(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorRestartingDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Removes the administrator entries on the device; failures map to
        /// ErrorClearingAdministrators.
        /// </summary>
        public override bool ClearAdministrators()
        {
            try
            {
                return axCZKEM1.ClearAdministrators(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearingAdministrators;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// With byPeriod, the two bounds are sent as invariant-culture "yyyy-MM-dd HH:mm:ss" text
        /// so the PC's culture cannot change separators or digits. Without it, startDate and
        /// endDate are ignored and the whole attendance log is cleared.
        /// </summary>
        public override bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                if (byPeriod)
                {
                    return axCZKEM1.DeleteAttlogBetweenByTime(_machineNumber, startDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), endDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                }
                return axCZKEM1.ClearGLog(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearingLog;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Wipes the device's stored data in one SDK call; failures map to ErrorClearingAllData.
        /// </summary>
        public override bool ClearAllData()
        {
            try
            {
                return axCZKEM1.ClearKeeperData(_machineNumber);
            }
            catch
            {
                _lastError = LastError.ErrorClearingAllData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Offsets outside -12..12 fall back to SetDeviceTime, which lets the SDK set the device
        /// clock without an explicit time. Otherwise the PC's local time is shifted by the
        /// requested offset minus the server's base offset in whole hours. A server at UTC+0 asked
        /// for -3 sends local time minus 3 hours, and a server at UTC-3 asked for -3 sends it
        /// unchanged.
        /// </summary>
        public override bool SetDeviceTime(int timeZoneGMT)
        {
            try
            {
                if (timeZoneGMT > 12 || timeZoneGMT < -12)
                {
                    return axCZKEM1.SetDeviceTime(_machineNumber);
                }
                else
                {
                    TimeZoneInfo serverTZ = TimeZoneInfo.Local;

                    // Only the Hours part of this offset is used later, so a UTC+5:30 server
                    // counts as 5.
                    TimeSpan serverUtcOffset = serverTZ.BaseUtcOffset;
                    DateTime date = DateTime.Now;
                    // Rebuilds the time field by field from DateTime.Now, dropping the sub-second
                    // part before the hour shift.
                    DateTime dateTime = new DateTime(date.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    dateTime = dateTime.AddHours((timeZoneGMT - serverUtcOffset.Hours));
                    // The shifted value is sent as separate year to second numbers, so AddHours
                    // carrying across midnight or a month end is already resolved here.
                    return axCZKEM1.SetDeviceTime2(_machineNumber, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
                }

            }
            catch
            {
                _lastError = LastError.ErrorSetDeviceTime;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

        }
        /// <summary>
        /// Cancels the operation currently running on the device, such as an enrollment started by
        /// StartEnroll.
        /// </summary>
        public override bool CancelOperation()
        {
            try
            {
                return axCZKEM1.CancelOperation();
            }
            catch
            {
                _lastError = LastError.ErrorCancelOperation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Switches the device into identification mode; failures map to ErrorStartIdentifyMode.
        /// </summary>
        public override bool StartIdentifyMode()
        {
            try
            {
                return axCZKEM1.StartIdentify();
            }
            catch
            {
                _lastError = LastError.ErrorStartIdentifyMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Only starts enrollment of fingerID for userId. The outcome arrives later through the
        /// OnEnrollFinger handler as an EnrollFingerDevice event.
        /// </summary>
        public override bool StartEnroll(int userId, int fingerID)
        {
            try
            {
                return axCZKEM1.StartEnroll(userId, fingerID);
            }
            catch
            {
                _lastError = LastError.ErrorStartEnroll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// All SetEnrollData overloads go through PerformSetEnrollData; this one supplies an empty
        /// byte array for the template bytes.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword)
        {
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, new byte[]{} );
        }
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, templateBytes);
        }
        /// <summary>
        /// Face templates are not written by this connector; the call only reports
        /// ErrorNotSupportedOnCOMMode and returns false.
        /// </summary>
        public override bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Without an access flag, this overload passes hasAccess as true. The eight-argument
        /// overload passes its own flag, and its group argument is not forwarded.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber)
        {
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, true);
        }
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group)
        {
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, hasAccess);
        }
        /// <summary>
        /// Returns a table in the base class's user layout holding at most one row. An enroll
        /// number the device does not know yields the empty table, while an exception yields null.
        /// Finger positions 0 through 9 are probed and only those that return data are added, so a
        /// user with two enrolled fingers gets two finger rows.
        /// </summary>
        public override DataTable GetUserInfo(int dwEnrollNumber)
        {
            DataTable userTable;
            try
            {
                userTable = base.GenerateUserInformationTable();
                string dwName = string.Empty;
                string dwPassword = string.Empty;
                int iPrivilege = -1;
                bool bEnabled = false;
                string cardNumber = string.Empty;
                if (axCZKEM1.GetUserInfo(_machineNumber, dwEnrollNumber, ref dwName, ref dwPassword, ref iPrivilege, ref bEnabled))
                {
                    DataTable fingerList = base.GenerateFingerTable();
                    string dwTmpData = string.Empty;
                    int dwTmpLen = -1;
                    for (int iFingerIndex = 0; iFingerIndex < 10; iFingerIndex++)
                    {
                        if (axCZKEM1.GetUserTmpStr(_machineNumber, dwEnrollNumber, iFingerIndex, ref dwTmpData, ref dwTmpLen))
                            fingerList.Rows.Add(new object[] { iFingerIndex, dwTmpData, dwTmpLen });
                    }
                    // The card getter takes no user number and is called right after GetUserInfo
                    // for this enroll number.
                    axCZKEM1.GetStrCardNumber(out cardNumber);
                    // Values are positional and must follow the column order of
                    // GenerateUserInformationTable: id as text, name, password, privilege, enabled
                    // flag, card, finger table, then fixed true, 0 and two empty tables.
                    userTable.Rows.Add(new object[] { dwEnrollNumber.ToString(), dwName, dwPassword, iPrivilege, bEnabled, cardNumber, fingerList, true, 0, new DataTable(), new DataTable() });
                }

            }
            catch
            {
                _lastError = LastError.ErrorReadingUserInformation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                userTable = null;
            }
            return userTable;
        }
        /// <summary>
        /// Same as the three-flag overload with fingerprints requested.
        /// </summary>
        public override DataTable GetAllUserInfo()
        {
            return BuildAllUserInfoTable(true);
        }

        /// <summary>
        /// Only getFingerPrints changes the result; face and palm data are not read, and the two
        /// trailing tables in each row stay empty.
        /// </summary>
        public override DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            return BuildAllUserInfoTable(getFingerPrints);
        }
        /// <summary>
        /// number starts at -1 and the SDK's boolean result is not checked, so whatever number
        /// holds after the call is returned. An exception also gives -1.
        /// </summary>
        public override int GetDeviceInfo(int dwInfo)
        {
            try
            {
                int number = -1;
                axCZKEM1.GetDeviceInfo(_machineNumber, dwInfo, ref number);
                return number;
            }
            catch
            {
                _lastError = LastError.ErrorGetDeviceInformation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return -1;
            }
        }
        /// <summary>
        /// Returns the firmware text the SDK writes into version, or an empty string after an
        /// exception.
        /// </summary>
        public override string FirmwareVersion()
        {
            try
            {
                string version = string.Empty;
                axCZKEM1.GetFirmwareVersion(_machineNumber, ref version);
                return version;
            }
            catch
            {
                _lastError = LastError.ErrorGetFirmware;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }
        /// <summary>
        /// Same pattern as FirmwareVersion, using an out argument.
        /// </summary>
        public override string ProductCode()
        {
            try
            {
                string name = string.Empty;

                axCZKEM1.GetProductCode(_machineNumber,out name);
                return name;
            }
            catch
            {
                _lastError = LastError.ErrorGetProductCode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }
        /// <summary>
        /// Sounds the device buzzer for delayMS as the SDK interprets it.
        /// </summary>
        public override bool Beep(int delayMS)
        {
            try
            {
                return axCZKEM1.Beep(delayMS);
            }
            catch
            {
                _lastError = LastError.ErrorBeeping;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Plays the device's stored voice prompt at index.
        /// </summary>
        public override bool PlaySound(int index)
        {
            try
            {
                return axCZKEM1.PlayVoiceByIndex(index);
            }
            catch
            {
                _lastError = LastError.ErrorPlayBackSound;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

        }
        public override bool ClearLCD()
        {
            try
            {
                return axCZKEM1.ClearLCD();
            }
            catch
            {
                _lastError = LastError.ErrorClearLCD;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Writes text at the given LCD row and column; ClearLCD empties the display first if
        /// needed.
        /// </summary>
        public override bool WriteToLCD(int row, int col, string text)
        {
            try
            {
                return axCZKEM1.WriteLCD(row, col, text);
            }
            catch
            {
                _lastError = LastError.ErrorWriteOnLCD;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// num starts at -1 and the same variable is returned from the catch, so a failure reads as
        /// -1 unless the SDK wrote a value before throwing.
        /// </summary>
        public override int GetDeviceStatus(int dwInfo)
        {
            int num = -1;
            try
            {
                axCZKEM1.GetDeviceStatus(_machineNumber, dwInfo, ref num);
                return num;
            }
            catch
            {
                _lastError = LastError.ErrorGetDeviceStatus;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return num;
            }
        }
        /// <summary>
        /// Loads the attendance log into the SDK buffer. If that read fails, it disconnects, waits
        /// two seconds, reconnects through ConnectEthernet (which also drains the real-time
        /// buffer), waits again and retries once. Records are then pulled one at a time while
        /// GetLastError reports a positive code. A successful GetGeneralExtLogData adds a row, and
        /// the code is read again after every attempt.
        /// </summary>
        public override DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                int idwErrorCode = -1;
                DataTable gLogTable = base.GenerateGeneralLogTable();
                // ReadAllGLogData's result is not checked; only ReadGeneralLogData's result
                // decides whether the reconnect and retry run.
                axCZKEM1.ReadAllGLogData(_machineNumber);
                bool sucesso = axCZKEM1.ReadGeneralLogData(_machineNumber);
                // If the retry also fails, the method returns the empty table rather than null;
                // null comes only from an exception.
                if (!sucesso)
                {
                    Disconnect();
                    Thread.Sleep(2000);
                    ConnectEthernet();
                    Thread.Sleep(2000);
                    axCZKEM1.ReadAllGLogData(_machineNumber);
                    sucesso = axCZKEM1.ReadGeneralLogData(_machineNumber);
                }

                if (sucesso)
                {
                    // This first read primes the loop: a code of zero or below right after loading
                    // means no records are processed.
                    axCZKEM1.GetLastError(ref idwErrorCode);
                    while (idwErrorCode > 0)
                    {
                        int dwEnrollNumber = -1;
                        int dwVerifyMode = -1;
                        int iInOutMode = -1;
                        int iYear = -1;
                        int iMonth = -1;
                        int iDay = -1;
                        int iHour = -1;
                        int iMinute = -1;
                        int iSecond = -1;
                        int dwWorkcode = -1;
                        int temperature = -1;

                        // Reads one record including work code and temperature. When it returns
                        // false no row is added, but the error code is still refreshed below so
                        // the loop can end.
                        if (axCZKEM1.GetGeneralExtLogData(_machineNumber, ref dwEnrollNumber, ref dwVerifyMode, ref iInOutMode, ref iYear, ref iMonth, ref iDay, ref iHour, ref iMinute, ref iSecond, ref dwWorkcode, ref temperature))
                        {
                            // A date the device sends that DateTime cannot represent (e.g. month 0
                            // or day 31 in February) is kept as DateTime.MinValue, so the record
                            // is still listed instead of aborting the whole read.
                            DateTime date = DateTime.MinValue;
                            try
                            {
                                date = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);
                            }
                            catch (Exception)
                            {

                            }
                            // Row values follow GenerateGeneralLogTable's column order: enroll
                            // number as text, verify mode, in/out state, work code, time, then
                            // fixed "-1" and -1.
                            gLogTable.Rows.Add(dwEnrollNumber.ToString(), dwVerifyMode, iInOutMode, dwWorkcode, date, "-1", -1);

                        }
                        axCZKEM1.GetLastError(ref idwErrorCode);
                    }

                }
                // In this class StartRealTimeReads returns true without contacting the device.
                StartRealTimeReads();
                return gLogTable;
            }
            catch
            {
                _lastError = LastError.ErrorGetGeneralLog;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }
        /// <summary>
        /// _machineNumber is passed for both machine arguments of the SDK call, and dwBackupNumber
        /// is passed through unchanged.
        /// </summary>
        public override bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber)
        {
            try
            {
                return axCZKEM1.DeleteEnrollData(_machineNumber, dwEnrollnumber, _machineNumber, dwBackupNumber);
            }
            catch
            {
                _lastError = LastError.ErrorDeletingEnroll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Without an exception it adds exactly one row to the table after the SDK call, whether or
        /// not data was found. The row holds whatever flag, text and length the call left in its
        /// ref arguments; null comes only from an exception.
        /// </summary>
        public override DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            try
            {
                DataTable enrolls = base.GenerateFingerStrTable();
                int iFlag = -1;
                string sUserID = string.Empty;
                int iLength = -1;
                axCZKEM1.GetEnrollDataStr(_machineNumber, dwEnrollNumber, dwEMachineNumber, dwBackupNumber, ref iFlag, ref sUserID, ref iLength);
                enrolls.Rows.Add(new object[] { iFlag, sUserID, iLength });
                return enrolls;
            }
            catch
            {
                _lastError = LastError.ErrorGetEnrollData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Only the card number is sent, as decimal text; index is not passed to the SDK. The
        /// method returns nothing, so callers learn of a failure only through ErrorConnectingDevice
        /// or _lastError.
        /// </summary>
        public override void SetCardNumber(int index, uint cardNumber)
        {
            try
            {
                axCZKEM1.SetStrCardNumber(cardNumber.ToString());
            }
            catch
            {
                _lastError = LastError.ErrorSetCardNumber;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
        }

        /// <summary>
        /// Unlike the other wrappers, an exception here returns false without recording an error or
        /// raising ErrorConnectingDevice.
        /// </summary>
        public override bool RefreshData()
        {
            try
            {
                return axCZKEM1.RefreshData(_machineNumber);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Raises the flag, drains the real-time buffer through CheckConnect and clears the flag
        /// again. The catch also clears it, so an exception cannot leave the attendance handlers
        /// muted.
        /// </summary>
        public override bool ReleaseMovimentsOnBuffer()
        {
            try
            {
                _isReleasingMoviments = true;
                // CheckConnect catches its own exceptions, so its true or false becomes the result
                // here.
                var connect=CheckConnect();
                _isReleasingMoviments = false;
                return connect;
            }
            catch (Exception)
            {
                _isReleasingMoviments = false;
                _lastError = LastError.ErrorGeneralConnection;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Real-time reads need no separate start or stop here; both methods report success. Events
        /// flow as long as the handlers attached by ConnectEthernet are in place.
        /// </summary>
        public override bool StartRealTimeReads()
        {
            return true;
        }

        public override bool StopRealTimeReads()
        {
            return true;
        }

        /// <summary>
        /// This connector keeps no per-ID entries to remove; the call only reports
        /// ErrorNotSupportedOnCOMMode.
        /// </summary>
        public override bool RemoveIDFromHashTable(string key)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Asks the device to release its lock for delay. doorNumber is not passed to the SDK.
        /// </summary>
        public override bool UnlockDoor(int delay, int doorNumber)
        {

            try
            {
                return axCZKEM1.ACUnlock(_machineNumber, delay);
            }
            catch
            {
                _lastError = LastError.ErrorUnlockDoor;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Each schedule ID n takes three consecutive device time-zone slots starting at 3n-2, the
        /// same layout SetTZInfo writes. IDs 1 and 2 expand to 1, 2, 3, 4, 5, 6, which the base
        /// GetZKListFormatedString turns into the device's string form. The conversion runs before
        /// the try block, so a non-numeric entry throws out of the method.
        /// </summary>
        public override bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds)
        {

            ArrayList lstTZ = new ArrayList();
            for (int i = 0; i < timeZoneIds.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // For ID 4 this adds 10, 11 and 12.
                    lstTZ.Add(Convert.ToInt32(timeZoneIds[i]) * 3 - 2 + j);
                }
            }

            try
            {
                if (!axCZKEM1.SetUserTZStr(_machineNumber, enrollNumber, base.GetZKListFormatedString(lstTZ))) return false;
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
            return true;
        }

        /// <summary>
        /// The machine number is passed twice with backup number 0. A failure records the same
        /// ErrorSettingUserTimeZone code the schedule methods use.
        /// </summary>
        public override bool EnableUser(int enrollNumber, bool enable)
        {
            try
            {

                return axCZKEM1.EnableUser(_machineNumber, enrollNumber, _machineNumber, 0, enable);
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

        }
        /// <summary>
        /// idGroup is not sent; only the numeric userGroup reaches the device.
        /// </summary>
        public override bool SetUserGroup(int enrollNumber, string idGroup, int userGroup)
        {
            try
            {
                return axCZKEM1.SetUserGroup(_machineNumber, enrollNumber, userGroup);
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Same ID-to-slot expansion as SetUserTZ, e.g. ID 3 becomes 7, 8, 9, applied to a group
        /// instead of a user.
        /// </summary>
        public override bool SetGroupTZ(int groupId, ArrayList timeZoneIds)
        {
            // Tempo da tabela do grupo
            ArrayList lstTZ = new ArrayList();
            for (int i = 0; i < timeZoneIds.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    lstTZ.Add(Convert.ToInt32(timeZoneIds[i]) * 3 - 2 + j);
                }
            }

            try
            {

                return axCZKEM1.SetGroupTZStr(_machineNumber, groupId, base.GetZKListFormatedString(lstTZ));
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }

        }
        /// <summary>
        /// Writes one schedule as three device time-zone tables at slots 3n-2, 3n-1 and 3n.
        /// Schedule 2 fills slots 4, 5 and 6, the same slots SetUserTZ and SetGroupTZ assign for ID
        /// 2.
        /// </summary>
        public override bool SetTZInfo(int timeZoneNumber,Hashtable weekTimeZone)
        {
            // 3 tabelas por Time Zone
            int basicAdrr = timeZoneNumber * 3 - 2;
            string[] times = new string[3];
            DayScheduleBlock dayScheduleBlock = new DayScheduleBlock();
            // The three strings come from DayScheduleBlock.GetTZStringZK for parts 1 to 3 of
            // weekTimeZone, in the same order as the slots.
            times[0] = dayScheduleBlock.GetTZStringZK(weekTimeZone, 1);
            times[1] = dayScheduleBlock.GetTZStringZK(weekTimeZone, 2);
            times[2] = dayScheduleBlock.GetTZStringZK(weekTimeZone, 3);

            try
            {
                for (int i = 0; i < times.Length; i++)
                {
                    // Stops at the first slot the device rejects and returns false without raising
                    // the error event; earlier slots stay written.
                    if (!axCZKEM1.SetTZInfo(_machineNumber, basicAdrr + i, times[i])) return false;
                }
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
            return true;
        }
        #endregion

        #region Private  Functions

        /// <summary>
        /// Sends the template text keyed by the enroll number as a string, with dwBackupNumber as
        /// the finger position. Privilege, password and templateBytes are not part of this call.
        /// </summary>
        private bool PerformSetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword,byte[] templateBytes)
        {
            try
            {
                return axCZKEM1.SetUserTmpExStr(_machineNumber, dwEnrollNumber.ToString(), dwBackupNumber, 1, dwEnrollData);
            }
            catch
            {
                _lastError = LastError.ErrorCreatingEnroll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        private bool PerformSetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber,bool hasAccess)
        {
            try
            {
                // A card of "0" or empty is skipped, so no card number is sent for that user.
                if (RFIDCardnumber != "0" && RFIDCardnumber != string.Empty)
                {

                    // SetStrCardNumber takes no user number, so it is called first and SetUserInfo
                    // then follows for dwEnrollNumber.
                    axCZKEM1.SetStrCardNumber(RFIDCardnumber);
                }
                return axCZKEM1.SetUserInfo(_machineNumber, dwEnrollNumber, name, password, privilege, enabled);
            }
            catch
            {
                _lastError = LastError.ErrorSettingUserInformation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));

                return false;
            }
        }

        /// <summary>
        /// Sets the communication key only when _password is non-zero, then opens the TCP
        /// connection to _ip and _port. No handlers or event registration happen here;
        /// ConnectEthernet adds those.
        /// </summary>
        private bool ConnectEthernetWithoutRelease()
        {
            bool connection = false;

            try
            {
                if (_password != 0)  // nomal connect
                {

                    axCZKEM1.SetCommPassword(_password);
                }

                connection = axCZKEM1.Connect_Net(_ip, _port);

                if (connection == false)
                {
                    // A false connect is turned into an exception so both failure paths share one
                    // catch. That catch returns false without raising ErrorConnectingDevice.
                    throw new Exception();
                }

                _connected = true;

                return connection;
            }
            catch (Exception)
            {
                _lastError = LastError.ErrorNoError;
                _lastErrorString = GetStringFromLastError();
                return false;
            }
        }

        /// <summary>
        /// Reads every user ID, with the same single disconnect, two-second waits, reconnect and
        /// retry as GetGeneralLogData, then loads templates and walks the users. If both reads fail
        /// the empty table is returned; null comes only from an exception.
        /// </summary>
        private DataTable BuildAllUserInfoTable(bool getFingerPrints)
        {
            try
            {
                DataTable usersTable = base.GenerateUserInformationTable();
                int error = -1;
                bool usersRead = axCZKEM1.ReadAllUserID(_machineNumber);
                if (!usersRead)
                {
                    Disconnect();
                    Thread.Sleep(2000);
                    ConnectEthernet();
                    Thread.Sleep(2000);
                    usersRead = axCZKEM1.ReadAllUserID(_machineNumber);
                }

                if (usersRead)
                {

                    // Loads templates into the SDK before the user walk; its result is not
                    // checked.
                    axCZKEM1.ReadAllTemplate(_machineNumber);
                    axCZKEM1.GetLastError(ref error);
                    // GetLastError is re-read only when GetAllUserInfo returns false. The loop
                    // keeps fetching while users come back and ends the first time the SDK reports
                    // a non-positive code after a failed fetch.
                    while (error > 0)
                    {
                        int enrollNumber = -1;
                        string dwName = string.Empty;
                        string dwPassword = string.Empty;
                        int iPrivilege = -1;
                        bool bEnabled = false;
                        string cardnumber = string.Empty;
                        if (axCZKEM1.GetAllUserInfo(_machineNumber, ref enrollNumber, ref dwName, ref dwPassword, ref iPrivilege, ref bEnabled))
                        {
                            DataTable fingerList = base.GenerateFingerTable();
                            if (getFingerPrints)
                            {
                                string dwTmpData = string.Empty;
                                int dwTmpLen = -1;
                                // Finger positions 0 to 9 are tried and only those returning a
                                // template are added. The fourth column gets an empty byte array
                                // because only the string form is read.
                                for (int iFingerIndex = 0; iFingerIndex < 10; iFingerIndex++)
                                {
                                    int iFlag = 0;
                                    if (axCZKEM1.GetUserTmpExStr(_machineNumber, enrollNumber.ToString(), iFingerIndex, out iFlag, out dwTmpData, out dwTmpLen))
                                    {

                                        fingerList.Rows.Add(new object[] { iFingerIndex, dwTmpData, dwTmpLen,new byte[]{} });
                                    }
                                }

                            }
                            // Called right after GetAllUserInfo, so it reads the card of the user
                            // just fetched.
                            axCZKEM1.GetStrCardNumber(out cardnumber);

                            // Same positional layout as the row built in GetUserInfo.
                            usersTable.Rows.Add(new object[] { enrollNumber.ToString(), dwName, dwPassword, iPrivilege, bEnabled, cardnumber, fingerList, true, 0, new DataTable(), new DataTable() });

                        }
                        else
                        {
                            axCZKEM1.GetLastError(ref error);
                        }
                    }
                }
                return usersTable;
            }
            catch
            {
                _lastError = LastError.ErrorReadingAllUserInformation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }
        #endregion

        #region Finger print reading functions

        /// <summary>
        /// Fingerprint capture from this class is not offered; the call raises
        /// ErrorConnectingDevice and returns an empty string.
        /// </summary>
        public override string ReadFingerPrint()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNoError;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }
        /// <summary>
        /// Same as ReadFingerPrint but returns an empty DataTable rather than null.
        /// </summary>
        public override DataTable ReadFingerPrintZKUSBv10()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNoError;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return new DataTable();
            }
        }


        #endregion

        #region not suported functions
        /// <summary>
        /// Returns true without contacting the device.
        /// </summary>
        public override bool SwitchRelay(string idDevices, int doorNumber, bool activate)
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// There is no separate SDK start-up step for this connector; the call reports
        /// ErrorNotSupportedOnCOMMode and returns false.
        /// </summary>
        public override bool InitSDK()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Period-based access is not sent to the device; the call records ErrorTimeZone and raises
        /// ErrorConnectingDevice.
        /// </summary>
        public override bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorTimeZone;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        /// <summary>
        /// Neither SetCompleteUserInfo overload sends data. Both record ErrorNotSupportedOnCOMMode
        /// and raise the event, while user data goes through SetUserInfo and SetEnrollData instead.
        /// </summary>
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        /// <summary>
        /// After raising the not-supported error, it falls back to GetGeneralLogData. Callers
        /// therefore receive the full attendance log, or null if that read throws.
        /// </summary>
        public override DataTable GetNewRecords()
        {
            try
            {
                throw new Exception();
            }

            catch
            {

                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return GetGeneralLogData(false, DateTime.Now, DateTime.Now);

            }

        }
        /// <summary>
        /// Restart by ID is not supported; the parameterless Restart is the one that reaches the
        /// device.
        /// </summary>
        public override bool Restart(string idDevice)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Not supported; UnlockDoor(delay, doorNumber) is the overload that reaches the device.
        /// </summary>
        public override bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Card reading on demand is not offered; card numbers arrive through the OnHIDNum
        /// handlers.
        /// </summary>
        public override bool ReadCard()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Per-day schedule values are not sent; this connector's schedules go through SetTZInfo,
        /// SetUserTZ and SetGroupTZ.
        /// </summary>
        public override bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3)
        {

            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }

        }

        /// <summary>
        /// Per-door authorization is not sent; user access here comes from SetUserTZ and
        /// SetUserGroup.
        /// </summary>
        public override bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId)
        {

            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// versionFingerPrint is not passed on. PerformSetEnrollData already catches and reports
        /// its own exceptions.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint)
        {
            try
            {

                return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, templateBytes);
            }
            catch
            {
                _lastError = LastError.ErrorNoError;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Tag reading is not offered; the call returns an empty string after raising the error
        /// event.
        /// </summary>
        public override string ReadTag()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// Tag writing is not offered and the call returns false.
        /// </summary>
        public override bool WriteTag(string tagNumber)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Returns null after the error event. Enrollment here goes through StartEnroll, with
        /// results arriving through OnEnrollFinger.
        /// </summary>
        public override byte[] StartEnrollWithReturn(int userId, int fingerID)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }

        }
        #region support functions
        /// <summary>
        /// Not offered; returns an empty string after raising the error event.
        /// </summary>
        public override String ReadCardWithReturn()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }
        /// <summary>
        /// System information text is not read from the device; the call returns an empty string.
        /// </summary>
        public override String ReadSystemInfo()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }
        /// <summary>
        /// Configuration text is not read from the device; the call returns an empty string.
        /// </summary>
        public override String ReadConfig()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// Network settings are not sent to the device; the call only records and raises the
        /// not-supported error.
        /// </summary>
        public override bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        /// <summary>
        /// Multi-card groups are not written by this connector; the call only reports the
        /// not-supported error.
        /// </summary>
        public override bool setInbioMultiCard(String index, String doorId, String group1, String group2, String group3, String group4, String group5)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        /// <summary>
        /// Same not-supported handling as setInbioMultiCard.
        /// </summary>
        public override bool deleteInbioMultiCard(String index, String group)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        /// <summary>
        /// Palm templates are not written; the call reports ErrorNotSupportedOnCOMMode and returns
        /// false.
        /// </summary>
        public override bool SetPalm(int machineNumber, int dwEnrollNumber, int index, String template)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.ErrorNotSupportedOnCOMMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        #endregion
        #endregion
    }
}
