/*
 * Enumerations shared by the connectors: one device type, one time-tracking type, and LastError,
 * the kinds of error a connection can record.
 */
namespace DeviceConnections
{
    /// <summary>
    /// Its only member is 0, which is also the value DeviceConnection's unassigned _deviceType
    /// holds.
    /// </summary>
    public enum DevicesType
    {
        ZKNewDeviceConnector
    }

    public enum TimeTrackDevicesType
    {
        ZKNewTimeTrackConnector
    }

    /// <summary>
    /// ErrorNoError is 0 and is therefore default(LastError). Each member needs a message in
    /// DeviceConnection.LastErrorMessages, or reading that message throws.
    /// </summary>
    public enum LastError
    {
        ErrorNoError,
        ErrorGeneralConnection,
        ErrorNotSupportedOnCOMMode,
        ErrorEnablingDevice,
        ErrorRestartingDevice,
        ErrorClearingAdministrators,
        ErrorClearingLog,
        ErrorClearingAllData,
        ErrorSetDeviceTime,
        ErrorCancelOperation,
        ErrorStartIdentifyMode,
        ErrorStartEnroll,
        ErrorCreatingEnroll,
        ErrorDeletingEnroll,
        ErrorGetEnrollData,
        ErrorSettingUserInformation,
        ErrorReadingUserInformation,
        ErrorReadingAllUserInformation,
        ErrorSetCardNumber,
        ErrorGetDeviceInformation,
        ErrorGetDeviceStatus,
        ErrorGetFirmware,
        ErrorGetProductCode,
        ErrorBeeping,
        ErrorPlayBackSound,
        ErrorClearLCD,
        ErrorWriteOnLCD,
        ErrorGetGeneralLog,
        ErrorUnlockDoor,
        ErrorSettingUserTimeZone,
        ErrorTimeZone
    }
}
