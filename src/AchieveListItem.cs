using brivario.achievement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the achievement list; UITaskAndAchieve fills it and wires its button. The button's
/// label is its child "Text".
/// </summary>
public class AchieveListItem : MonoBehaviour
{
    public Achievement achievement;

    public Button rewardButton;

    public EnergyBar progressBar;

    public GameObject coinBonusView;

    public GameObject gemBonusView;

    public Text valueLabel;

    public Text descLabel;
}
