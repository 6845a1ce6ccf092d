// Stand-in for the event classes of ZKTeco's ActiveX wrapper (AxInterop.zkemkeeper), not ZKTeco's code:
// the fields that the connector's public CtrlBioComm_* handlers read. A host with the ActiveX control on a
// form hands these to those handlers.
namespace Axzkemkeeper
{
    public class _IZKEMEvents_OnAlarmEvent { }
    public class _IZKEMEvents_OnDeleteTemplateEvent { }
    public class _IZKEMEvents_OnDoorEvent { }
    public class _IZKEMEvents_OnEMDataEvent { }
    public class _IZKEMEvents_OnEmptyCardEvent { }
    public class _IZKEMEvents_OnKeyPressEvent { }
    public class _IZKEMEvents_OnNewUserEvent { }
    public class _IZKEMEvents_OnWriteCardEvent { }

    public class _IZKEMEvents_OnAttTransactionEvent
    {
        public int enrollNumber;
        public int attState;
        public int verifyMethod;
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;
    }

    public class _IZKEMEvents_OnAttTransactionExEvent
    {
        public string enrollNumber;
        public int attState;
        public int verifyMethod;
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;
        public int workCode;
    }

    public class _IZKEMEvents_OnEnrollFingerEvent
    {
        public int enrollNumber;
        public int fingerIndex;
        public int actionResult;
        public int templateLength;
    }

    public class _IZKEMEvents_OnFingerFeatureEvent
    {
        public int score;
    }

    public class _IZKEMEvents_OnHIDNumEvent
    {
        public int cardNumber;
    }

    public class _IZKEMEvents_OnVerifyEvent
    {
        public int userID;
    }
}
