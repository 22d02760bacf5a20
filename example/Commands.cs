// The host's input: one command a line, as a player's clicks and keys, the engine or another client would give them.
//   Name.Method args    calls a method, public or not, of the script on the scene object Name, or a static method of the type Name
//   Name.Field = value  sets a field (on a UILabel or UIInput field, its text)
//   ? Name.Field        prints the value: a label's text, a GameObject's active state, a number
//   frames N            runs N frames of 0.1 s
//   key K / up K        presses or releases a key
//   touch X Y PHASE     one touch at (X, Y) in the phase (Began, Moved, Stationary, Ended); `touch` alone lifts every touch
//   touch X Y PHASE FINGER ...  several touches, each with its finger's id (one touch without it is finger 0)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
    /// <summary>
    /// IgnoreCase lets command words match members in any case; Find adds DeclaredOnly so each type
    /// in the base chain is searched on its own.
    /// </summary>
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase;

    /// <summary>
    /// Returns the text to print, or null when there is nothing to print. Blank lines and lines
    /// starting with # do nothing. Every failure becomes a single "error: Type: message" string
    /// instead of escaping, so the input loop keeps reading.
    /// </summary>
    public static string Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return null;
        try
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "frames":
                    // A bare "frames" runs one frame; "frames 5" advances 0.5 s of game time in
                    // five steps.
                    int count = words.Length > 1 ? int.Parse(words[1]) : 1;
                    for (int i = 0; i < count; i++)
                        EngineHost.Frame(0.1f);
                    return null;
                case "key":
                case "up":
                    // Key names are lowercased; "key" passes true for pressed, "up" false.
                    EngineHost.SetKey(words[1].ToLowerInvariant(), words[0] == "key");
                    return null;
                case "touch":
                    List<Touch> touches = new List<Touch>();
                    // Each touch takes four words starting at index 1, and the loop needs at least
                    // X, Y and PHASE. "touch 10 20 Began" gives one touch with finger 0, and
                    // "touch 1 2 Began 0 3 4 Moved 1" gives two touches with fingers 0 and 1. The
                    // phase goes through Parse, so its case does not matter.
                    for (int i = 1; i + 2 < words.Length; i += 4)
                        touches.Add(new Touch { position = new Vector2(Number(words[i]), Number(words[i + 1])), phase = (TouchPhase)Parse(words[i + 2], typeof(TouchPhase)),
                            fingerId = i + 3 < words.Length ? int.Parse(words[i + 3]) : 0 });
                    EngineHost.SetTouches(touches.ToArray());
                    return null;
                case "?":
                    // The "?" must be its own word, since the switch looks at the first split
                    // word.
                    return Format(Get(line.Substring(1).Trim()));
            }
            // Keywords are checked first, so an assignment can't start with one. The " = " needs
            // spaces on both sides and a path before it, and the value keeps everything after it,
            // inner spaces included.
            int equals = line.IndexOf(" = ");
            if (equals > 0)
            {
                Set(line.Substring(0, equals).Trim(), line.Substring(equals + 3));
                return null;
            }
            // Anything else is a call: the first word is the dotted path, the remaining text holds
            // the arguments.
            return Call(words[0], line.Substring(words[0].Length).Trim());
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown by the invoked code; unwrapping makes the error
            // line name the game's own exception.
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return "error: " + e.GetType().Name + ": " + e.Message;
        }
    }

    // The first word names a scene object (its script of that name, else the object) or a type, UnityEngine's by short name (its statics, else its Instance).
    static object Root(string name, out Type type)
    {
        GameObject found = EngineHost.Find(name);
        if (found != null)
        {
            // A script whose type name equals the object's name wins, so the object "UI_HUDCombat"
            // yields its UI_HUDCombat component; otherwise the GameObject itself is the root.
            Component script = found.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name);
            object target = (object)script ?? found;
            type = target.GetType();
            return target;
        }
        // Each loaded assembly is tried with the plain name, then with the UnityEngine prefix. A
        // type root returns null as its object, so its members are reached as statics or through
        // Instance.
        type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).FirstOrDefault(t => t != null);
        if (type == null)
            throw new ArgumentException("no scene object or type named " + name);
        return null;
    }

    // Walks Name.Member.Member; a GameObject hands an unknown member to the first of its scripts that has it.
    static object Walk(string path, out object owner, out MemberInfo member)
    {
        string[] parts = path.Split('.');
        Type type;
        object current = Root(parts[0], out type);
        owner = null;
        member = null;
        for (int i = 1; i < parts.Length; i++)
        {
            // When the last part names a method, Walk stops here with owner and member set, so
            // Call can invoke it. A method in the middle of a path reaches Read and fails as "is a
            // method".
            owner = Holder(current, ref type, parts[i], out member);
            if (i == parts.Length - 1 && member is MethodInfo)
                return null;
            current = Read(owner, member);
            // A null value continues as object, so any further part fails with "no member".
            type = current != null ? current.GetType() : typeof(object);
        }
        return current;
    }

    /// <summary>
    /// Picks the object that holds the member, in this order. First, the current object when the
    /// member is on its type and there is an instance or the member is static. Next, for a type
    /// root with a public static Instance field, that singleton. Then, for a GameObject, the first
    /// component whose type has the member, which also switches type to that component's type.
    /// Otherwise it throws.
    /// </summary>
    static object Holder(object current, ref Type type, string name, out MemberInfo member)
    {
        member = Find(type, name);
        if (member != null && (current != null || IsStatic(member)))
            return current;
        if (current == null)
        {
            // This runs only when the member exists but is an instance member, since static ones
            // returned above.
            FieldInfo instance = type.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instance != null && member != null)
                return instance.GetValue(null);
        }
        if (current is GameObject)
        {
            foreach (Component c in ((GameObject)current).GetComponents<Component>())
            {
                member = Find(c.GetType(), name);
                if (member != null)
                {
                    type = c.GetType();
                    return c;
                }
            }
        }
        throw new ArgumentException("no member " + name + " on " + type.Name);
    }

    static MemberInfo Find(Type type, string name)
    {
        // Walking the base chain reaches private members of base classes; the nearest declaration
        // wins. Only one member is taken even when a name is overloaded.
        for (Type t = type; t != null; t = t.BaseType)
        {
            MemberInfo found = t.GetMember(name, Members | BindingFlags.DeclaredOnly).FirstOrDefault();
            if (found != null)
                return found;
        }
        return null;
    }

    static bool IsStatic(MemberInfo member)
    {
        if (member is FieldInfo)
            return ((FieldInfo)member).IsStatic;
        if (member is PropertyInfo)
            return ((PropertyInfo)member).GetGetMethod(true).IsStatic;
        return ((MethodInfo)member).IsStatic;
    }

    static object Read(object owner, MemberInfo member)
    {
        if (member is FieldInfo)
            return ((FieldInfo)member).GetValue(owner);
        if (member is PropertyInfo)
            return ((PropertyInfo)member).GetValue(owner);
        throw new ArgumentException(member.Name + " is a method");
    }

    static object Get(string path)
    {
        object owner;
        MemberInfo member;
        return Walk(path, out owner, out member);
    }

    /// <summary>
    /// If the path ends at a UILabel or UIInput, its text is set instead of replacing the field.
    /// Any other field or property gets the text parsed to its declared type.
    /// </summary>
    static void Set(string path, string text)
    {
        object owner;
        MemberInfo member;
        object current = Walk(path, out owner, out member);
        if (current is UILabel)
        {
            ((UILabel)current).text = text;
            return;
        }
        if (current is UIInput)
        {
            ((UIInput)current).value = text;
            return;
        }
        if (member is FieldInfo)
            ((FieldInfo)member).SetValue(owner, Parse(text, ((FieldInfo)member).FieldType));
        else
            ((PropertyInfo)member).SetValue(owner, Parse(text, ((PropertyInfo)member).PropertyType));
    }

    static string Call(string path, string rest)
    {
        int dot = path.LastIndexOf('.');
        // A single word that is neither a keyword nor an assignment ends here as an unknown
        // command.
        if (dot < 0)
            throw new ArgumentException("unknown command " + path);
        object owner;
        MemberInfo member;
        Walk(path, out owner, out member);
        MethodInfo method = member as MethodInfo;
        if (method == null)
            throw new ArgumentException(path + " is not a method");
        // A generic method (ES2.Save true OutLine_On) takes its first argument's type.
        if (method.IsGenericMethodDefinition)
            method = method.MakeGenericMethod(Parse(rest.Split(' ')[0], typeof(object)).GetType());
        ParameterInfo[] parameters = method.GetParameters();
        object[] args = new object[parameters.Length];
        // The split count equals the parameter count, so the last parameter takes the rest of the
        // line with its spaces. For example, two string parameters and "x hello world" give "x"
        // and "hello world". With no parameters the count is 1 and the text is ignored.
        string[] words = rest.Split(' ', Math.Max(parameters.Length, 1), StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < parameters.Length; i++)
            args[i] = i < words.Length ? Parse(words[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        object result = method.Invoke(owner, args);
        // An IEnumerator result from a MonoBehaviour is started as a coroutine on that owner
        // rather than printed.
        if (result is IEnumerator && owner is MonoBehaviour)
        {
            ((MonoBehaviour)owner).StartCoroutine((IEnumerator)result);
            return null;
        }
        // Void methods print nothing; any other return prints through Format, a null result as
        // "null".
        return method.ReturnType == typeof(void) ? null : Format(result);
    }

    static float Number(string text)
    {
        // The invariant culture keeps "0.5" meaning one half whatever the machine's locale.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(string))
            return text;
        if (type.IsEnum)
            return Enum.Parse(type, text, true);
        if (type == typeof(Vector3))
        {
            // Accepts "(1,2,3)" or "1,2,3"; a Vector3 command argument can't contain spaces, since
            // arguments split on them.
            float[] xyz = text.Trim('(', ')').Split(',').Select(Number).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
        // The first of bool, int, double and string that fits wins: "true" gives bool, "42" gives
        // int, "4.5" gives double, and "abc" stays a string. A generic method's type argument
        // comes from this.
        if (type == typeof(object))
        {
            bool flag;
            int whole;
            if (bool.TryParse(text, out flag))
                return flag;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                return whole;
            double real;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
                return real;
            return text;
        }
        // Everything else goes through Convert.ChangeType, which handles the IConvertible
        // primitives such as float and long.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    public static string Format(object value)
    {
        if (value == null)
            return "null";
        // UI types are tested before IEnumerable so a label prints its text, not its members.
        if (value is UILabel)
            return ((UILabel)value).text;
        if (value is UIInput)
            return ((UIInput)value).value;
        if (value is UITextList)
            return string.Join("\n", ((UITextList)value).lines);
        // A GameObject prints its own active flag, not its name.
        if (value is GameObject)
            return ((GameObject)value).activeSelf.ToString();
        if (value is IFormattable)
            return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
        // Strings are excluded because they are enumerable too; other collections print their
        // items, each formatted the same way, joined by commas.
        if (value is IEnumerable && !(value is string))
            return string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format));
        return value.ToString();
    }
}
