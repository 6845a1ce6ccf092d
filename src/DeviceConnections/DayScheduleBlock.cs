using System;
using System.Collections;
using System.Text;

namespace DeviceConnections
{
    // One day's access periods, up to three start and stop times as SetAccessPeriodOfTime takes them.
    public class DayScheduleBlock
    {
        public DateTime StartTime1 { get; set; }
        public DateTime StopTime1 { get; set; }
        public DateTime StartTime2 { get; set; }
        public DateTime StopTime2 { get; set; }
        public DateTime StartTime3 { get; set; }
        public DateTime StopTime3 { get; set; }

        // The SDK's SetTZInfo string: for each day from Sunday to Saturday, period number 'period' (1 to 3)
        // of that day as HHmmHHmm, or 00000000 for a day that is not in weekTimeZone.
        public string GetTZStringZK(Hashtable weekTimeZone, int period)
        {
            StringBuilder tz = new StringBuilder();
            for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; day++)
            {
                DayScheduleBlock block = weekTimeZone[day] as DayScheduleBlock;
                if (block == null)
                {
                    tz.Append("00000000");
                    continue;
                }
                DateTime[] times = { block.StartTime1, block.StopTime1, block.StartTime2, block.StopTime2, block.StartTime3, block.StopTime3 };
                tz.Append(times[period * 2 - 2].ToString("HHmm")).Append(times[period * 2 - 1].ToString("HHmm"));
            }
            return tz.ToString();
        }
    }
}
