/*
 * Tests for the LSO grade models and Mission. The connection is set up as in DatabaseTests,
 * because a failed parse is logged to the database and a mission loads its aircraft from it.
 */
using CommonLib.DataAccessLayer;
using CommonLib.DCSModels;
using System;
using System.IO;
using Xunit;

namespace CommonLib.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// One fixed time for every model, so formatted output is predictable.
        /// </summary>
        private static readonly DateTime when = new DateTime(2026, 3, 14, 15, 9, 0);

        public ModelTests()
        {
            DatabaseTests.useLocalServer();
        }

        [Fact]
        public void lsoGradeReadsGradeAndPoints()
        {
            // The text after "GRADE:" becomes fullGrade and the part before " : " becomes the
            // grade; this grade maps to 5 points.
            LsoGrade ok = new LsoGrade("LSO: GRADE:_OK_ : OKT", when, when);
            Assert.Equal("_OK_", ok.grade);
            Assert.Equal(5, ok.points);
            Assert.Equal("_OK_ : OKT", ok.fullGrade);
            Assert.Equal("LSO: GRADE: _OK_ : OKT", ok.ToString());

            // Grade "--" is stored as "---" and scores 2.
            LsoGrade noGrade = new LsoGrade("LSO: GRADE:-- : LIG", when, when);
            Assert.Equal("---", noGrade.grade);
            Assert.Equal(2, noGrade.points);

            LsoGrade noCount = new LsoGrade("NC", when, when);
            Assert.Equal("NC", noCount.grade);
            Assert.Equal(0, noCount.points);

            // A fourth argument replaces the points derived from the grade.
            LsoGrade handedIn = new LsoGrade("LSO: GRADE:B : BOLTER", when, when, 3.5);
            Assert.Equal("B", handedIn.grade);
            Assert.Equal(3.5, handedIn.points);
        }

        [Fact]
        public void lsoPersonalFileReadsLastLine()
        {
            string path = Path.GetTempFileName();
            // Columns 16 to 18 hold grade, points and comment; the trailing blank line is ignored
            // and only the last data row is kept.
            File.WriteAllText(path,
                "a,b,c,d,e,f,g,h,i,j,k,l,m,n,o,grade,points,comment\r\n" +
                "1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,OK,2.0,(LUL)X\r\n" +
                "1,2,3,4,5,6,7,8,9,10,11,12,13,14,15,_OK_,4.5,OKT\r\n\r\n");

            LSOPersonalFile file = new LSOPersonalFile(path, when, when);

            Assert.Single(file.LSO);
            Assert.Equal("_OK_", file.LSO[0].grade);
            Assert.Equal(4.5, file.LSO[0].points);
            // fullGrade joins the grade and the comment column with " : ".
            Assert.Equal("_OK_ : OKT", file.LSO[0].fullGrade);
            File.Delete(path);
        }

        [Fact]
        public void lsoPersonalFileThatCannotBeParsedIsRegistered()
        {
            string path = Path.GetTempFileName();
            // The GUID makes the file text unique, so exactly one exceptions row can match it.
            string text = "header\n" + Guid.NewGuid().ToString("N") + ",too,short\n";
            File.WriteAllText(path, text);

            Exception e = Assert.Throws<Exception>(() => new LSOPersonalFile(path, when, when));

            Assert.StartsWith("LSO file cannot be parsed", e.Message);
            Assert.Equal("1", new Database().queryCommandScalar("SELECT COUNT(*) FROM exceptions WHERE text = @param0", new string[] { text }));
            File.Delete(path);
        }

        [Fact]
        public void missionLooksUpItsAircraft()
        {
            string name = DatabaseTests.uniqueName();
            int aircraftId = DatabaseTests.insertAircraft(name);

            Mission mission = new Mission(1, 2, aircraftId, when, when, 75, "CASE I recovery");

            Assert.Equal(name, mission.aircraft.name);
            // The expected text is day-month-year and time, then the number passed before the
            // description with an apostrophe, then the aircraft name.
            Assert.Equal("14-03-2026 - 15:09 - 75' - " + name, mission.ToString());
        }
    }
}
