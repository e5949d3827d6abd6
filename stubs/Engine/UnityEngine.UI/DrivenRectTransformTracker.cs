// Plain stand-in of UnityEngine.DrivenRectTransformTracker (uGUI): marks driven RectTransform properties, which only the editor uses.
namespace UnityEngine
{
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        ScaleX = 32,
        ScaleY = 64,
        ScaleZ = 128,
        Scale = ScaleX | ScaleY | ScaleZ
    }

    public struct DrivenRectTransformTracker
    {
        // A player build keeps no record: driven properties only matter to the editor's saving.
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }

        public void Clear() { }
    }
}
