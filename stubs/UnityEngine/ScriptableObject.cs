// Stand-in for Unity's ScriptableObject (data assets; Resources.Load fills them from JSON).
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
