/*
 * Enums selecting compact or indented text and array or object containers.
 */
namespace SimpleJSON
{
    public enum JSONTextMode { 
        Compact, Indent 
    }
    public enum JSONContainerType { 
        Array, Object
    }
}
