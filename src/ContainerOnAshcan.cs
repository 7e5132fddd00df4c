using UnityEngine;

/// <summary>
/// The sell bin. A cube dropped here is sold; while it sits here as a child, no cube can be bought.
/// </summary>
public class ContainerOnAshcan : MonoBehaviour
{
}
