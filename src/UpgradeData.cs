/*
 * Holds an asset-backed array of upgrade definitions, each with a type, text terms, a level cap,
 * base damage and price, and per-level key point arrays.
 */
using System;
using UnityEngine;

public class UpgradeData : ScriptableObject
{
    public const string CSVName = "UpgradeData.csv";

    public Data[] m_Data;


    public enum UpgradeDataType
    {
        /// <summary>
        /// Numbering starts at 1, so a default value of 0 matches no named member.
        /// </summary>
        CubeCrater = 1,
        YellowCrystal = 2,
        RedCrystal = 3,
        GreenCrystal = 4,
        BlueCrystal = 5
    }

    [Serializable]
    public class Data
    {
        public UpgradeDataType upgradeDataType;
        public Sprite icon;
        public string nameTerm;
        public string descriptionTerm;
        public string featureDesTerm;
        public string keyPointsTerm;
        public int maxLevel;
        public uint baseDamage;
        public uint basePrice;
        public int[] levelKeyPoints;
        public int[] levelKeyPointBonus;
        [NonSerialized]
        public bool isExpand;
    }
}
