using brivario.achievement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the three daily task slots under the task window's "TaskList"; UITaskAndAchieve fills it
/// and wires its button.
/// </summary>
public class TaskListItem : MonoBehaviour
{
    public Task task;

    public Button rewardButton;

    public Text buttonText;

    public EnergyBar progressBar;

    public GameObject coinBonusView;

    public GameObject gemBonusView;

    public Text valueLabel;

    public Text descLabel;
}
