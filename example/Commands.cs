/*
 * Runs text commands against the engine host and prints what happened. Each line is split into
 * words, where quoted words keep their spaces and " #" starts a trailing comment, and is then
 * dispatched by its first word. The commands step frames, call a component's method, set a member,
 * release a key, print an object tree or list the GUI's drawn items. Call, Set and Show all begin
 * by resolving an object name or slash path through Find, and ConvertTo turns argument text into
 * the needed type. After every command that is not skipped, Report prints only the host entries
 * recorded since the previous report, using static counters that persist between commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The host's commands: what the engine and the GUI would do for a player (frames, clicks,
/// property bindings, keys), and what the host shows of the scene.
/// </summary>
public static class Commands
{
    /// <summary>
    /// The step handed to EngineHost.Frame on each frame a "frame" command runs, so "frame 5"
    /// passes it five times in a row.
    /// </summary>
    public const float FrameStep = 0.1f;

    /// <summary>
    /// Counts of the entries already printed from EngineHost's OpenedUrls, ScenesLoaded,
    /// ScenesMissing and Errors lists, plus whether the quit was printed. They persist across
    /// commands, so each report continues where the last one stopped.
    /// </summary>
    private static int s_Reported;
    private static int s_ScenesReported;
    private static int s_MissingReported;
    private static int s_ErrorsReported;
    private static bool s_QuitReported;

    /// <summary>Runs one command line; false once the host should stop.</summary>
    public static bool Execute(string line, TextWriter output)
    {
        // Only a '#' preceded by a space ends the line early, so a '#' inside a word is kept. This
        // cut happens before quotes are handled, so a quoted word containing " #" is cut there as
        // well.
        int comment = line.IndexOf(" #", StringComparison.Ordinal);
        List<string> words = Split(comment < 0 ? line : line.Substring(0, comment));
        // Blank lines and lines whose first word starts with '#' return true straight away,
        // without calling Report.
        if (words.Count == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        try
        {
            switch (words[0])
            {
                case "frame":
                    // With no count, one frame runs. A count of zero or less runs none, and a
                    // non-number throws a FormatException that the catch below prints.
                    int count = words.Count > 1 ? int.Parse(words[1]) : 1;
                    for (int i = 0; i < count; i++) EngineHost.Frame(FrameStep);
                    break;
                case "call":
                    // The second word is the object path and the third is the method name. The
                    // remaining words become the arguments. Too few words make the list indexer
                    // throw, and that is printed as an error line.
                    Call(words[1], words[2], words.Skip(3).ToList());
                    break;
                case "set":
                    Set(words[1], words[2], words[3]);
                    break;
                case "key":
                    EngineHost.ReleaseKey(words[1]);
                    break;
                case "show":
                    Show(words[1], output);
                    break;
                case "gui":
                    foreach (string drawn in EngineHost.GuiDrawn) output.WriteLine(drawn);
                    break;
                case "quit":
                    // Quitting returns before Report, so entries recorded by the last command
                    // before quit are not printed.
                    return false;
                default:
                    output.WriteLine("unknown command: " + words[0]);
                    break;
            }
        }
        catch (Exception e)
        {
            // Call and Set invoke members by reflection, which wraps a thrown exception in
            // TargetInvocationException, so the script's own exception is printed instead.
            Exception inner = e is TargetInvocationException ? e.InnerException : e;
            output.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message);
        }
        // Reached after both a successful command and a caught error, so host entries are reported
        // either way.
        Report(output);
        return true;
    }

    /// <summary>Prints what the host recorded since the last report.</summary>
    public static void Report(TextWriter output)
    {
        // Clamping keeps each counter at or below its list's length. If a list shrinks, for
        // example to empty, printing resumes from its new end instead of indexing past it.
        s_Reported = Math.Min(s_Reported, EngineHost.OpenedUrls.Count);
        s_ScenesReported = Math.Min(s_ScenesReported, EngineHost.ScenesLoaded.Count);
        s_MissingReported = Math.Min(s_MissingReported, EngineHost.ScenesMissing.Count);
        s_ErrorsReported = Math.Min(s_ErrorsReported, EngineHost.Errors.Count);
        // When the host's quit flag drops back to false, the printed flag is cleared too, so a
        // later quit is announced again.
        s_QuitReported &= EngineHost.QuitCalled;
        // Each loop prints from its counter to the current end and leaves the counter equal to the
        // count. With a counter of 2 and three URLs, only the third URL is printed.
        for (; s_Reported < EngineHost.OpenedUrls.Count; s_Reported++) output.WriteLine("url opened: " + EngineHost.OpenedUrls[s_Reported]);
        for (; s_ScenesReported < EngineHost.ScenesLoaded.Count; s_ScenesReported++) output.WriteLine("scene loaded: " + EngineHost.ScenesLoaded[s_ScenesReported]);
        for (; s_MissingReported < EngineHost.ScenesMissing.Count; s_MissingReported++) output.WriteLine("scene asked for, not built: " + EngineHost.ScenesMissing[s_MissingReported]);
        for (; s_ErrorsReported < EngineHost.Errors.Count; s_ErrorsReported++) output.WriteLine("script error: " + EngineHost.Errors[s_ErrorsReported].Message);
        if (EngineHost.QuitCalled && !s_QuitReported)
        {
            output.WriteLine("application quit");
            s_QuitReported = true;
        }
    }

    /// <summary>An object of the scene by name, or by a path of names (Parent/Child).</summary>
    public static GameObject Find(string path)
    {
        // "Parent/Child" gives two names. The first is looked up among all scene objects and each
        // later one beneath the previous match.
        string[] names = path.Split('/');
        List<GameObject> scene = EngineHost.SceneObjects.ToList();
        // An object active in the hierarchy wins over an inactive one with the same name. Only
        // when no active match exists is an inactive object taken.
        GameObject found = scene.FirstOrDefault(g => g.name == names[0] && g.activeInHierarchy) ?? scene.FirstOrDefault(g => g.name == names[0]);
        for (int i = 1; i < names.Length && found != null; i++)
        {
            // Each further name is matched against what EngineHost.Hierarchy yields for the
            // current object, past its first element, and the first with that name is taken.
            found = EngineHost.Hierarchy(found).Skip(1).FirstOrDefault(g => g.name == names[i]);
        }
        // A miss at any step leaves null, so the error names the whole path and not the failing
        // step.
        if (found == null)
        {
            throw new ArgumentException("no object " + path);
        }
        return found;
    }

    /// <summary>A click or GUI event: the public method of a component of the object, with the arguments converted.</summary>
    public static object Call(string objectName, string methodName, List<string> args)
    {
        GameObject target = Find(objectName);
        // Components are tried in GetComponents order. The first component that has any public
        // instance method with this name is used and the search ends, even if none of its
        // overloads fits the argument count.
        foreach (Component component in target.GetComponents<Component>())
        {
            MethodInfo[] methods = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).ToArray();
            if (methods.Length == 0) continue;
            // Prefers an overload whose parameters, not counting dfMouseEventArgs ones, match the
            // number of argument words, and otherwise falls back to the first method found.
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Count(p => p.ParameterType != typeof(dfMouseEventArgs)) == args.Count) ?? methods[0];
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (type == typeof(dfMouseEventArgs))
                {
                    // Built from the first dfControl among the values already filled in. Only
                    // earlier parameters are seen, so the control is null when no dfControl
                    // parameter comes before this one.
                    values[i] = new dfMouseEventArgs(values.OfType<dfControl>().FirstOrDefault());
                }
                else if (next < args.Count)
                {
                    // A dfControl-typed parameter takes an object path and receives that object's
                    // component of the parameter's type. Any other type is converted from the
                    // text.
                    values[i] = typeof(dfControl).IsAssignableFrom(type) ? Find(args[next]).GetComponent(type) : ConvertTo(args[next], type);
                    next++;
                }
                else
                {
                    // Parameters left without an argument get the type's default, such as 0 or
                    // false for value types and null otherwise. Argument words beyond the
                    // parameters are ignored.
                    values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
                }
            }
            return method.Invoke(component, values);
        }
        throw new ArgumentException("no public method " + methodName + " on " + objectName);
    }

    /// <summary>A property binding or the driving: sets a member (a component type name may lead the path).</summary>
    public static void Set(string objectName, string path, string value)
    {
        GameObject target = Find(objectName);
        // Brackets become their own steps. For example "Items[2].Text" turns into "Items.[2].Text"
        // and then into the steps Items, [2], Text.
        List<string> steps = path.Replace("[", ".[").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        // A first step equal to a component's type name selects that component and is consumed.
        object current = target.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == steps[0]);
        if (current != null)
        {
            steps.RemoveAt(0);
        }
        else
        {
            // Otherwise "transform" starts from the GameObject itself, keeping the step so the
            // object's transform is read next. Any other first step starts from the first
            // component that has a member with that name. In both cases the first step stays in
            // the path.
            current = steps[0] == "transform" ? (object)target : target.GetComponents<Component>().FirstOrDefault(c => Member(c.GetType(), steps[0]) != null);
        }
        if (current == null)
        {
            throw new ArgumentException("no member " + path + " on " + objectName);
        }
        // Every step but the last is read, so the final step names the member or index to assign.
        for (int i = 0; i < steps.Count - 1; i++)
        {
            current = GetValue(current, steps[i]);
        }
        string last = steps[steps.Count - 1];
        if (last.StartsWith("["))
        {
            IList list = (IList)current;
            // The element type comes from the array's element type or the list's first generic
            // argument. For a List<float>, the text is converted to float.
            Type element = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0];
            list[int.Parse(last.Trim('[', ']'))] = ConvertTo(value, element);
            return;
        }
        MemberInfo member = Member(current.GetType(), last);
        // Fields and properties are both assignable, and the value is converted to the member's
        // own type.
        if (member is FieldInfo)
        {
            FieldInfo field = (FieldInfo)member;
            field.SetValue(current, ConvertTo(value, field.FieldType));
        }
        else
        {
            PropertyInfo property = (PropertyInfo)member;
            property.SetValue(current, ConvertTo(value, property.PropertyType));
        }
    }

    private static object GetValue(object from, string step)
    {
        if (step.StartsWith("["))
        {
            // An index step like "[3]" indexes the current object as an IList.
            return ((IList)from)[int.Parse(step.Trim('[', ']'))];
        }
        MemberInfo member = Member(from.GetType(), step);
        if (member == null)
        {
            throw new ArgumentException("no member " + step + " on " + from.GetType().Name);
        }
        return member is FieldInfo ? ((FieldInfo)member).GetValue(from) : ((PropertyInfo)member).GetValue(from);
    }

    /// <summary>
    /// Walks the type and then each base type with DeclaredOnly, so private members declared on
    /// base classes are found too. A member declared on a derived type is found before a base one
    /// with the same name, and in each type a property is tried before a field.
    /// </summary>
    private static MemberInfo Member(Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = type; t != null; t = t.BaseType)
        {
            MemberInfo member = (MemberInfo)t.GetProperty(name, flags | BindingFlags.DeclaredOnly) ?? t.GetField(name, flags | BindingFlags.DeclaredOnly);
            if (member != null) return member;
        }
        return null;
    }

    public static object ConvertTo(string text, Type type)
    {
        // The word "null" yields null for every target type, value types included.
        if (text == "null") return null;
        if (type == typeof(string) || type == typeof(object)) return text;
        // Enum values are parsed by their member names.
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(Vector3) || type == typeof(Color))
        {
            // Numbers are comma-separated and parsed with the invariant culture, so '.' is the
            // decimal mark. "1,0.5,0" gives Vector3(1, 0.5, 0), and a Color given three parts gets
            // alpha 1, so "1,0,0" is opaque red.
            float[] parts = text.Split(',').Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            if (type == typeof(Vector3)) return new Vector3(parts[0], parts[1], parts[2]);
            return new Color(parts[0], parts[1], parts[2], parts.Length > 3 ? parts[3] : 1f);
        }
        // All remaining types, such as int, float and bool, go through Convert.ChangeType with the
        // invariant culture, so "3" becomes 3 and "true" becomes true.
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The object and its children: name, type, visibility, text, sprite or value, position and angle where set.</summary>
    public static void Show(string path, TextWriter output)
    {
        GameObject root = Find(path);
        ShowTree(root, 0, output);
    }

    private static void ShowTree(GameObject go, int depth, TextWriter output)
    {
        output.WriteLine(new string(' ', depth * 2) + Describe(go));
        // The children are collected into a list before recursing, and each level is indented by
        // two more spaces.
        foreach (Transform child in Enumerable.Range(0, go.transform.childCount).Select(go.transform.GetChild).ToList())
        {
            ShowTree(child.gameObject, depth + 1, output);
        }
    }

    public static string Describe(GameObject go)
    {
        List<string> parts = new List<string> { go.name };
        // Objects with a dfControl are described by control type, visibility and type-specific
        // text, sprite or value. Other objects list their component types except Transform, plus
        // "inactive" when activeSelf is false.
        dfControl control = go.GetComponent<dfControl>();
        if (control != null)
        {
            parts.Add("[" + control.GetType().Name + "]");
            parts.Add(control.IsVisible ? "visible" : "hidden");
            // A label's color is added only when it differs from white.
            if (control is dfLabel) parts.Add("text=\"" + ((dfLabel)control).Text + "\"" + (((dfLabel)control).Color != Color.white ? " color=" + ((dfLabel)control).Color : ""));
            if (control is dfButton) parts.Add("text=\"" + ((dfButton)control).Text + "\"" + (string.IsNullOrEmpty(((dfButton)control).BackgroundSprite) ? "" : " sprite=" + ((dfButton)control).BackgroundSprite));
            if (control is dfRichTextLabel) parts.Add("text=\"" + ((dfRichTextLabel)control).Text + "\"");
            if (control is dfSprite) parts.Add("sprite=" + ((dfSprite)control).SpriteName);
            // A progress value is shown with at most two decimals, so 0.456 prints as 0.46 and 1
            // prints as 1.
            if (control is dfProgressBar) parts.Add("value=" + ((dfProgressBar)control).Value.ToString("0.##", CultureInfo.InvariantCulture));
            if (control is dfPanel && ((dfPanel)control).BackgroundColor != Color.white) parts.Add("color=" + ((dfPanel)control).BackgroundColor);
        }
        else
        {
            parts.Add("[" + string.Join(", ", go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name)) + "]");
            if (!go.activeSelf) parts.Add("inactive");
        }
        // For each material of each MeshRenderer, this adds the shader name, the color, the
        // _DamagePower float and, when a _Cube texture is set, its name.
        foreach (MeshRenderer renderer in go.GetComponents<MeshRenderer>())
        {
            foreach (Material material in renderer.materials)
            {
                Texture cube = material.GetTexture("_Cube");
                parts.Add("{" + material.shader.name + " color=" + material.color + " damage=" + material.GetFloat("_DamagePower").ToString(CultureInfo.InvariantCulture) + (cube == null ? "" : " cubemap=" + cube.name) + "}");
            }
        }
        TouchSlidePanel slide = go.GetComponent<TouchSlidePanel>();
        if (slide != null) parts.Add("active=" + slide.activeItem);
        // Position is local and angle is the transform's world euler angles. Each is listed only
        // when it is not zero.
        if (go.transform.localPosition != Vector3.zero) parts.Add("pos=" + go.transform.localPosition);
        if (go.transform.eulerAngles != Vector3.zero) parts.Add("angle=" + go.transform.eulerAngles);
        return string.Join(" ", parts);
    }

    /// <summary>
    /// A quoted word runs to the next quote, with no escapes, and may be empty. An unquoted word
    /// ends at a space or tab. A missing end runs to the line's end. For example, set lbl Text "a
    /// b" gives set, lbl, Text and a b.
    /// </summary>
    private static List<string> Split(string line)
    {
        List<string> words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            int start = line[i] == '"' ? i + 1 : i;
            int end = line[i] == '"' ? line.IndexOf('"', start) : line.IndexOfAny(new[] { ' ', '\t' }, start);
            if (end < 0) end = line.Length;
            words.Add(line.Substring(start, end - start));
            // Stepping past the end index skips the closing quote or the delimiter that ended the
            // word.
            i = end + 1;
        }
        return words;
    }
}
