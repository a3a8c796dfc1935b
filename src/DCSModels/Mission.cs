/*
 * Holds one logged flight of a character and formats it as a one-line entry. The aircraft is
 * resolved through MainDAL.getAircraft while the object is being constructed.
 */
using CommonLib.DataAccessLayer;
using System;
using System.Collections.Generic;

namespace CommonLib.DCSModels
{
    public class Mission
    {
        public int id { get; set; }
        public int characterId { get; set; }
        public Aircraft aircraft { get; set; }
        public DateTime missionDateTime { get; set; }
        public DateTime timestamp { get; set; }
        public int flightTime { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        public List<LsoGrade> LSO { get; set; }
        public string description { get; set; }

        public Mission(int idIn, int charIn, int aircraftId, DateTime missionDate, DateTime timestIn, int flightTIn, string descIn)
        {
            id = idIn;
            characterId = charIn;
            // The aircraft lookup runs once per construction, so creating a Mission depends on
            // MainDAL.getAircraft succeeding.
            aircraft = MainDAL.getAircraft(aircraftId);
            missionDateTime = missionDate;
            flightTime = flightTIn;
            timestamp = timestIn;
            description = descIn;
        }

        public override string ToString()
        {
            // Joins, with " - " between them, the day-month-year of missionDateTime, the hour and
            // minute of timestamp, flightTime followed by an apostrophe, and the aircraft name.
            return missionDateTime.ToString("dd-MM-yyyy") + " - " + timestamp.ToString("HH:mm") + " - " + flightTime.ToString() + "' - " + aircraft.name;
        }
    }
}
