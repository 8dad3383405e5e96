/*
 * Splits elapsed wall-clock time into named sections. Each AddTime charges the time since the
 * previous AddTime or Start to that name, and DisplayResults prints each section's share of the
 * total along with a frames-per-second figure.
 */
namespace GameEngine.Support
{
    public class PerformanceTimer
    {
        private Dictionary<string, double> times;
        private double total;
        private DateTime lastTime;

        public PerformanceTimer()
        {
            times = new Dictionary<string, double>();
            total = 0;
            lastTime = DateTime.Now;
        }

        public void Clear()
        {
            // lastTime is not reset here, so the first AddTime after Clear still measures from the
            // last AddTime or Start.
            times = new Dictionary<string, double>();
            total = 0;
        }

        public void Start()
        {
            lastTime = DateTime.Now;
        }

        public void AddTime(string name)
        {
            if (!times.ContainsKey(name))
            {
                times.Add(name, 0);
            }
            DateTime now = DateTime.Now;
            double time = (now - lastTime).TotalMilliseconds;
            times[name] += time;
            total += time;
            lastTime = now;
        }

        public void DisplayResults()
        {
            if (total == 0)
            {
                return;
            }

            Console.Clear();
            Console.WriteLine("----->");
            foreach (string name in times.Keys)
            {
                double percentage = times[name] / total * 100;
                Console.WriteLine(name + " : " + percentage.ToString("#,##0.0"));
            }
            Console.WriteLine("-----<");
            Console.WriteLine("TIME: " + total.ToString("#,##0.00"));
            // Treats the total in milliseconds as one frame: a total of 20 ms gives 1000 / 20 =
            // 50, and a 5 ms section then shows 25.0 percent.
            Console.WriteLine("FPS:  " + ((1 / total) * 1000).ToString("#,##0.00"));
        }
    }
}
