// Plain stand-in of the FSM variable types (PlayMaker): named values that action fields hold or bind to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        public string Name;
        public bool UseVariable;

        public bool IsNone => UseVariable && string.IsNullOrEmpty(Name);
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        public float Value;
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        public int Value;
        public FsmInt() { }
        /// <summary>
        /// Only Value is copied here, so Name and UseVariable keep their defaults and a copy of a
        /// bound variable is left unbound; PlayMaker's copy constructors, here and in FsmBool and
        /// FsmVector2, also copy the variable's name and binding.
        /// </summary>
        public FsmInt(FsmInt source) { Value = source.Value; }
        public static implicit operator FsmInt(int value) => new FsmInt { Value = value };
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        public bool Value;
        public FsmBool() { }
        public FsmBool(FsmBool source) { Value = source.Value; }
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        public string Value = "";
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    [Serializable]
    public class FsmVector2 : NamedVariable
    {
        public Vector2 Value;
        public FsmVector2() { }
        public FsmVector2(FsmVector2 source) { Value = source.Value; }
        public static implicit operator FsmVector2(Vector2 value) => new FsmVector2 { Value = value };
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        public Vector3 Value;
        public static implicit operator FsmVector3(Vector3 value) => new FsmVector3 { Value = value };
    }

    [Serializable]
    public class FsmColor : NamedVariable
    {
        public Color Value;
        public static implicit operator FsmColor(Color value) => new FsmColor { Value = value };
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
        public static implicit operator FsmGameObject(GameObject value) => new FsmGameObject { Value = value };
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        public UnityEngine.Object Value;
        public static implicit operator FsmObject(UnityEngine.Object value) => new FsmObject { Value = value };
    }

    [Serializable]
    public class FsmEnum : NamedVariable
    {
        enum None { None }

        public string EnumName;
        public int IntValue;
        [NonSerialized] Type enumType;
        [NonSerialized] string enumTypeFor;

        public Type EnumType
        {
            get
            {
                if (enumType == null || enumTypeFor != EnumName)
                {
                    enumType = FindEnum(EnumName) ?? typeof(None);
                    enumTypeFor = EnumName;
                }
                return enumType;
            }
            set
            {
                enumType = value;
                EnumName = enumTypeFor = value?.FullName;
            }
        }

        public Enum Value
        {
            get => (Enum)Enum.ToObject(EnumType, IntValue);
            set
            {
                if (value == null) return;
                EnumType = value.GetType();
                IntValue = Convert.ToInt32(value);
            }
        }

        static Type FindEnum(string name) => AssetLoader.FindType(name, typeof(Enum));
    }

    // Values is built from whichever typed list the data gives.
    [Serializable]
    public class FsmArray : NamedVariable
    {
        public UnityEngine.Object[] ObjectValues;
        public string[] StringValues;
        public float[] FloatValues;
        public int[] IntValues;
        public Vector2[] Vector2Values;
        public Vector3[] Vector3Values;
        [NonSerialized] object[] values;
        [NonSerialized] bool loaded;

        public object[] Values
        {
            get
            {
                if (!loaded)
                {
                    loaded = true;
                    values = Box(ObjectValues) ?? Box(StringValues) ?? Box(FloatValues) ?? Box(IntValues)
                        ?? Box(Vector2Values) ?? Box(Vector3Values) ?? new object[0];
                }
                return values;
            }
            set { loaded = true; values = value; }
        }

        public int Length => Values?.Length ?? 0;

        public object Get(int index) => Values[index];

        public void Set(int index, object value) => Values[index] = value;

        public void Resize(int newLength)
        {
            var resized = Values ?? new object[0];
            Array.Resize(ref resized, newLength);
            Values = resized;
        }

        public void Reset() => Values = new object[0];

        static object[] Box<T>(T[] array) => array == null ? null : array.Select(v => (object)v).ToArray();
    }

    // An argument handed on from the FSM: the value of its variable of that name and type.
    [Serializable]
    public class FsmVar
    {
        public string variableName;
        public VariableType type;

        internal object GetValue(Fsm fsm)
        {
            var variableType = typeof(NamedVariable).Assembly.GetType(typeof(NamedVariable).Namespace + ".Fsm" + type);
            var variable = fsm.FindVariable(variableName, variableType);
            return variable == null ? null : variableType.GetField("Value").GetValue(variable);
        }
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    [Serializable]
    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption;
        public FsmGameObject GameObject = new FsmGameObject();
    }

    [Serializable]
    public class FsmEvent
    {
        public string Name;
        public FsmEvent() { }
        public FsmEvent(string name) { Name = name; }
    }

    [Serializable]
    public class FsmVariables
    {
        public FsmFloat[] FloatVariables;
        public FsmInt[] IntVariables;
        public FsmBool[] BoolVariables;
        public FsmString[] StringVariables;
        public FsmVector2[] Vector2Variables;
        public FsmVector3[] Vector3Variables;
        public FsmColor[] ColorVariables;
        public FsmGameObject[] GameObjectVariables;
        public FsmObject[] ObjectVariables;
        public FsmEnum[] EnumVariables;
        public FsmArray[] ArrayVariables;

        IEnumerable<NamedVariable> All => new NamedVariable[][] { FloatVariables, IntVariables, BoolVariables, StringVariables,
            Vector2Variables, Vector3Variables, ColorVariables, GameObjectVariables, ObjectVariables, EnumVariables, ArrayVariables }
            .Where(list => list != null).SelectMany(list => list);

        public FsmArray GetFsmArray(string name) => Get<FsmArray>(name) ?? Detached<FsmArray>(name);

        internal NamedVariable Find(string name, Type type) => All.FirstOrDefault(v => v != null && v.Name == name && v.GetType() == type);

        internal T Get<T>(string name) where T : NamedVariable => (T)Find(name, typeof(T));

        internal static T Detached<T>(string name) where T : NamedVariable, new() => new T { Name = name, UseVariable = true };
    }
}
