/*
 * Runs the editor from a console. Main signs in with the command-line arguments, builds a Scene
 * and passes each input line to Run inside Scene.Step, so continuations that a command posts to
 * the loop can run before the next line is read. Run splits the line into words and then either
 * acts on the scene directly or hands the words to Call. Call picks an ObjectEditor method by name
 * and argument count and converts the text arguments with Parse. Show, Describe and Format print
 * objects and their state through reflection.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using RuntimeHandle;
using Unity.Netcode;
using UnityEngine;

// The start: hosts a world, signs in the user named on the command line, and runs each line of standard input as one step of the engine's loop.
public static class Program
{
    public static void Main(string[] args)
    {
        string email = args.Length > 0 ? args[0] : null;
        // The role name is matched ignoring case, so editor gives Role.Editor. An unknown name
        // throws here, outside the loop's catch, and ends the program.
        AccessControl.Role role = args.Length > 1 ? Enum.Parse<AccessControl.Role>(args[1], true) : AccessControl.Role.Visitor;
        // The third argument is the token and the fourth is the token's server, which new Uri only
        // accepts as an absolute URI.
        Scene scene = new Scene(email, role, args.Length > 2 ? args[2] : null, args.Length > 3 ? new Uri(args[3]) : null);
        Console.WriteLine($"Hosting a world as {email ?? "a visitor"} ({role}). Commands: an ObjectEditor method with its arguments, click [NAME], key translate|rotate|scale, drag x,y,z, walk x,y,z, show NAME.");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                scene.Step(() => Run(scene, line));
            }
            catch (Exception e)
            {
                // Call runs editor methods with MethodInfo.Invoke, which wraps anything they throw
                // in TargetInvocationException, so the inner exception holds the useful message.
                // Exceptions thrown in continuations never reach this catch, because the loop logs
                // them instead.
                Console.WriteLine("Cannot do that: " + (e is TargetInvocationException ? e.InnerException.Message : e.Message));
            }
        }
    }

    public static void Run(Scene scene, string line)
    {
        // A double-quoted run becomes one word without its quotes, and anything else splits at
        // whitespace: say "big red box" 2 gives say, big red box and 2, and "" gives an empty
        // word.
        string[] words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Value).ToArray();
        if (words.Length == 0)
        {
            return;
        }
        string[] args = words.Skip(1).ToArray();
        switch (words[0])
        {
            case "click":
                // With no name, null is passed to Select. Otherwise the object's hierarchy is
                // searched depth-first from its own GameObject, and the GameObject holding the
                // first Collider found is the one selected.
                scene.interaction.Select(args.Length == 0 ? null : Find(scene, args[0]).GetComponentInChildren<Collider>().gameObject);
                break;

            case "key":
                InputAction(scene, args[0]).action.Perform();
                break;

            case "drag":
                // A null target means nothing is selected, and the command stops there. The drag
                // goes to the first RuntimeTransformHandle under the target, and the handle's
                // current mode decides whether the vector moves, rotates or scales.
                Transform target = scene.editor.GetTarget() ?? throw new ArgumentException("nothing is selected");
                target.GetComponentInChildren<RuntimeTransformHandle>().Drag((Vector3)Parse(args[0], typeof(Vector3)));
                break;

            case "walk":
                scene.player.transform.localPosition = (Vector3)Parse(args[0], typeof(Vector3));
                // Moving the player changes nothing else by itself, so one call of the
                // interaction's Update takes the place of the engine's next frame.
                scene.interaction.Update();
                break;

            case "show":
                Show(Find(scene, args[0]).gameObject, "");
                break;

            default:
                // Any other first word is taken as an ObjectEditor method name, with the remaining
                // words as its arguments.
                Call(scene.editor, words[0], args);
                break;
        }
    }

    private static WorldObject Find(Scene scene, string name)
    {
        return scene.Find(name) ?? throw new ArgumentException($"no object named {name}");
    }

    private static UnityEngine.InputSystem.InputActionReference InputAction(Scene scene, string name)
    {
        switch (name)
        {
            case "translate": return scene.translateAction;
            case "rotate": return scene.rotateAction;
            case "scale": return scene.scaleAction;
            default: throw new ArgumentException($"no key {name}");
        }
    }

    // Calls the editor's public method as a button of the UI does, with the first overload that takes the arguments.
    private static void Call(ObjectEditor editor, string name, string[] args)
    {
        // GetMethods returns methods in no fixed order, so when two overloads both accept the
        // text, which one runs is not defined. Only methods declared on ObjectEditor itself are
        // tried.
        foreach (MethodInfo method in typeof(ObjectEditor).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (!method.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || parameters.Length != args.Length)
            {
                continue;
            }
            object[] values;
            try
            {
                // A parse failure only rules out this overload. For example, 1,2,3 throws
                // FormatException for a float parameter, and the loop goes on to the next method
                // with that name.
                values = parameters.Select((parameter, i) => Parse(args[i], parameter.ParameterType)).ToArray();
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is NotSupportedException)
            {
                continue;
            }
            object result = method.Invoke(editor, values);
            if (method.ReturnType != typeof(void))
            {
                Console.WriteLine($"{method.Name}: {Format(result)}");
            }
            return;
        }
        throw new ArgumentException($"no command {name} that takes {string.Join(" ", args)}");
    }

    private static object Parse(string text, Type type)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text, true);
        }
        // Text without a comma is a single value, and the invariant culture makes 0.5 parse the
        // same in any locale.
        if (!text.Contains(','))
        {
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        // With commas, every part must be a float, and the count then picks the type: x,y,z for
        // Vector3, and x,y,z,w or r,g,b,a for Quaternion and Color. So 1,0,0 for a Color throws
        // FormatException.
        float[] f = text.Split(',').Select(part => float.Parse(part, CultureInfo.InvariantCulture)).ToArray();
        if (type == typeof(Vector3) && f.Length == 3)
        {
            return new Vector3(f[0], f[1], f[2]);
        }
        if (type == typeof(Quaternion) && f.Length == 4)
        {
            return new Quaternion(f[0], f[1], f[2], f[3]);
        }
        if (type == typeof(Color) && f.Length == 4)
        {
            return new Color(f[0], f[1], f[2], f[3]);
        }
        throw new FormatException($"{text} is no {type.Name}");
    }

    // Prints the object as one would see it: its hierarchy, each part's components with their state, and its network variables.
    private static void Show(GameObject gameObject, string indent)
    {
        Console.WriteLine(indent + gameObject.name);
        foreach (Component component in gameObject.GetComponents<Component>())
        {
            Console.WriteLine($"{indent}  {component.GetType().Name}:{Describe(component)}");
        }
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            // Component lines sit two spaces past their object's name and children sit four, so
            // the indent shows the depth.
            Show(gameObject.transform.GetChild(i).gameObject, indent + "    ");
        }
    }

    private static string Describe(Component component)
    {
        string state = "";
        // Walks from the component's own type up to Component but not into it, so the most-derived
        // members print first and gameObject, transform and name are left out.
        for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
            foreach (FieldInfo field in type.GetFields(flags).Where(field => !typeof(Delegate).IsAssignableFrom(field.FieldType)))
            {
                state += $" {field.Name}={Format(field.GetValue(component))}";
            }
            foreach (PropertyInfo property in type.GetProperties(flags).Where(property => property.GetIndexParameters().Length == 0))
            {
                state += $" {property.Name}={Format(property.GetValue(component))}";
            }
        }
        return state;
    }

    private static string Format(object value)
    {
        // The case order matters: string must precede IEnumerable, which it implements, and
        // Material, Texture and AudioClip must precede the general UnityEngine.Object case.
        switch (value)
        {
            case null:
                return "null";
            case string text:
                return $"\"{text}\"";
            case float number:
                return number.ToString(CultureInfo.InvariantCulture);
            case Material material:
                return $"({material.name} {material.color} texture {Format(material.mainTexture)} queue {material.renderQueue})";
            case Texture texture:
                return $"{texture.name}:{texture.width}x{texture.height}";
            case AudioClip clip:
                return $"{clip.name}:{clip.length.ToString(CultureInfo.InvariantCulture)}s";
            case UnityEngine.Object obj:
                return obj == null ? "null" : obj.name;
            case ProximityZone zone:
                return $"{zone.tag}:{zone.range.ToString(CultureInfo.InvariantCulture)}";
            case IEnumerable items:
                return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        }
        Type type = value.GetType();
        // A NetworkVariable prints as its current Value, formatted by these same rules.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(NetworkVariable<>))
        {
            return Format(type.GetProperty("Value").GetValue(value));
        }
        return value.ToString();
    }
}
