/*
 * Event argument types for the connector's callbacks. DeviceConnEventArgs names the device by id,
 * name and ip, and each of the six subclasses adds the payload of one kind of terminal event. Each
 * subclass is the argument type of exactly one delegate field of DeviceConnection; for example,
 * UserVerify takes DeviceConnVerifyEventArgs. Every property has a private setter and is filled
 * only by its constructor, so handlers cannot change what they receive. The constructors store
 * their arguments without checks, so a null string reaches the handler as null.
 */
using System;

namespace DeviceConnections
{
    public class DeviceConnEventArgs : EventArgs
    {
        public string IdDevice { get; private set; }
        public string Name { get; private set; }
        public string Ip { get; private set; }

        public DeviceConnEventArgs(string idDevice, string name, string ip)
        {
            IdDevice = idDevice;
            Name = name;
            Ip = ip;
        }
    }

    public class DeviceConnVerifyEventArgs : DeviceConnEventArgs
    {
        public int EnrollNumber { get; private set; }
        public int VerifyMethod { get; private set; }
        public DateTime Date { get; private set; }
        public int AttState { get; private set; }
        /// <summary>
        /// WorkCode is text here, while the general log table from DeviceConnection keeps WorkCode
        /// as an int, so copying between the two needs a conversion.
        /// </summary>
        public string WorkCode { get; private set; }
        public string IdDoor { get; private set; }
        public int DoorNumber { get; private set; }
        public int EventType { get; private set; }

        public DeviceConnVerifyEventArgs(string idDevice, string name, string ip, int enrollNumber, int verifyMethod, DateTime date, int attState, string workCode, string idDoor, int doorNumber, int eventType)
            : base(idDevice, name, ip)
        {
            EnrollNumber = enrollNumber;
            VerifyMethod = verifyMethod;
            Date = date;
            AttState = attState;
            WorkCode = workCode;
            IdDoor = idDoor;
            DoorNumber = doorNumber;
            EventType = eventType;
        }
    }

    public class DeviceConnNotVerifyEventArgs : DeviceConnEventArgs
    {
        public DateTime Date { get; private set; }

        public DeviceConnNotVerifyEventArgs(string idDevice, string name, string ip, DateTime date)
            : base(idDevice, name, ip)
        {
            Date = date;
        }
    }

    public class FingerEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// The in-memory terminal raises its finger-feature event only for a finger placed while an
        /// enrolment is open, and passes PutFinger's score on unchanged, such as 82 in the example.
        /// </summary>
        public int Score { get; private set; }

        public FingerEventArgs(string idDevice, string name, string ip, int score)
            : base(idDevice, name, ip)
        {
            Score = score;
        }
    }

    public class EnrollFingerEventArgs : DeviceConnEventArgs
    {
        public int EnrollNumber { get; private set; }
        public int FingerIndex { get; private set; }
        /// <summary>
        /// On the in-memory terminal, the enrol event's length is the length of the template text,
        /// so a 14-character template gives 14.
        /// </summary>
        public int TemplateLength { get; private set; }
        public string Message { get; private set; }
        public DateTime Date { get; private set; }
        /// <summary>
        /// The in-memory terminal sends 0 when it stored the template and 5 when some user already
        /// held the same template text, in which case nothing was stored.
        /// </summary>
        public int ActionResult { get; private set; }
        public string Template { get; private set; }

        public EnrollFingerEventArgs(string idDevice, string name, string ip, int enrollNumber, int fingerIndex, int templateLength, string message, DateTime date, int actionResult, string template)
            : base(idDevice, name, ip)
        {
            EnrollNumber = enrollNumber;
            FingerIndex = fingerIndex;
            TemplateLength = templateLength;
            Message = message;
            Date = date;
            ActionResult = actionResult;
            Template = template;
        }
    }

    public class RFIDCardVerifyEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// A uint keeps the full 32-bit card number. The in-memory terminal passes the number as an
        /// int with an unchecked cast, so a card such as 3000000000 arrives there as -1294967296.
        /// </summary>
        public uint CardNumber { get; private set; }

        public RFIDCardVerifyEventArgs(string idDevice, string name, string ip, uint cardNumber)
            : base(idDevice, name, ip)
        {
            CardNumber = cardNumber;
        }
    }

    public class DeviceConnErrorEventArgs : DeviceConnEventArgs
    {
        public DateTime Date { get; private set; }
        public string Message { get; private set; }

        public DeviceConnErrorEventArgs(string idDevice, string name, string ip, DateTime date, string message)
            : base(idDevice, name, ip)
        {
            Date = date;
            Message = message;
        }
    }
}
