// Plain stand-in of the action attributes and enums (PlayMaker): editor hints on actions and their fields.
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { Player }

    public enum UIHint { Variable, Tag, Layer }

    /// <summary>
    /// Only five members, where PlayMaker's VariableType also has Float, Int, Bool, Color and
    /// others, so these members have other numeric values than PlayMaker's.
    /// </summary>
    public enum VariableType { GameObject, String, Vector2, Vector3, Object }

    public enum Trigger2DType { OnTriggerEnter2D, OnTriggerStay2D, OnTriggerExit2D }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RequiredFieldAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        public ArrayEditorAttribute(VariableType variableType, string elementName = "", int fixedSize = 0, int minSize = 0, int maxSize = 65536) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public Type ObjectType { get; }
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        public CheckForComponentAttribute(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { }
    }
}
