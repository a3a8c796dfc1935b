/*
 * Holds identifiers and mission details for one player, all as internal properties. The public
 * getters expose unit type, theater, task and enemy code to other assemblies. playerId is visible
 * there only through ToString, and initiatorId not at all.
 */
namespace CommonLib.DCSModels
{
    public class Player
    {
        internal int playerId { get; set; }
        internal int initiatorId { get; set; }

        internal string unitType { get; set; }
        internal string missionTheater { get; set; }
        internal string missionTask { get; set; }
        internal int enemyCode { get; set; }

        public override string ToString()
        {
            return playerId.ToString();
        }

        public string GetUnitType()
        {
            return unitType;
        }

        public string GetMissionTheater()
        {
            return missionTheater;
        }

        public string GetMissionTask()
        {
            return missionTask;
        }

        public int GetEnemyCode()
        {
            return enemyCode;
        }
    }
}
