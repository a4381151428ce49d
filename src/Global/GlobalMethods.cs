using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Xml;
using UnityEngine;

namespace Global
{
    public class GlobalMethods
    {
        #region XML METHODS

        public enum TREASURE_TYPE { COMMON, MAGICAL, RARE, EPIC, LEGENDARY, SET }


        /// <summary>Gets the children of the node named screenName in the loaded languageXML</summary>
        public static int TotalChildrenNodes(string screenName)
        {
            XmlNodeList toSearch = LM.XMLDoc.GetElementsByTagName("pantalla");

            int numChildren = 0;

            foreach (XmlNode x in toSearch)
            {
                if (x.Attributes["id"].Value == screenName)
                {
                    numChildren = x.ChildNodes.Count;
                }
            }

            return numChildren;
        }
        #endregion
        #region RANDOM METHODS

        static System.Random rand = new System.Random();

        /// <summary>Gets a random double between min and max values.</summary>
        public static double GetRandomDouble(double min, double max)
        {
            return rand.NextDouble() * (max - min) + min;
        }
        #endregion

        #region METHODS SPECIFIC TO COMPARE/CALCULATE THE MONEY MADE IN AN IDLE PERIOD
        /// <summary>
        /// Gets the total gold that player would have obtained during idle period.
        /// </summary>
        public static double GetMoneyMadePerSecond(int seconds)
        {
            //Difference between GetEnemyHealth script and this script -> DAMAGE. We can't create a dependency between scripts. So it has to be doubled
            double enemyHealth = System.Math.Ceiling(10 * (System.Math.Pow(1.6f, (System.Math.Min(LevelController.worldLevel, 140) - 1)) + System.Math.Min(LevelController.worldLevel, 140) - 1) * (System.Math.Pow(1.15f, (System.Math.Max(LevelController.worldLevel - 140, 0)))));

            double moneyPerEnemy = System.Math.Ceiling(((enemyHealth / 15) * (System.Math.Min(3, (System.Math.Pow(1.025f, (System.Math.Max(0, LevelController.worldLevel - 75)))))) * GameController.GetGlobalGold()));


            double gold = ((seconds / ((enemyHealth / GameController.dps) + 1)) * moneyPerEnemy);

            return gold;
        }

        /// <summary>
        /// Gets the total gold of the highest enemy in the level
        /// </summary>
        public static double GetHighestEnemyCoinValue()
        {
            //Difference between GetEnemyHealth script and this script -> DAMAGE. We can't create a dependency between scripts. So it has to be doubled
            double enemyHealth = System.Math.Ceiling(10 * (System.Math.Pow(1.6f, (System.Math.Min(LevelController.worldLevel, 140) - 1)) + System.Math.Min(LevelController.worldLevel, 140) - 1) * (System.Math.Pow(1.15f, (System.Math.Max(LevelController.worldLevel - 140, 0)))));

            double moneyPerEnemy = System.Math.Ceiling(((enemyHealth / 15) * (System.Math.Min(3, (System.Math.Pow(1.025f, (System.Math.Max(0, LevelController.worldLevel - 75)))))) * GameController.GetGlobalGold() * GameController.GetGoldVideoBonus()));


            return moneyPerEnemy;
        }

        /// <summary>
        /// Calculate total damage needed to kill last enemy in zone;
        /// </summary>
        public static double GetDamageToKillHighestEnemy()
        {

            double enemyHealth = System.Math.Ceiling((10 * (System.Math.Pow(1.6f, (System.Math.Min(LevelController.worldLevel, 140) - 1)) + System.Math.Min(LevelController.worldLevel, 140) - 1)) * (System.Math.Pow(1.15f, (System.Math.Max(LevelController.worldLevel - 140, 0)))));

            return enemyHealth;
        }
        #endregion

        #region TIME METHODS
        public static void SaveCurrentTime(DateTime currentTime)
        {
            ObscuredPrefs.SetString(GlobalConstants.LAST_SAVED_TIME, currentTime.ToBinary().ToString());
        }

        public static DateTime GetCurrentTime()
        {
            return System.DateTime.Now;
        }

        /// <summary>
        /// Converts a previously saved key into a DateTime object
        /// </summary>
        public static DateTime ConvertKeyToDateTime(string savedKey)
        {
            long binarySavedTime = Convert.ToInt64(savedKey);

            return DateTime.FromBinary(binarySavedTime);
        }

        public static TimeSpan CalculateTimeDifference(DateTime currentTime, DateTime oldTime)
        {
            return currentTime.Subtract(oldTime);
        }
        #endregion
    }
}
