// Plain stand-in of Unity's Android bridge and the device behind it (Android JNI): java.lang.String/Integer and java.util.HashMap hold real values; the game's native Pay and Statistics classes print each call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

#pragma warning disable CS8981
    [StructLayout(LayoutKind.Explicit)]
    public struct jvalue
    {
        [FieldOffset(0)] public bool z;
        [FieldOffset(0)] public int i;
        [FieldOffset(0)] public long j;
        [FieldOffset(0)] public float f;
        [FieldOffset(0)] public double d;
        [FieldOffset(0)] public IntPtr l;
    }

    public class AndroidJavaObject
    {
        internal readonly string m_ClassName;
        internal readonly object m_Value;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
            // Unlike Unity, which creates any Java class through JNI, only java.lang.String,
            // java.lang.Integer and java.util.HashMap can be made here; other class names throw.
            m_Value = JavaDevice.New(className, JavaDevice.ToJava(args));
        }

        internal AndroidJavaObject(string className, object value, bool wrap)
        {
            m_ClassName = className;
            m_Value = value;
        }

        public void CallStatic(string methodName, params object[] args) { JavaDevice.Call(m_ClassName, null, methodName, JavaDevice.ToJava(args)); }
        /// <summary>
        /// The pointer is a one-based index into this stub's reference table, not a JNI reference
        /// as in Unity.
        /// </summary>
        public IntPtr GetRawObject() { return JavaDevice.Ref(m_Value); }
        public IntPtr GetRawClass() { return JavaDevice.Ref(JavaDevice.ClassOf(m_ClassName)); }
        public override string ToString() { return JavaDevice.Text(m_Value); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// Unity's AndroidJavaClass looks the class up and throws when it is missing; this stub
        /// checks nothing.
        /// </summary>
        public AndroidJavaClass(string className) : base(className, null, true) { }

        // Stand-in only: the host's `answer yes|no` answers the open native quit dialog.
        public static void AnswerDialog(bool yes)
        {
            var listener = JavaDevice.s_QuitListener;
            JavaDevice.s_QuitListener = null;
            if (listener == null)
                Console.WriteLine("[android] no dialog is open");
            else
                listener.Invoke("onQuitCallBack", new object[] { yes });
        }
    }

    public class AndroidJavaProxy
    {
        public readonly AndroidJavaClass javaInterface;

        public AndroidJavaProxy(string javaInterface) { this.javaInterface = new AndroidJavaClass(javaInterface); }

        public virtual AndroidJavaObject Invoke(string methodName, object[] args)
        {
            var method = Messages.Find(GetType(), methodName, args.Length);
            if (method == null) throw new Exception("No such proxy method: " + javaInterface.m_ClassName + "." + methodName);
            var result = method.Invoke(this, args);
            return result == null ? null : result as AndroidJavaObject ?? new AndroidJavaObject(result.GetType().Name, result, true);
        }

        public override string ToString() { return javaInterface.m_ClassName; }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature = "", bool isStatic = false)
        {
            var cls = (JavaDevice.JavaClass)JavaDevice.Deref(javaClass);
            return JavaDevice.Ref(new JavaDevice.JavaMethod { ClassName = cls.Name, Name = methodName, Signature = signature });
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            var values = new jvalue[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                object a = args[i];
                if (a is bool z) values[i].z = z;
                else if (a is int n) values[i].i = n;
                else if (a is long j) values[i].j = j;
                else if (a is float f) values[i].f = f;
                else if (a is double d) values[i].d = d;
                else if (a is AndroidJavaObject o) values[i].l = o.GetRawObject();
                else values[i].l = JavaDevice.Ref(a);
            }
            return values;
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            var method = (JavaDevice.JavaMethod)JavaDevice.Deref(methodID);
            var sig = method.Signature ?? "";
            var javaArgs = new List<object>();
            // Unlike JNI, every argument is read as an object reference, one per ';' in the
            // signature, so primitive parameters are not decoded.
            for (int p = sig.IndexOf('(') + 1, k = 0; p > 0 && p < sig.Length && sig[p] != ')'; k++)
            {
                javaArgs.Add(JavaDevice.Deref(args[k].l));
                p = sig.IndexOf(';', p) + 1;
            }
            return JavaDevice.Ref(JavaDevice.Call(method.ClassName, JavaDevice.Deref(obj), method.Name, javaArgs.ToArray()));
        }
    }

    static class JavaDevice
    {
        internal sealed class JavaClass { public string Name; }
        internal sealed class JavaMethod { public string ClassName, Name, Signature; }

        static readonly List<object> s_Refs = new List<object>();
        static readonly Dictionary<object, IntPtr> s_RefIds = new Dictionary<object, IntPtr>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<string, JavaClass> s_Classes = new Dictionary<string, JavaClass>();
        internal static AndroidJavaProxy s_QuitListener;

        internal static IntPtr Ref(object value)
        {
            if (value == null) return IntPtr.Zero;
            IntPtr id;
            if (s_RefIds.TryGetValue(value, out id)) return id;
            s_Refs.Add(value);
            return s_RefIds[value] = (IntPtr)s_Refs.Count;
        }

        internal static object Deref(IntPtr id) { return id == IntPtr.Zero ? null : s_Refs[(int)id - 1]; }

        internal static JavaClass ClassOf(string name)
        {
            JavaClass c;
            if (!s_Classes.TryGetValue(name, out c)) s_Classes[name] = c = new JavaClass { Name = name };
            return c;
        }

        internal static object[] ToJava(object[] args)
        {
            return (args ?? new object[0]).Select(a => a is AndroidJavaObject o ? o.m_Value : a).ToArray();
        }

        internal static object New(string className, object[] args)
        {
            switch (className)
            {
                case "java.lang.String":
                    return args.Length == 0 ? "" : Text(args[0]);
                case "java.lang.Integer":
                    if (args[0] is int n) return n;
                    int parsed;
                    if (!int.TryParse(Text(args[0]), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out parsed))
                        throw new AndroidJavaException("java.lang.NumberFormatException: For input string: \"" + Text(args[0]) + "\"");
                    return parsed;
                case "java.util.HashMap":
                    return new JavaHashMap();
            }
            throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        internal static object Call(string className, object target, string method, object[] args)
        {
            if (target is JavaHashMap map)
            {
                // A map answers only put here, and any other method throws NoSuchMethodError,
                // where java.util.HashMap has the full API.
                if (method == "put") return map.Put(args[0], args[1]);
            }
            else if (target != null && method == "toString")
                return Text(target);
            else if (target == null && className.StartsWith("com.zenbevik.natives.", StringComparison.Ordinal))
            {
                // Calls to the game's native classes reach no device: each is printed and returns
                // null.
                Console.WriteLine("[android] " + className + "." + method + "(" + string.Join(", ", args.Select(Text)) + ")");
                // onBackPressed keeps the listener for AnswerDialog instead of showing a native
                // dialog, and doPay at once reports a failed payment.
                if (className == "com.zenbevik.natives.Pay" && method == "onBackPressed")
                {
                    s_QuitListener = (AndroidJavaProxy)args[0];
                    Console.WriteLine("[android] quit dialog: answer yes|no");
                }
                else if (className == "com.zenbevik.natives.Pay" && method == "doPay")
                    args.OfType<AndroidJavaProxy>().First().Invoke("onPayFinish", new object[] { false, "unpaid" });
                return null;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method \"" + method + "\" in class " + className);
        }

        // Java's String.valueOf.
        internal static string Text(object value)
        {
            if (value == null) return "null";
            if (value is bool b) return b ? "true" : "false";
            if (value is double || value is float)
            {
                double d = Convert.ToDouble(value);
                return d == Math.Floor(d) && !double.IsInfinity(d) ? d.ToString("0.0", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // java.util.HashMap: toString lists the pairs in the order they were put.
        sealed class JavaHashMap
        {
            readonly List<KeyValuePair<object, object>> m_Entries = new List<KeyValuePair<object, object>>();

            public object Put(object key, object value)
            {
                int i = m_Entries.FindIndex(e => Equals(e.Key, key));
                if (i >= 0)
                {
                    var old = m_Entries[i].Value;
                    m_Entries[i] = new KeyValuePair<object, object>(key, value);
                    return old;
                }
                m_Entries.Add(new KeyValuePair<object, object>(key, value));
                return null;
            }

            public override string ToString()
            {
                return "{" + string.Join(", ", m_Entries.Select(e => Text(e.Key) + "=" + Text(e.Value))) + "}";
            }
        }
    }
}
