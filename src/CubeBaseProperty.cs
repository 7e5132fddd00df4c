/*
 * Holds a cube's combat stats and turns them into attack power, range, speed and a launch velocity
 * for its projectiles. The constructor sets per-colour values from colorType and secondaryType:
 * force, aiming offsets, explosion range, and base power, range and speed. UpdateProperty then
 * replaces the base power with the colour's upgrade value, scaled by the card bonus. It also
 * doubles that value for ad or premium users, so AttackPower includes these only after it has run.
 * BulletForce fires either a straight shot toward GetAimPosition or a computed arc, depending on
 * the colour.
 */
using System;
using UnityEngine;

[Serializable]
public class CubeBaseProperty
{
    public CubeSetting.FightType fightTypeState;
    public int secondaryType = 1;
    public int starLevel = 1;
    public int cubeLevel = 1;
    public CubeSetting.ColorType colorType;
    /// <summary>
    /// Set by the constructor and then overwritten by UpdateProperty; the initializer value 1 only
    /// survives for a secondaryType outside 1 to 3 when UpdateProperty is never called.
    /// </summary>
    private double baseAttackPower = 1;
    private float baseAttackRange = 10;
    private float baseAttackSpeed = 10;
    private float bulletForce = 10f;
    public float lookAtSpeed = 8;
    public float faceToArea = 3;
    public float faceToYOffset = 1;

    /// <summary>
    /// True only for red, green and blue, which switches BulletForce from a fixed-speed straight
    /// shot to a computed initial velocity.
    /// </summary>
    private bool isDynamicForce;
    public float bulletExplosionRange;

    /// <summary>
    /// Each call starts again from the upgrade value, so repeated calls do not compound the
    /// bonuses, and the constructor's base power is discarded. Example: an upgrade value of 5 and a
    /// card bonus of 20 give 5 + 5 * 0.2 = 6.
    /// </summary>
    public void UpdateProperty()
    {
        baseAttackPower = GameSettings.UPGRADE_ADDITION(GetUpgradeType(colorType));

        var reinforcementValue = baseAttackPower;
        var cardsValue = GameSettings.CARDS_ADDITION(CardsData.CardType.CubeDamage) / 100d;
        baseAttackPower = reinforcementValue + reinforcementValue * cardsValue;

        // Either flag doubles the value once, not twice. With the 6 above this gives 12, and
        // AttackPower with starLevel 2 and cubeLevel 3 is then 2 * 12 * 3 = 72.
        if (SaveData.ADS_DOUBLE_ATTACK.VALUE || SaveData.IS_PREMIUM_USER.VALUE)
            baseAttackPower *= 2;
    }

    /// <summary>
    /// starLevel => star
    /// cubeLevel => The level of the upgrade cube
    /// </summary>
    public double AttackPower => starLevel * baseAttackPower * cubeLevel;

    /// <summary>
    /// Maps the four crystal colours to their upgrade entries for UpdateProperty.
    /// </summary>
    public UpgradeData.UpgradeDataType GetUpgradeType(CubeSetting.ColorType type)
    {
        switch (type)
        {
            case CubeSetting.ColorType.yellow:
                return UpgradeData.UpgradeDataType.YellowCrystal;
            case CubeSetting.ColorType.red:
                return UpgradeData.UpgradeDataType.RedCrystal;
            case CubeSetting.ColorType.green:
                return UpgradeData.UpgradeDataType.GreenCrystal;
            case CubeSetting.ColorType.blue:
                return UpgradeData.UpgradeDataType.BlueCrystal;
            // Orange, purple and any other colour fall back to the yellow upgrade.
            default:
                return UpgradeData.UpgradeDataType.YellowCrystal;
        }
    }

    /// <summary>
    /// Range and speed come only from the constructor and are never changed by UpdateProperty.
    /// Speed is CubeSetting.BASE_SPEED_TIME times a per-colour factor, such as 1.1 for yellow.
    /// </summary>
    public float AttackRange => baseAttackRange;

    public float AttackSpeed => baseAttackSpeed;

    public Vector3 BulletForce(Transform start, Transform final)
    {
        // The arc aims half a unit ahead of the target along its forward axis, without the
        // faceToYOffset lift used by the straight shot.
        if (isDynamicForce) return DLUtils.FindInitialVelocity(start.position, final.position + final.forward * 0.5f, 0f, 0.11f);//需要找到指定点的初速度,给与导弹打击效果
        // Straight shot: the unit direction to the aim point times bulletForce, for example 15 for
        // yellow and 200 for orange or purple.
        return (GetAimPosition(final) - start.position).normalized * bulletForce;
    }

    /// <summary>
    /// 获得攻击目标偏移校正
    /// </summary>
    public Vector3 GetAimPosition(Transform target)
    {
        // Example: a target at the origin facing +Z, with yellow's 0.7 offset, gives an aim point
        // of (0, 0.7, 0.5).
        return target.position + new Vector3(0, faceToYOffset, 0) + target.forward * 0.5f;
    }

    /// <summary>
    /// Fields that no branch sets keep their initializers. Orange and purple keep faceToArea 3,
    /// faceToYOffset 1, no explosion range and straight shots, while red, green and blue keep
    /// bulletForce 10.
    /// </summary>
    public CubeBaseProperty(CubeSetting.ColorType colorType, int secondaryType, int starLevel, int cubeLevel)
    {
        this.colorType = colorType;
        this.secondaryType = secondaryType;
        this.starLevel = starLevel;
        this.cubeLevel = cubeLevel;

        switch (colorType)
        {
            case CubeSetting.ColorType.yellow:
                bulletForce = 15;
                faceToArea = 3;
                faceToYOffset = 0.7f;
                bulletExplosionRange = 0;
                // Within yellow, red, green and blue, the three secondary types set identical
                // values. A secondaryType outside 1 to 3 leaves range 10 and speed 10.
                switch (secondaryType)
                {
                    case 1:
                        baseAttackPower = 4;
                        baseAttackRange = 8;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.1f;
                        break;
                    case 2:
                        baseAttackPower = 4;
                        baseAttackRange = 8;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.1f;
                        break;
                    case 3:
                        baseAttackPower = 4;
                        baseAttackRange = 8;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.1f;
                        break;
                }
                break;
            case CubeSetting.ColorType.red:
                isDynamicForce = true;
                faceToArea = 7;
                faceToYOffset = 3.5f;
                bulletExplosionRange = 4.2f;
                switch (secondaryType)
                {
                    case 1:
                        baseAttackPower = 3;
                        baseAttackRange = 12;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.35f;
                        break;
                    case 2:
                        baseAttackPower = 3;
                        baseAttackRange = 12;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.35f;
                        break;
                    case 3:
                        baseAttackPower = 3;
                        baseAttackRange = 12;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.35f;
                        break;
                }
                break;
            case CubeSetting.ColorType.green:
                isDynamicForce = true;
                faceToArea = 6;
                faceToYOffset = 1.8f;
                bulletExplosionRange = 2.6f;
                switch (secondaryType)
                {
                    case 1:
                        baseAttackPower = 2;
                        baseAttackRange = 9;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.48f;
                        break;
                    case 2:
                        baseAttackPower = 2;
                        baseAttackRange = 9;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.48f;
                        break;
                    case 3:
                        baseAttackPower = 2;
                        baseAttackRange = 9;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.48f;
                        break;
                }
                break;
            case CubeSetting.ColorType.blue:
                isDynamicForce = true;
                faceToArea = 6;
                faceToYOffset = 1.8f;
                bulletExplosionRange = 2.6f;
                switch (secondaryType)
                {
                    case 1:
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.3f;
                        break;
                    case 2:
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.3f;
                        break;
                    case 3:
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 0.3f;
                        break;
                }
                break;

            // Orange and purple differ by secondaryType only in power, which is 1 for type 1 and 2
            // otherwise.
            case CubeSetting.ColorType.orange:
                switch (secondaryType)
                {
                    case 1:
                        bulletForce = 200;
                        baseAttackPower = 1;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                    case 2:
                        bulletForce = 200;
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                    case 3:
                        bulletForce = 200;
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                }
                break;
            case CubeSetting.ColorType.purple:
                switch (secondaryType)
                {
                    case 1:
                        bulletForce = 200;
                        baseAttackPower = 1;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                    case 2:
                        bulletForce = 200;
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                    case 3:
                        bulletForce = 200;
                        baseAttackPower = 2;
                        baseAttackRange = 7;
                        baseAttackSpeed = CubeSetting.BASE_SPEED_TIME * 1.2f;
                        break;
                }
                break;
        }
    }
}
