// Stand-in for Super Text Mesh's SuperTextMesh component (global namespace): a world text holding its string.
using UnityEngine;

public class SuperTextMesh : MonoBehaviour
{
    public string text = "";
}
