/*
 * Base for device connectors. The constructor stores a device's configuration in protected fields,
 * public delegate fields carry terminal events to the host, and every device operation is
 * abstract, so a subclass supplies all the behaviour. The shared helpers map the current
 * _lastError to a Portuguese message, build new empty DataTables with fixed columns for users,
 * fingers, enroll data and log records, and join id lists with colons. The class enforces no call
 * order and never touches _connected; the example constructs a connector, calls ConnectEthernet,
 * does its work, then calls Disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace DeviceConnections
{
    public abstract class DeviceConnection
    {
        #region Atributs
        protected string _idDevice;
        protected string _name;
        protected string _location;
        protected int _password;
        protected string _ip;
        protected int _port;
        protected bool _enable;
        protected int _machineNumber;
        protected bool _timeDevice;
        protected bool _accessDevice;
        protected bool _isAdms;
        protected string _serialNumber;
        protected bool _deleteMovimentsAfterImport;
        /// <summary>
        /// The constructor does not set _deviceType or _timeTrackDeviceType, so both start at 0.
        /// That is ZKNewDeviceConnector and ZKNewTimeTrackConnector, the only member of each enum.
        /// </summary>
        protected DevicesType _deviceType;
        protected TimeTrackDevicesType _timeTrackDeviceType;
        /// <summary>
        /// _timerBufferInterval starts at 0 and _kspIdDevRelations starts at null. Nothing in this
        /// class assigns either, so a subclass that uses them must set them first.
        /// </summary>
        protected int _timerBufferInterval;
        protected Hashtable _kspIdDevRelations;
        /// <summary>
        /// _connected starts false, and only a subclass can change it.
        /// </summary>
        protected bool _connected;
        /// <summary>
        /// _lastError must hold a value that has an entry in LastErrorMessages, or
        /// GetStringFromLastError throws. _lastErrorString is separate text that the constructor
        /// empties and this class never fills.
        /// </summary>
        protected LastError _lastError;
        protected string _lastErrorString;
        #endregion

        #region Callbacks
        /// <summary>
        /// The callbacks are public fields, not events, and each starts as an empty delegate, so
        /// invoking one with no handler attached does nothing instead of throwing. Because outside
        /// code can also assign them, setting one to null brings back a NullReferenceException on
        /// the next invocation, and assigning with = replaces every handler already attached.
        /// </summary>
        public EventHandler<DeviceConnVerifyEventArgs> UserVerify = delegate { };
        public EventHandler<DeviceConnNotVerifyEventArgs> UserNotVerify = delegate { };
        public EventHandler<FingerEventArgs> FingerOnDevice = delegate { };
        public EventHandler<EnrollFingerEventArgs> EnrollFingerDevice = delegate { };
        public EventHandler<RFIDCardVerifyEventArgs> RFIDCardVerify = delegate { };
        public EventHandler<DeviceConnErrorEventArgs> ErrorConnectingDevice = delegate { };
        /// <summary>
        /// ConnectedDevice and DisconnectedDevice take a plain string as their second argument, not
        /// an EventArgs, so their handlers have a different shape from the six above.
        /// </summary>
        public Action<object, string> ConnectedDevice = delegate { };
        public Action<object, string> DisconnectedDevice = delegate { };
        #endregion

        #region Constructors
        protected DeviceConnection(string idDevice, string name, string location, int password, string ip, int port, bool enable, int machineNumber, bool timeDevice, bool accessDevice, bool isAdms, string serialNumber, bool deleteMovimentsAfterImport)
        {
            _idDevice = idDevice;
            _name = name;
            _location = location;
            _password = password;
            _ip = ip;
            _port = port;
            _enable = enable;
            _machineNumber = machineNumber;
            _timeDevice = timeDevice;
            _accessDevice = accessDevice;
            _isAdms = isAdms;
            _serialNumber = serialNumber;
            _deleteMovimentsAfterImport = deleteMovimentsAfterImport;
            // Starting at ErrorNoError lets GetStringFromLastError answer before any operation has
            // run.
            _lastError = LastError.ErrorNoError;
            _lastErrorString = string.Empty;
        }
        #endregion

        #region Device functions
        /// <summary>
        /// Most operations report success as a bool, so a caller learns of failure from the return
        /// value and, where the subclass sets _lastError, from GetStringFromLastError.
        /// </summary>
        public abstract bool ConnectEthernet();
        public abstract bool Disconnect();
        public abstract bool CheckConnection();
        public abstract bool ConnectCOM();
        public abstract bool EnableDevice(bool enable);
        public abstract bool Restart();
        public abstract bool Restart(string idDevice);
        public abstract bool ClearAdministrators();
        public abstract bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool ClearAllData();
        public abstract bool SetDeviceTime(int timeZoneGMT);
        public abstract bool CancelOperation();
        public abstract bool StartIdentifyMode();
        public abstract bool StartEnroll(int userId, int fingerID);
        /// <summary>
        /// This variant of StartEnroll returns a byte array rather than a success flag.
        /// </summary>
        public abstract byte[] StartEnrollWithReturn(int userId, int fingerID);
        /// <summary>
        /// The three SetEnrollData overloads add, in turn, a byte array and then a fingerprint
        /// version number to the same leading parameters.
        /// </summary>
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint);
        public abstract bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length);
        public abstract bool SetPalm(int machineNumber, int dwEnrollNumber, int index, String template);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates);
        public abstract DataTable GetUserInfo(int dwEnrollNumber);
        /// <summary>
        /// The example reads this result by the column names that GenerateUserInformationTable
        /// defines, including a Fingers table nested in each row.
        /// </summary>
        public abstract DataTable GetAllUserInfo();
        public abstract DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm);
        public abstract int GetDeviceInfo(int dwInfo);
        public abstract string FirmwareVersion();
        public abstract string ProductCode();
        public abstract bool Beep(int delayMS);
        public abstract bool PlaySound(int index);
        public abstract bool ClearLCD();
        public abstract bool WriteToLCD(int row, int col, string text);
        public abstract int GetDeviceStatus(int dwInfo);
        /// <summary>
        /// The example reads VerifyMode, InOutMode and Date from these rows, which are the column
        /// names GenerateGeneralLogTable gives.
        /// </summary>
        public abstract DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract DataTable GetNewRecords();
        public abstract bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber);
        public abstract DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber);
        /// <summary>
        /// SetCardNumber returns void, so unlike the other setters it gives the caller no success
        /// flag.
        /// </summary>
        public abstract void SetCardNumber(int index, uint cardNumber);
        public abstract bool RefreshData();
        public abstract bool ReleaseMovimentsOnBuffer();
        public abstract bool StartRealTimeReads();
        public abstract bool StopRealTimeReads();
        public abstract bool RemoveIDFromHashTable(string key);
        public abstract bool UnlockDoor(int delay, int doorNumber);
        public abstract bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing);
        public abstract bool SwitchRelay(string idDevices, int doorNumber, bool activate);
        /// <summary>
        /// Time zone ids come as an ArrayList. GetZKListFormatedString joins such a list with
        /// colons, giving "1:2" for ids 1 and 2.
        /// </summary>
        public abstract bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds);
        public abstract bool EnableUser(int enrollNumber, bool enable);
        public abstract bool SetUserGroup(int enrollNumber, string idGroup, int userGroup);
        public abstract bool SetGroupTZ(int groupId, ArrayList timeZoneIds);
        /// <summary>
        /// weekTimeZone has the shape that DayScheduleBlock.GetTZStringZK reads: DayOfWeek keys
        /// with DayScheduleBlock values, where a missing day counts as 00000000. With only Monday
        /// set to 08:00 to 12:00 for period 1, that string is 00000000, then 08001200, then five
        /// more 00000000, 56 characters in all.
        /// </summary>
        public abstract bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone);
        /// <summary>
        /// Thirty slot values: three for each day from Sunday to Saturday (21), then three for each
        /// of the three holiday sets (9 more).
        /// </summary>
        public abstract bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3);
        public abstract bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId);
        public abstract bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3);
        public abstract string ReadFingerPrint();
        public abstract DataTable ReadFingerPrintZKUSBv10();
        public abstract bool InitSDK();
        public abstract bool ReadCard();
        public abstract String ReadCardWithReturn();
        public abstract string ReadTag();
        public abstract bool WriteTag(string tagNumber);
        public abstract String ReadSystemInfo();
        public abstract String ReadConfig();
        /// <summary>
        /// The network settings arrive as strings, port included, unlike the int _port that this
        /// connection stores.
        /// </summary>
        public abstract bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port);
        public abstract bool setInbioMultiCard(String index, String doorId, String group1, String group2, String group3, String group4, String group5);
        public abstract bool deleteInbioMultiCard(String index, String group);
        #endregion

        #region Support functions
        /// <summary>
        /// Holds one Portuguese message for each of the 31 LastError members. The map is static, so
        /// all connections share it, and nothing here changes it. A LastError member added without
        /// an entry here makes GetStringFromLastError throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LastError, string> LastErrorMessages = new Dictionary<LastError, string>
        {
            { LastError.ErrorNoError, "Sem erro." },
            { LastError.ErrorGeneralConnection, "Erro na ligação ao dispositivo." },
            { LastError.ErrorNotSupportedOnCOMMode, "Operação não suportada por este dispositivo." },
            { LastError.ErrorEnablingDevice, "Erro ao ativar o dispositivo." },
            { LastError.ErrorRestartingDevice, "Erro ao reiniciar o dispositivo." },
            { LastError.ErrorClearingAdministrators, "Erro ao limpar os administradores." },
            { LastError.ErrorClearingLog, "Erro ao limpar os registos." },
            { LastError.ErrorClearingAllData, "Erro ao limpar todos os dados." },
            { LastError.ErrorSetDeviceTime, "Erro ao acertar a hora do dispositivo." },
            { LastError.ErrorCancelOperation, "Erro ao cancelar a operação." },
            { LastError.ErrorStartIdentifyMode, "Erro ao iniciar o modo de identificação." },
            { LastError.ErrorStartEnroll, "Erro ao iniciar o registo da impressão digital." },
            { LastError.ErrorCreatingEnroll, "Erro ao gravar a impressão digital." },
            { LastError.ErrorDeletingEnroll, "Erro ao apagar a impressão digital." },
            { LastError.ErrorGetEnrollData, "Erro ao ler a impressão digital." },
            { LastError.ErrorSettingUserInformation, "Erro ao gravar a informação do utilizador." },
            { LastError.ErrorReadingUserInformation, "Erro ao ler a informação do utilizador." },
            { LastError.ErrorReadingAllUserInformation, "Erro ao ler a informação dos utilizadores." },
            { LastError.ErrorSetCardNumber, "Erro ao gravar o número do cartão." },
            { LastError.ErrorGetDeviceInformation, "Erro ao ler a informação do dispositivo." },
            { LastError.ErrorGetDeviceStatus, "Erro ao ler o estado do dispositivo." },
            { LastError.ErrorGetFirmware, "Erro ao ler a versão do firmware." },
            { LastError.ErrorGetProductCode, "Erro ao ler o código do produto." },
            { LastError.ErrorBeeping, "Erro ao emitir o sinal sonoro." },
            { LastError.ErrorPlayBackSound, "Erro ao reproduzir o som." },
            { LastError.ErrorClearLCD, "Erro ao limpar o visor." },
            { LastError.ErrorWriteOnLCD, "Erro ao escrever no visor." },
            { LastError.ErrorGetGeneralLog, "Erro ao ler os registos de assiduidade." },
            { LastError.ErrorUnlockDoor, "Erro ao abrir a porta." },
            { LastError.ErrorSettingUserTimeZone, "Erro ao gravar os horários de acesso." },
            { LastError.ErrorTimeZone, "Erro no horário de acesso." },
        };

        /// <summary>
        /// Looks up the message for the current _lastError, such as "Erro ao abrir a porta." for
        /// ErrorUnlockDoor. The indexer throws for any value that has no entry.
        /// </summary>
        protected string GetStringFromLastError()
        {
            return LastErrorMessages[_lastError];
        }

        /// <summary>
        /// Each call builds a new empty table, so rows added for one read never show up in another.
        /// EnrollNumber and CardNumber are strings, although SetUserInfo takes the enroll number as
        /// an int. Fingers, Faces and Palms each hold a whole DataTable per row; the example reads
        /// Fingers by GenerateFingerTable's FingerIndex and Template columns.
        /// </summary>
        protected DataTable GenerateUserInformationTable()
        {
            DataTable table = new DataTable("Users");
            table.Columns.Add("EnrollNumber", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Password", typeof(string));
            table.Columns.Add("Privilege", typeof(int));
            table.Columns.Add("Enabled", typeof(bool));
            table.Columns.Add("CardNumber", typeof(string));
            table.Columns.Add("Fingers", typeof(DataTable));
            table.Columns.Add("HasAccess", typeof(bool));
            table.Columns.Add("UserGroup", typeof(int));
            table.Columns.Add("Faces", typeof(DataTable));
            table.Columns.Add("Palms", typeof(DataTable));
            return table;
        }

        /// <summary>
        /// Makes one row per finger, with the template as text, its length as an int and a byte[]
        /// column, in a new table on every call.
        /// </summary>
        protected DataTable GenerateFingerTable()
        {
            DataTable table = new DataTable("Fingers");
            table.Columns.Add("FingerIndex", typeof(int));
            table.Columns.Add("Template", typeof(string));
            table.Columns.Add("TemplateLength", typeof(int));
            table.Columns.Add("TemplateBytes", typeof(byte[]));
            return table;
        }

        /// <summary>
        /// A new three-column table on each call: Flag and Length are ints, and the text sits under
        /// EnrollData, the same name the table itself carries.
        /// </summary>
        protected DataTable GenerateFingerStrTable()
        {
            DataTable table = new DataTable("EnrollData");
            table.Columns.Add("Flag", typeof(int));
            table.Columns.Add("EnrollData", typeof(string));
            table.Columns.Add("Length", typeof(int));
            return table;
        }

        /// <summary>
        /// EnrollNumber is text, Date is a DateTime and the other columns are ints. On the
        /// in-memory terminal, a fingerprint identification is logged with verify method 1 and a
        /// card with 2.
        /// </summary>
        protected DataTable GenerateGeneralLogTable()
        {
            DataTable table = new DataTable("GeneralLog");
            table.Columns.Add("EnrollNumber", typeof(string));
            table.Columns.Add("VerifyMode", typeof(int));
            table.Columns.Add("InOutMode", typeof(int));
            table.Columns.Add("WorkCode", typeof(int));
            table.Columns.Add("Date", typeof(DateTime));
            table.Columns.Add("IdDoor", typeof(string));
            table.Columns.Add("DoorNumber", typeof(int));
            return table;
        }

        /// <summary>
        /// Joins the items' text with colons: an ArrayList of 1, 2 and 3 gives "1:2:3", a single
        /// item gives just that item, and a null list throws.
        /// </summary>
        protected string GetZKListFormatedString(ArrayList list)
        {
            return string.Join(":", list.ToArray());
        }
        #endregion
    }
}
