using System;
using System.Linq;

namespace ViewPoint_DailyCodeChecker
{
    class Program
    {
        static string twilioCode;
        static string proCode;
        static string netAppCode;
        static string usage;
        static string code;

        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Invalid usage - wrong number of arguments (expected 2, received " + args.Length + ")");
                // Exit codes are 10 for usage errors, 1 for a wrong code and 0 for success.
                Environment.Exit(10);
            }
            usage = args[0];
            code = args[1];

            switch (usage)
            {
                case "cloud":
                    GenerateCodes();
                    // Matching is exact string equality, so leading zeros or spaces make the code
                    // fail.
                    if (code == twilioCode)
                    {
                        Console.WriteLine("Success!");
                        Environment.Exit(0);
                    }
                    break;
                case "pro":
                    GenerateCodes();
                    if (code == proCode)
                    {
                        Console.WriteLine("Success!");
                        Environment.Exit(0);
                    }
                    break;
                case "netapp":
                    GenerateCodes();
                    if (code == netAppCode)
                    {
                        Console.WriteLine("Success!");
                        Environment.Exit(0);
                    }
                    break;
                default:
                    Console.WriteLine("Invalid code type - supported types are 'cloud', 'pro', and 'netapp'");
                    Environment.Exit(10);
                    break;
            }

            // Reached when a valid type's code did not match.
            Console.WriteLine("Incorrect code");
            Environment.Exit(1);

        }

        static void GenerateCodes()
        {
            twilioCode = (CodeOfTheDay(0)).ToString();
            proCode = (CodeOfTheDay(1)).ToString();
            netAppCode = (CodeOfTheDay(2)).ToString();
        }

        /* This function returns an integer representing the day of the week for the given 'offset'. 
         * For example, given an offset of 3, this returns the day-of-the-week-as-integer for three days from today, 
         * multiplied by 7.
         * 
         * if offset == 0, we return 0.
         * if not, we find the day of the week for today + offset days.
         * the day of the week is converted to an integer.
         * the integer is then multiplied by 7 and returned. 
         * 
         */
        static int DayOfTheWeek(int offset)
        {
            int day;
            DateTime today = DateTime.Now;
            today = today.AddDays(offset);
            // Offset 0 always yields 0, so the cloud code ignores the weekday, while pro and
            // netapp use tomorrow's and the following day's weekday times 7, from 0 to 42.
            if (offset == 0) { day = 0; }
            else { day = Convert.ToInt32(today.DayOfWeek); }            

            day = day * 7;            
            return day;
        }

        /* Takes the overload passed in by GenerateCodes, does some work, and returns an int which represents the code for today. 
         * 
         * The function first assigns the output of DayOfTheWeek(overload) to overload. 
         * This variable is used later to differentiate between code types. 
         * 
         * It then subtracts the yyyyMMdd number of 1970-01-01 from today's yyyyMMdd number and assigns this to codeDate.
         * our 'random numbers' are generated using the current date and the overload to give consistent, repeatable random numbers.
         * 
         * finally we return the generated code.
         */
        static int CodeOfTheDay(int overload)
        {
            overload = DayOfTheWeek(overload);
            DateTime today = DateTime.Today;
            DateTime jan1st1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            int todayInt = int.Parse(today.ToString("yyyyMMdd"));
            int jan1st1970Int = int.Parse(jan1st1970.ToString("yyyyMMdd"));
            // This is a difference of yyyyMMdd integers, not a count of elapsed days.
            int codeDate = todayInt - jan1st1970Int;
            // Seeding Random with the day number plus the type value gives the same sequence for
            // the same seed, so each code stays fixed for a whole local day and differs by type.
            codeDate = new Random(overload + codeDate).Next() / codeDate;
            // The upper bound of Next is exclusive, so every code lies in 10000 to 99998 and
            // always has five digits.
            codeDate = new Random(codeDate).Next(10000, 99999);
            return codeDate;
        }
    }
}
