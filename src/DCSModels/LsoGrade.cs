/*
 * Holds one landing grade and derives a short grade token and a score from text shaped like "LSO:
 * GRADE:<grade> : <rest>". The constructor normalises the text and stores it without the prefix as
 * fullGrade. It then calls extractGrade, which scores the token from a fixed table; explicit
 * points from the caller override that score afterwards.
 */
using System;
namespace CommonLib.DCSModels
{
    public class LsoGrade
    {
        public DateTime datetime { get; set; }
        public DateTime timestamp { get; set; }
        public string grade { get; set; }
        public string fullGrade { get; set; }
        public double points { get; set; }

        public LsoGrade(string inputGrade, DateTime datetimeIn, DateTime timestampIn, double pointsIn = -1)
        {
            // "--" is widened to "---" so that the table in extractGrade, which only knows "---",
            // scores it 2.
            if (inputGrade.StartsWith("LSO: GRADE:-- :"))
                inputGrade = inputGrade.Replace("LSO: GRADE:-- :", "LSO: GRADE:--- :");

            datetime = datetimeIn;
            timestamp = timestampIn;
            fullGrade = inputGrade.Replace("LSO: GRADE:", "").Trim();
            // Reset to -1 before extractGrade so that its table always runs. A caller's pointsIn
            // then overwrites that result, which means -1 itself cannot be passed as a real score.
            points = -1;
            grade = extractGrade(inputGrade.Trim()).Trim();   
            if (pointsIn != -1)
            {
                points = pointsIn;
            }          
        }

        public override string ToString()
        {
            return "LSO: GRADE: " + fullGrade;
        }

        /// <summary>
        /// Splits on spaces and colons and returns the token right after "GRADE". For "LSO:
        /// GRADE:OK : X" the tokens are LSO, "", GRADE, OK, "", "", X, so OK is returned and scores
        /// 4. An "NC" token before any "GRADE" returns NC with 0 points. With neither token, null
        /// comes back and the constructor's Trim throws NullReferenceException.
        /// </summary>
        private string extractGrade(string fullGradeIn)
        {
            //LSO: GRADE:-- : OKT
            char[] sep = new char[] { ' ', ':' };
            string[] x = fullGradeIn.Split(sep);
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i].Trim() == "GRADE")
                {
                    string grade = x[i + 1].Trim();
                    if (points == -1)
                    {
                        switch (grade)
                        {
                            case "WO":
                                points = 1; 
                                break;
                            case "OWO":
                                points = 2;
                                break;
                            case "_OK_":
                                points = 5;
                                break;
                            case "OK":
                                points = 4;
                                break;
                            case "(OK)":
                                points = 3;
                                break;
                            case "---":
                                points = 2;
                                break;
                            case "C":
                                points = 0;
                                break;
                            case "B":
                                points = 2.5;
                                break;
                            case "NC":                              
                                points = 0;
                                break;
                            // Unknown tokens score 0, including the empty token produced by a
                            // space right after "GRADE:".
                            default:
                                points = 0;
                                break;
                        }
                    }
                    
                    return grade;
                }
                else if (x[i].Trim() == "NC")
                {
                    points = 0;
                    return "NC";
                }
            }
            return null;
        }
    }
}
