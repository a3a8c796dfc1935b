/*
 * Plain data holder for one aircraft row: its id and name.
 */
namespace CommonLib.DCSModels
{
    public class Aircraft
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
