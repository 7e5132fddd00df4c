// Stand-in for Energy Bar Toolkit's EnergyBar (global namespace): a bar's minimum, maximum and current value.
using UnityEngine;

public class EnergyBar : MonoBehaviour
{
    public int valueMin = 0;
    public int valueMax = 100;
    public int valueCurrent = 0;

    public void SetValueMax(int value)
    {
        valueMax = value;
    }

    public void SetValueCurrent(int value)
    {
        valueCurrent = value;
    }
}
