/*
 * Console example that registers an aircraft, prints the first grade read from an LSO grade file,
 * then builds and prints a mission flown in that aircraft.
 */
using CommonLib.DataAccessLayer;
using CommonLib.DCSModels;
using System;

namespace Example
{
    public class Program
    {
        // usage: Example <LSO grade file> <aircraft name>
        public static void Main(string[] args)
        {
            Database.connString = Environment.GetEnvironmentVariable("LOGBOOK_CONNSTRING");

            // The returned value is the new row's id, which the mission below refers to.
            int aircraftId = new Database().insertCommand("INSERT INTO aircraft(name) VALUES(@param0);", new string[] { args[1] });

            LSOPersonalFile file = new LSOPersonalFile(args[0], DateTime.Now, DateTime.Now);
            Console.WriteLine("grade: " + file.LSO[0].grade + ", points: " + file.LSO[0].points);

            Mission mission = new Mission(0, 1, aircraftId, DateTime.Now, DateTime.Now, 62, "example mission");
            Console.WriteLine(mission.ToString());
        }
    }
}
