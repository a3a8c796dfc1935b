/*
 * Reads one comma-separated log file during construction and turns its last non-empty line into a
 * single LsoGrade, stored in LSO with the given mission time and timestamp. The constructor does
 * the file read itself, so a bad path or unparsable content makes construction throw.
 */
using CommonLib.DataAccessLayer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CommonLib.DCSModels
{
    public class LSOPersonalFile
    {
        public string path { get; set; }
        public DateTime missionTime, timestamp;
        public List<LsoGrade> LSO { get; set; }

        public LSOPersonalFile(string pathIn, DateTime missionTimeIn, DateTime timestampIn)
        {
            path = pathIn;
            missionTime = missionTimeIn;
            timestamp = timestampIn;
            parse();
        }

        private void parse()
        {
            LSO = new List<LsoGrade>();

            string fileText = File.ReadAllText(path);

            try
            {

                // Splitting on both '\r' and '\n' leaves empty strings between CRLF pairs, and the
                // filter drops them. Fields 15 and 17 form the grade text and field 16 the points:
                // for example OK, 4 and X give "LSO: GRADE:OK : X" worth 4.
                string[] strArr = fileText.Split("\r\n".ToCharArray()).Where(l => l != "").LastOrDefault().Split(",".ToCharArray());
                LSO.Add(new LsoGrade($"LSO: GRADE:{strArr[15]} : {strArr[17]}", missionTime, timestamp, double.Parse(strArr[16], CultureInfo.InvariantCulture)));
            } catch (Exception)
            {
                // Any failure here records the raw text and then throws a generic exception. That
                // includes an empty file, where LastOrDefault gives null, fewer than 18 fields, or
                // non-numeric points. Read errors from File.ReadAllText happen before the try and
                // surface unchanged.
                MainDAL.registerException(fileText);
                throw new Exception("LSO file cannot be parsed, try a different LSO file or report this issue to developer");
            }
            


        }
    }
}
