/*
 * Checks how the connector turns terminal activity into its events, and how it reads and clears
 * the attendance log. Each test first drives the Terminal from the base class through a connected
 * connector, then asserts on the event arguments, the DataTables returned and the error messages
 * collected in Errors. The last test skips the connection and calls the connector's ActiveX
 * handlers directly with hand-built event objects. Tests run one at a time because the terminals
 * share a process-wide registry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Axzkemkeeper;
using DeviceConnections;
using Xunit;
using zkemkeeper;

namespace ZkDeviceConnect.Tests
{
    public class RealTimeTests : ConnectorTest
    {
        [Fact]
        public void Attendance_is_reported_live_by_finger_and_card()
        {
            var connector = Connected();
            // The card value 3000000000 is above int.MaxValue, so the card path is also tested
            // past the signed range.
            connector.SetUserInfo(1, "Ana", "", 0, true, "3000000000");
            connector.SetEnrollData(1, 0, 0, "TPL-1", 0);
            var verified = new List<DeviceConnVerifyEventArgs>();
            var notVerified = new List<DeviceConnNotVerifyEventArgs>();
            var cards = new List<uint>();
            connector.UserVerify += (sender, e) => verified.Add(e);
            connector.UserNotVerify += (sender, e) => notVerified.Add(e);
            connector.RFIDCardVerify += (sender, e) => cards.Add(e.CardNumber);

            Terminal.PutFinger("TPL-1", 80);
            var ana = verified.Single();
            // IdDevice "7" is the first constructor argument in NewConnector, and VerifyMethod 1
            // is what a finger read reports here.
            Assert.Equal(new object[] { 1, 1, 0, "0", "7" }, new object[] { ana.EnrollNumber, ana.VerifyMethod, ana.AttState, ana.WorkCode, ana.IdDevice });
            Assert.Equal(Terminal.Log.Single().Time, ana.Date);
            // The reported time comes from the terminal's log record and must be within the last
            // three seconds.
            Assert.InRange(ana.Date, DateTime.Now.AddSeconds(-3), DateTime.Now);

            Terminal.PutFinger("TPL-UNKNOWN", 60);
            Assert.Single(notVerified);
            // A shown card raises RFIDCardVerify with the full unsigned number and also a
            // UserVerify whose VerifyMethod is 2.
            Terminal.ShowCard(3000000000);
            Assert.Equal(new uint[] { 3000000000 }, cards);
            Assert.Equal(2, verified.Last().VerifyMethod);

            // A disabled user's finger is reported as not verified, but once the device itself is
            // disabled no event fires at all, so both counts stay at 2.
            connector.EnableUser(1, false);
            Terminal.PutFinger("TPL-1", 80);
            Assert.Equal(2, notVerified.Count);
            connector.EnableDevice(false);
            Terminal.PutFinger("TPL-1", 80);
            Assert.Equal(new[] { 2, 2 }, new[] { verified.Count, notVerified.Count });
        }

        [Fact]
        public void A_finger_is_enrolled_at_the_terminal_once()
        {
            var connector = Connected();
            connector.SetUserInfo(2, "Rui", "", 0, true, "");
            var scores = new List<int>();
            var enrolled = new List<EnrollFingerEventArgs>();
            connector.FingerOnDevice += (sender, e) => scores.Add(e.Score);
            connector.EnrollFingerDevice += (sender, e) => enrolled.Add(e);

            // Enrolment is refused for user 99, who was never created.
            Assert.False(connector.StartEnroll(99, 0));
            Assert.True(connector.StartEnroll(2, 6));
            Terminal.PutFinger("TPL-2", 77);
            Assert.Equal(new[] { 77 }, scores);
            // TemplateLength 5 matches the five characters of "TPL-2", and FingerIndex echoes the
            // 6 passed to StartEnroll.
            Assert.Equal(new object[] { 2, 6, 5, "Impressão digital adicionada com sucesso!" }, new object[] { enrolled[0].EnrollNumber, enrolled[0].FingerIndex, enrolled[0].TemplateLength, enrolled[0].Message });
            DataTable fingers = (DataTable)connector.GetUserInfo(2).Rows[0]["Fingers"];
            Assert.Equal("TPL-2", fingers.Rows.Cast<DataRow>().Single(r => (int)r["FingerIndex"] == 6)["Template"]);

            // Offering the already stored template for a new finger index produces the duplicate
            // message instead of a second template.
            Assert.True(connector.StartEnroll(2, 7));
            Terminal.PutFinger("TPL-2", 70);
            Assert.Equal("Impressão digital repetida!", enrolled[1].Message);

            var verified = 0;
            connector.UserVerify += (sender, e) => verified++;
            // Both CancelOperation and StartIdentifyMode end a pending enrolment, so each later
            // finger counts as a verification and no third enrolment event fires.
            Assert.True(connector.StartEnroll(2, 8) && connector.CancelOperation());
            Terminal.PutFinger("TPL-2", 70);
            Assert.True(connector.StartEnroll(2, 8) && connector.StartIdentifyMode());
            Terminal.PutFinger("TPL-2", 70);
            Assert.Equal(2, verified);
            Assert.Equal(2, enrolled.Count);
        }

        [Fact]
        public void The_attendance_log_keeps_what_was_made_while_disconnected()
        {
            var connector = Connected();
            connector.SetUserInfo(1, "Ana", "", 0, true, "1001");
            connector.SetEnrollData(1, 0, 0, "TPL-1", 0);
            var verified = 0;
            connector.UserVerify += (sender, e) => verified++;
            Terminal.PutFinger("TPL-1", 80);
            // Records made while disconnected stay in the terminal log, but reconnecting does not
            // replay them as UserVerify events, so verified stays at 1.
            Assert.True(connector.Disconnect());
            Terminal.PutFinger("TPL-1", 80);
            Terminal.ShowCard(1001);

            Assert.True(connector.ConnectEthernet());
            Assert.Equal(1, verified);
            Terminal.PutFinger("TPL-1", 80);
            Assert.Equal(2, verified);
            DataTable log = connector.GetGeneralLogData(false, DateTime.Today, DateTime.Today);
            // The four records are finger, finger (offline), card (offline), finger, which gives
            // verify modes 1, 1, 2, 1.
            Assert.Equal(new[] { 1, 1, 2, 1 }, log.Rows.Cast<DataRow>().Select(r => (int)r["VerifyMode"]));
            Assert.All(log.Rows.Cast<DataRow>(), r => Assert.Equal("1", r["EnrollNumber"]));
            Assert.Equal(Terminal.Log.Select(r => r.Time), log.Rows.Cast<DataRow>().Select(r => (DateTime)r["Date"]));
            // The test expects status index 6 to match the four log records.
            Assert.Equal(4, connector.GetDeviceStatus(6));
            Assert.Empty(Errors);

            // GetNewRecords still returns all four rows but reports the not-supported message once
            // through ErrorConnectingDevice.
            DataTable newRecords = connector.GetNewRecords();
            Assert.Equal(4, newRecords.Rows.Count);
            Assert.Equal(new[] { NotSupported }, Errors);
            Terminal.Log.Add(new AttendanceRecord { EnrollNumber = 1, Time = DateTime.Today.AddDays(-1) });
            // ClearLog with true removes only records inside the date range, so yesterday's added
            // record survives.
            Assert.True(connector.ClearLog(true, DateTime.Today, DateTime.Today.AddDays(1)));
            // The link drops after three calls; the read must end within ten seconds and still
            // return the surviving record.
            Terminal.CallsBeforeLinkDrops = 3;
            var read = Task.Run(() => connector.GetGeneralLogData(false, DateTime.Today, DateTime.Today));
            Assert.True(read.Wait(10000), "the read hangs when the link drops");
            // With false as the first argument the read ignores the dates, which is why
            // yesterday's record shows up in a query for today.
            Assert.Equal(new[] { DateTime.Today.AddDays(-1) }, read.Result.Rows.Cast<DataRow>().Select(r => (DateTime)r["Date"]));
            Terminal.CallsBeforeLinkDrops = null;
            // After the dropped link the connector has to connect again before ClearLog with false
            // empties the whole log.
            Assert.True(connector.ConnectEthernet() && connector.ClearLog(false, DateTime.Today, DateTime.Today));
            Assert.Equal(0, connector.GetGeneralLogData(false, DateTime.Today, DateTime.Today).Rows.Count);
        }

        [Fact]
        public void The_ActiveX_handlers_raise_the_callbacks()
        {
            var connector = NewConnector();
            var verified = new List<DeviceConnVerifyEventArgs>();
            var messages = new List<string>();
            var calls = new List<string>();
            connector.UserVerify += (sender, e) => verified.Add(e);
            connector.UserNotVerify += (sender, e) => calls.Add("not verified");
            connector.RFIDCardVerify += (sender, e) => calls.Add("card " + e.CardNumber);
            connector.FingerOnDevice += (sender, e) => calls.Add("score " + e.Score);
            connector.ConnectedDevice += (sender, id) => calls.Add("connected " + id);
            connector.DisconnectedDevice += (sender, id) => calls.Add("disconnected " + id);
            connector.EnrollFingerDevice += (sender, e) => messages.Add(e.Message);

            // The Ex handler parses the string "12" into an int and turns the numeric work code 4
            // into the string "4".
            connector.CtrlBioComm_OnAttTransactionEx(this, new _IZKEMEvents_OnAttTransactionExEvent { enrollNumber = "12", verifyMethod = 1, attState = 1, workCode = 4, year = 2026, month = 12, day = 11, hour = 8, minute = 30, second = 5 });
            connector.CtrlBioComm_OnAttTransaction(this, new _IZKEMEvents_OnAttTransactionEvent { enrollNumber = 13, verifyMethod = 15, attState = 0, year = 2026, month = 12, day = 11, hour = 9 });
            Assert.Equal(new object[] { 12, 1, 1, "4", new DateTime(2026, 12, 11, 8, 30, 5) }, new object[] { verified[0].EnrollNumber, verified[0].VerifyMethod, verified[0].AttState, verified[0].WorkCode, verified[0].Date });
            // The older transaction event has no work code, so "-1" is reported, and the unset
            // minute and second become zero.
            Assert.Equal(new object[] { 13, 15, "-1", new DateTime(2026, 12, 11, 9, 0, 0) }, new object[] { verified[1].EnrollNumber, verified[1].VerifyMethod, verified[1].WorkCode, verified[1].Date });

            // User 12 adds nothing to calls, while user -1 raises UserNotVerify.
            connector.CtrlBioComm_OnVerify(this, new _IZKEMEvents_OnVerifyEvent { userID = 12 });
            connector.CtrlBioComm_OnVerify(this, new _IZKEMEvents_OnVerifyEvent { userID = -1 });
            // The card number arrives as a negative int and is reported back as the unsigned
            // 3000000000.
            connector.CtrlBioComm_OnHIDNum(this, new _IZKEMEvents_OnHIDNumEvent { cardNumber = unchecked((int)3000000000) });
            connector.CtrlBioComm_OnFingerFeature(this, new _IZKEMEvents_OnFingerFeatureEvent { score = 55 });
            // Connect and disconnect callbacks carry the device id "7" from the constructor.
            connector.CtrlBioComm_OnConnected(this, EventArgs.Empty);
            connector.CtrlBioComm_OnDisConnected(this, EventArgs.Empty);
            Assert.Equal(new[] { "not verified", "card 3000000000", "score 55", "connected 7", "disconnected 7" }, calls);

            foreach (int result in new[] { 0, 4, 5, 6, 9 })
            {
                // Results 0, 4, 5 and 6 each map to their own message, and the unlisted 9 falls
                // back to the generic message.
                connector.CtrlBioComm_OnEnrollFinger(this, new _IZKEMEvents_OnEnrollFingerEvent { enrollNumber = 12, actionResult = result });
            }
            Assert.Equal(new[] { "Impressão digital adicionada com sucesso!", "Impressões digitais incoerentes!", "Impressão digital repetida!", "Operação cancelada no dispositivo.", "Impossível identificar resultado -- " }, messages);
        }
    }
}
