// Stand-in for Script#'s sscorlib: its attributes, Script, Number, RegularExpression and Type.SetField/DeleteField,
// with the script-object rules (members by name, expandos, conversions) that the other stand-in files share.
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using Generic = System.Collections.Generic;

namespace System.Runtime.CompilerServices
{
    public sealed class IgnoreNamespaceAttribute : Attribute { }
    public sealed class ImportedAttribute : Attribute { }
    public sealed class AlternateSignatureAttribute : Attribute { }
}

namespace System
{
    public class ReferenceError : Exception
    {
        public ReferenceError(string script) : base(script + " is not defined") { }
        public override string ToString() { return "ReferenceError: " + Message; }
    }

    public static class Script
    {
        public static bool IsValue(object o) { return o != null; }

        /// <summary>
        /// Script# writes the script of Literal into the JavaScript as it stands. Here only a few
        /// forms are understood: a /pattern/flags regex, "{n}.name = JSON value" assigned to an
        /// argument, "debugger" (which does nothing) and "arguments". Any other script throws
        /// ReferenceError.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static dynamic Literal(string script, params object[] args)
        {
            Match m;
            if ((m = Regex.Match(script, @"^/(.*)/(\w*)$")).Success) return new RegularExpression(m.Groups[1].Value, m.Groups[2].Value);
            if ((m = Regex.Match(script, @"^\{(\d+)\}\.(\w+)\s*=\s*(.+)$")).Success)
            {
                Scripting.Set(args[int.Parse(m.Groups[1].Value)], m.Groups[2].Value, Scripting.FromJson(JsonDocument.Parse(m.Groups[3].Value).RootElement));
                return null;
            }
            if (script == "debugger") return null;
            if (script != "arguments") throw new ReferenceError(script);
            // This gives a dictionary holding only callee, as the calling method's "Type.Method"
            // text, while JavaScript gives the arguments object with callee as the function
            // itself.
            MethodBase fn = new Diagnostics.StackFrame(1).GetMethod();
            return new Collections.Dictionary("callee", fn.DeclaringType.Name + "." + fn.Name);
        }

        // new Name().Method(), Name.Method or Name, the class found by its script (simple) name
        public static dynamic Eval(string script)
        {
            // JavaScript's eval runs any script; here anything outside these shapes throws
            // ReferenceError, and method names match ignoring case.
            Match m = Regex.Match(script, @"^(?:new\s+(\w+)\s*\(\)\.(\w+)\(\)|(\w+)(?:\.(\w+))?)$");
            Type type = m.Success ? AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.IsPublic && t.Name == m.Groups[1].Value + m.Groups[3].Value) : null;
            MethodInfo fn = type?.GetMethod(m.Groups[2].Value + m.Groups[4].Value, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (type == null || fn == null && m.Groups[2].Value + m.Groups[4].Value != "") throw new ReferenceError(script);
            if (m.Groups[1].Success) return fn.Invoke(Activator.CreateInstance(type), BindingFlags.DoNotWrapExceptions, null, null, null);
            return fn == null ? type : new ScriptValue(fn);
        }
    }

    public static class Number
    {
        // JavaScript's parseFloat: the longest number at the start, else NaN
        public static double ParseDouble(string s)
        {
            Match m = Regex.Match(s ?? "null", @"^\s*([+-]?(Infinity|(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?))");
            return m.Success ? double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : double.NaN;
        }
    }

    public sealed class RegularExpression
    {
        private readonly Regex _rx;
        private readonly bool _global;
        public int LastIndex;

        /// <summary>
        /// Only the g, i and m flags take effect, and the pattern is compiled as a .NET regex,
        /// whose syntax is not JavaScript's in every point.
        /// </summary>
        public RegularExpression(string pattern, string flags)
        {
            _global = flags.Contains('g');
            _rx = new Regex(pattern, (flags.Contains('i') ? RegexOptions.IgnoreCase : 0) | (flags.Contains('m') ? RegexOptions.Multiline : 0));
        }

        /// <summary>
        /// JavaScript's exec gives an array that also carries index and input, with undefined for
        /// unmatched groups; here it is a plain string array with null.
        /// </summary>
        public string[] Exec(string s)
        {
            s ??= "null";
            int start = _global ? LastIndex : 0;
            Match m = start <= s.Length ? _rx.Match(s, start) : Match.Empty;
            if (_global) LastIndex = m.Success ? m.Index + m.Length : 0;
            return m.Success ? m.Groups.Cast<Group>().Select(g => g.Success ? g.Value : null).ToArray() : null;
        }

        public bool Test(string s) { return Exec(s) != null; }
    }

    public static class ScriptTypeExtensions
    {
        extension(Type)
        {
            public static void DeleteField(object instance, string name) { Scripting.Delete(instance, name); }
            public static void SetField(object instance, string name, object value) { Scripting.Set(instance, name, value); }
        }
    }

    // a script value that converts to the type the code casts it to
    internal sealed class ScriptValue : DynamicObject
    {
        private readonly object _value;
        public ScriptValue(object value) { _value = value; }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            result = _value is MethodInfo fn ? Bind(fn, binder.Type) : Scripting.To(_value, binder.Type);
            return true;
        }

        // a delegate of the wanted type calling fn, its arguments cast as a script passes them
        private static Delegate Bind(MethodInfo fn, Type type)
        {
            ParameterExpression[] args = type.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            return Expression.Lambda(type, Expression.Call(fn, fn.GetParameters().Select((p, i) => i < args.Length
                ? (Expression)Expression.Convert(args[i], p.ParameterType) : Expression.Default(p.ParameterType))), args).Compile();
        }
    }

    internal interface IScriptObject
    {
        Generic.KeyValuePair<string, object>[] Entries();
        void Put(string key, object value);
        void Remove(string key);
    }

    internal static class Scripting
    {
        private static readonly ConditionalWeakTable<object, Collections.Dictionary> Expandos = new();

        // what a script sees on an object: its public fields and properties, then its expandos
        public static Generic.KeyValuePair<string, object>[] Entries(object o)
        {
            if (o is IScriptObject so) return so.Entries();
            Type t = o.GetType();
            return t.GetFields(BindingFlags.Public | BindingFlags.Instance).Select(f => Generic.KeyValuePair.Create(f.Name, f.GetValue(o)))
                .Concat(t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0)
                    .Select(p => Generic.KeyValuePair.Create(p.Name, p.GetValue(o))))
                .Concat(Expandos.TryGetValue(o, out Collections.Dictionary ex) ? Entries(ex) : []).ToArray();
        }

        public static void Set(object o, string name, object value)
        {
            const BindingFlags Member = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
            if (o is IScriptObject so) so.Put(name, value);
            else if (o.GetType().GetField(name, Member) is FieldInfo f) f.SetValue(o, To(value, f.FieldType));
            else if (o.GetType().GetProperty(name, Member) is PropertyInfo p) p.SetValue(o, To(value, p.PropertyType));
            else ((IScriptObject)Expandos.GetOrCreateValue(o)).Put(name, value);
        }

        public static void Delete(object o, string name)
        {
            if (o is IScriptObject so) so.Remove(name);
            else if (Expandos.TryGetValue(o, out Collections.Dictionary ex)) ((IScriptObject)ex).Remove(name);
        }

        // a script value as the .NET type the code expects: objects by their members, arrays item by item
        public static object To(object v, Type t)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return Text(v);
            if (t.IsPrimitive) return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
            if (t.IsArray)
            {
                object[] items = ((Collections.IEnumerable)v).Cast<object>().ToArray();
                Array a = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) a.SetValue(To(items[i], t.GetElementType()), i);
                return a;
            }
            object o = Activator.CreateInstance(t);
            foreach (Generic.KeyValuePair<string, object> e in Entries(v)) Set(o, e.Key, e.Value);
            return o;
        }

        // JavaScript's String(v)
        public static string Text(object v)
        {
            return v is bool b ? (b ? "true" : "false") : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Collections.Dictionary();
                    foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = FromJson(p.Value);
                    return d;
                case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToArray();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
