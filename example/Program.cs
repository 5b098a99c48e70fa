// The start: does what Unity's player and the viewer's scene would. It makes the objects that the
// scripts find by name, wires each control to its UIFunction method, runs the first frame (in which
// the folder dialog reads the first input line), then one action and one frame for each further
// line, printing the scene after each frame.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MU3;
using UnityEngine;
using UnityEngine.UI;

// Kept in ui because the listeners below and the reflection fallback in the input loop both call
// into it.
var ui = new GameObject("Canvas").AddComponent<UIFunction>();
new GameObject("Main Camera").AddComponent<Main>();
Control<Dropdown>("charaDropdown").onValueChanged.AddListener(ui.chooseCharaModel);
// Each of the three part dropdowns gets an option named none as its first option, so a dropdown
// left at index 0 shows none.
foreach (var (name, handler) in new (string, Action<int>)[] {
    ("weaponLDropdown", ui.chooseWeaponLModel), ("weaponRDropdown", ui.chooseWeaponRModel), ("attachmentDropdown", ui.chooseAttachmentModel) })
{
    var dropdown = Control<Dropdown>(name);
    dropdown.options.Add(new Dropdown.OptionData("none"));
    dropdown.onValueChanged.AddListener(handler);
}
var faces = Control<Dropdown>("faceDropdown");
faces.AddOptions(Enumerable.Range(0, 5).Select(i => new Dropdown.OptionData("face " + i)).ToList());
faces.onValueChanged.AddListener(ui.chooseFace);
Control<InputField>("speedinput").onEndEdit.AddListener(ui.actionSpeedInput);
Control<Button>("stopbutton").onClick.AddListener(ui.actionStop);
Control<Toggle>("holdingtoggle").onValueChanged.AddListener(ui.actionHolding);
// The ten adjust buttons, weaponLx to weaponRm, are only created here; a line naming one invokes
// whatever its onClick holds.
foreach (var hand in "LR")
    foreach (var button in "xyzpm")
        Control<Button>($"weapon{hand}{button}");

int frame = 0;
Frame();
string line;
while ((line = Console.ReadLine()) != null)
{
    // Only the first space splits: key Alpha2 gives key and Alpha2, while weaponLx gives one word
    // and a null value.
    var words = line.Split(' ', 2);
    string value = words.Length > 1 ? words[1] : null;
    try
    {
        // The key counts as pressed only for the next frame, since Player.Frame clears the set at
        // its end.
        if (words[0] == "key") Input.pressed.Add(Enum.Parse<KeyCode>(value));
        else switch (GameObject.Find(words[0])?.GetComponent<Component>())
        {
            // The setter fires onValueChanged only when the index differs, so choosing the current
            // option does nothing.
            case Dropdown dropdown: dropdown.value = int.Parse(value); break;
            case Toggle toggle: toggle.isOn = bool.Parse(value); break;
            // Setting text fires nothing, so the end-of-edit event is raised by hand with the same
            // string.
            case InputField field: field.text = value; field.onEndEdit.Invoke(value); break;
            case Button button: button.onClick.Invoke(); break;
            default:
                // Any other name is taken as a public UIFunction method: chooseAnimator 3 converts
                // 3 to its first parameter type with the invariant culture; a line with no value
                // passes no arguments, and an unknown name leaves method null so the call throws.
                var method = typeof(UIFunction).GetMethod(words[0]);
                method.Invoke(ui, value == null ? null : new[] { Convert.ChangeType(value, method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
                break;
        }
    }
    catch (Exception e)
    {
        // Reflection wraps the method's own exception, so the inner one is printed; the loop goes
        // on and still draws a frame.
        Console.Error.WriteLine((e as TargetInvocationException)?.InnerException ?? e);
    }
    Frame();
}

T Control<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

void Frame()
{
    Player.Frame();
    Console.WriteLine($"frame {++frame}");
    // Only parentless objects start a tree; Print walks their children.
    foreach (var root in GameObject.roots) Print(root, "");
}

void Print(GameObject gameObject, string indent)
{
    var transform = gameObject.transform;
    var text = indent + gameObject.name;
    // Pose parts are compared as printed text, so anything that rounds to zero or identity at two
    // decimals is left out.
    if (transform.localPosition.ToString() != "(0.00, 0.00, 0.00)") text += " position" + transform.localPosition;
    if (transform.localRotation.ToString() != "(0.00, 0.00, 0.00, 1.00)") text += " rotation" + transform.localRotation;
    foreach (var component in gameObject.GetComponents<Component>()) text += " " + Describe(component);
    Console.WriteLine(text);
    for (int i = 0; i < transform.childCount; i++) Print(transform.GetChild(i).gameObject, indent + "  ");
}

// A Dropdown shows its index and that option's text, blank when the index is past the options, as
// in Dropdown(14 Character 15).
string Describe(Component component) => component switch
{
    Animator animator => $"Animator({animator.runtimeAnimatorController?.name} speed={Number(animator.speed)}"
        + string.Concat(animator.parameters.Select(p => $" {Animator.NameOf(p.Key)}={(p.Value is float f ? Number(f) : p.Value)}")) + ")",
    SkinnedMeshRenderer renderer => "SkinnedMeshRenderer(" + string.Join(" ", renderer.properties.Select(p => $"{p.Key}={p.Value}")) + ")",
    Dropdown dropdown => $"Dropdown({dropdown.value} {dropdown.options.ElementAtOrDefault(dropdown.value)?.text})",
    Toggle toggle => $"Toggle({toggle.isOn})",
    InputField field => $"InputField({field.text})",
    MotionEffectManager motion => $"MotionEffectManager(isAttached={motion.isAttached} attachmentMotionIndex={motion.attachmentMotionIndex})",
    _ => component.GetType().Name,
};

string Number(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);
