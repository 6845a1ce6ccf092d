// Example: the part a time-attendance program plays with the connector, against the stand-in terminal
// of stubs/zkemkeeper, whose PutFinger and ShowCard stand for the people at the terminal.
using System;
using System.Data;
using System.Linq;
using zkemkeeper;
using Connector = ZkNewDeviceConnectorForm.ZkNewDeviceConnectorForm;

namespace ZkConnectorExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string ip = args.Length > 0 ? args[0] : "127.0.0.1";
            // int.Parse throws FormatException on a non-numeric second argument, which ends the
            // program before anything is set up.
            int port = args.Length > 1 ? int.Parse(args[1]) : 4370;
            // Setting up again at the same address replaces the earlier terminal with a new, empty
            // one.
            Terminal terminal = Terminal.SetUp(ip, port, 0, "Ver 6.60 Apr 28 2017", "F18");

            var connector = new Connector("1", "Entrada", "Portaria", 0, ip, port, true, 1, true, true, false, "SN0001", false);
            // The handlers are attached before ConnectEthernet, so anything the connector raises
            // while connecting is printed too.
            connector.UserVerify += (sender, e) => Console.WriteLine($"event: user {e.EnrollNumber} verified, method {e.VerifyMethod}, state {e.AttState}, work code {e.WorkCode}, at {e.Date:yyyy-MM-dd HH:mm:ss}");
            connector.UserNotVerify += (sender, e) => Console.WriteLine($"event: not verified at {e.Date:yyyy-MM-dd HH:mm:ss}");
            connector.FingerOnDevice += (sender, e) => Console.WriteLine($"event: finger on the sensor, score {e.Score}");
            connector.EnrollFingerDevice += (sender, e) => Console.WriteLine($"event: enrolment of user {e.EnrollNumber}, finger {e.FingerIndex}: {e.Message}");
            connector.RFIDCardVerify += (sender, e) => Console.WriteLine($"event: card {e.CardNumber}");
            connector.ErrorConnectingDevice += (sender, e) => Console.WriteLine($"error: {e.Message}");

            // A failed connection ends the program with exit code 1, and success ends it with 0.
            if (!connector.ConnectEthernet())
            {
                Console.WriteLine($"could not connect to {ip}:{port}");
                return 1;
            }
            Console.WriteLine($"connected to {ip}:{port}, {connector.ProductCode()}, firmware {connector.FirmwareVersion()}");
            connector.SetUserInfo(1, "Ana Silva", "", 0, true, "1001");
            connector.SetUserInfo(2, "Rui Costa", "", 0, true, "2002");
            connector.SetEnrollData(1, 0, 0, "ANA-RIGHT-THUMB", 0);
            connector.StartEnroll(2, 6);
            // While an enrolment is open, the terminal ends it on this finger and stores the
            // template as finger 6 of user 2. If any user already holds the same text, it stores
            // nothing and reports action result 5 instead.
            terminal.PutFinger("RUI-LEFT-INDEX", 82);

            // Outside enrolment, PutFinger identifies. The first enabled user by enroll number who
            // holds this exact template gets a log record with verify method 1, stamped with the
            // terminal clock cut to whole seconds; the score plays no part.
            terminal.PutFinger("ANA-RIGHT-THUMB", 90);
            terminal.PutFinger("RUI-LEFT-INDEX", 85);
            // No user holds this template, so the terminal raises a verify for user -1 and adds no
            // log record.
            terminal.PutFinger("SOMEONE-ELSE", 40);
            // The terminal compares the card number as text with each enabled user's card, so 2002
            // matches the "2002" set for user 2 above and logs a record with verify method 2.
            terminal.ShowCard(2002);

            Console.WriteLine("users:");
            foreach (DataRow user in connector.GetAllUserInfo().Rows)
            {
                var templates = ((DataTable)user["Fingers"]).Rows.Cast<DataRow>().Select(finger => $"finger {finger["FingerIndex"]} {finger["Template"]}");
                Console.WriteLine($"user {user["EnrollNumber"]} | {user["Name"]} | card {user["CardNumber"]} | {string.Join(", ", templates)}");
            }
            Console.WriteLine("attendance log:");
            foreach (DataRow record in connector.GetGeneralLogData(false, DateTime.Today, DateTime.Today).Rows)
            {
                Console.WriteLine($"record | user {record["EnrollNumber"]} | method {record["VerifyMode"]} | state {record["InOutMode"]} | {record["Date"]:yyyy-MM-dd HH:mm:ss}");
            }
            // Disconnect's bool result is ignored, so the program prints "disconnected" and
            // returns 0 whether or not it succeeded.
            connector.Disconnect();
            Console.WriteLine("disconnected");
            return 0;
        }
    }
}
