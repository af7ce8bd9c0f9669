// The example host: builds in code the objects that the Unity scene would hold, runs the frames and plays typed commands.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds one playable game under a root named Canvas and plays text commands through the handlers
/// that the scene's buttons and drops would call; Dispose destroys the root.
/// </summary>
public class Host : IDisposable
{
    /// <summary>
    /// Each accepted command is followed by Engine.Step(Frame) calls until SecondsPerCommand is
    /// reached, about 20 / 0.05 = 400 of them; the float sum can make it one more or one less.
    /// </summary>
    const float Frame = 0.05f;
    const float SecondsPerCommand = 20f;

    // The scene's wiring of the handlers whose object the scripts name otherwise.
    static readonly Dictionary<string, string> objectNames = new Dictionary<string, string> {
        { "OnClickTake", "Takee" }, { "OnClickShimi", "kuroshimi" }, { "OnDropzonnbi", "zonbii" },
        { "OnClickReizouko", "MaeReizouko" }, { "OnClickOnnaKishi", "onnnaKishi" }, { "OnClickShouryaku", "skipBtn" },
    };

    public readonly GameObject root;
    public readonly StageScreenMgr screen;
    public readonly NewNovelScreenMgr novel;
    /// <summary>
    /// Set when a stage starts; Screen lists the handlers once and clears it.
    /// </summary>
    bool started;

    /// <summary>
    /// root stays inactive until all is built, so, as in Unity, Awake and OnEnable of the added
    /// behaviours run after Fill has set their fields; NewNovelScreenMgr.OnEnable already uses
    /// msgPanel.
    /// </summary>
    public Host() {
        root = new GameObject("Canvas");
        root.SetActive(false);
        Add<App>(root.transform, "App");
        screen = Add<StageScreenMgr>(root.transform, "StageScreen");
        // Made after screen is assigned, because Fill gives StageScreenMgr fields the value of
        // screen.
        novel = Add<NewNovelScreenMgr>(root.transform, "NovelScreen");
        // Fill skips Text[] fields, so the four option labels are made here; Choose accepts 1 to
        // 4.
        novel.optionLabels = Enumerable.Range(1, 4).Select(i => Placeholder(novel.optionPanel.transform, "Option" + i, typeof(Text)).GetComponent<Text>()).ToArray();
        // Stage number n sits at index n - 1, as StartStage and Scene expect.
        screen.stages = Enumerable.Range(1, 12).Select(MakeStage).ToArray();

        // Find looks for children that Fill named after stage fields, so these lines follow those
        // field names.
        Slash(Placeholder(Scene(1), "Slime", typeof(Image)).transform);
        Placeholder(Scene(1), "Coin", typeof(Image));
        Slash(Placeholder(Scene(2), "PoisonSlime", typeof(Image)).transform);
        Placeholder(Scene(2).Find("girl"), "Heal", typeof(Image));
        Placeholder(Scene(9).Find("sontyou"), "Flash", typeof(Image));
        Slash(Scene(9).Find("orochi"));
        for (var i = 1; i <= 3; i++) {
            Placeholder(Scene(10).Find("slashRoot"), "Slash" + i, typeof(Image));
        }
        Slash(Scene(12).Find("maou"));
        // Ten draggable LastKen objects, with stageNumber 1 to 10.
        for (var i = 1; i <= 10; i++) {
            var ken = Placeholder(Scene(12).Find("kens"), "LastKen" + i, typeof(Image));
            ken.AddComponent<Draggable>();
            ken.AddComponent<LastKen>().stageNumber = i;
        }
        var ending = Scene(12).Find("ending");
        Placeholder(ending, "TitleLogo", typeof(Text));
        Placeholder(ending, "TopBtn", typeof(Image));
        Placeholder(ending, "EndLabel", typeof(Text));
        Placeholder(ending, "ShareBtn", typeof(Image));
        root.SetActive(true);
    }

    /// <summary>
    /// The first active stage, or null; StartStage leaves just one active.
    /// </summary>
    public Stage stage {
        get { return screen.stages.FirstOrDefault(s => s.gameObject.activeSelf); }
    }

    // Plays one typed line as the player would and returns the screen, or a short line saying what was wrong.
    public string Command(string line) {
        // Empty entries are dropped, so a blank line is a tap. For click, words.Last() is the
        // object if given, else the name again: "click Take" passes Take as both; drop does the
        // same after its item.
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        int number;
        string error;
        if (words.Length == 0) {
            error = Tap();
        } else if (words.Length == 1 && int.TryParse(words[0], out number)) {
            error = Choose(number);
        } else if (words[0] == "click" && (words.Length == 2 || words.Length == 3)) {
            error = Busy() ?? Call("OnClick", words[1], words.Last(), null);
        } else if (words[0] == "drop" && (words.Length == 3 || words.Length == 4)) {
            error = Busy() ?? Drop(words[1], words[2], words.Last());
        } else if (words[0] == "view" && words.Length == 2 && int.TryParse(words[1], out number)) {
            error = Busy() ?? View(number);
        } else if (words[0] == "stage" && words.Length == 2 && int.TryParse(words[1], out number)) {
            error = StartStage(number);
        } else {
            error = "unknown command: " + line;
        }
        // A refused command lets no frame pass.
        if (error != null) {
            return error;
        }
        for (var t = 0f; t < SecondsPerCommand; t += Frame) {
            Engine.Step(Frame);
        }
        return Screen();
    }

    public void Dispose() {
        UnityEngine.Object.Destroy(root);
    }

    string StartStage(int number) {
        if (number < 1 || number > screen.stages.Length) {
            return "no stage " + number;
        }
        screen.StartStage(number);
        started = true;
        return null;
    }

    string Tap() {
        // Panels take the tap in this order; the story takes it only while no options are up,
        // since those need a number.
        if (screen.endPanel.activeSelf) {
            screen.OnClickEndPanel();
            // The tap leads to a stage start, so the handler list shows again.
            started = true;
        } else if (screen.clearPanel.activeSelf) {
            screen.OnClickClearPanel();
            started = true;
        } else if (screen.newOpPanelRoot.activeSelf) {
            screen.OnClickNewOpPanel();
        } else if (novel.gameObject.activeSelf && !novel.optionPanel.activeSelf) {
            novel.OnClickNovel();
        } else {
            return "nothing to tap";
        }
        return null;
    }

    /// <summary>
    /// number is 1-based; a label hidden because fewer options were offered counts as missing.
    /// </summary>
    string Choose(int number) {
        if (number < 1 || number > novel.optionLabels.Length || !novel.optionLabels[number - 1].gameObject.activeInHierarchy) {
            return "no option " + number;
        }
        novel.OnClickOption(number - 1);
        return null;
    }

    string View(int index) {
        screen.ChangeView(index);
        return null;
    }

    string Drop(string itemName, string name, string objName) {
        // Held items are searched first, then active draggables in the stage such as the LastKen
        // objects; the first exact name match wins.
        var item = screen.hideInNovel.GetComponentsInChildren<Draggable>(false).Concat(stage.GetComponentsInChildren<Draggable>(false)).FirstOrDefault(d => d.name == itemName);
        if (item == null) {
            return "no item " + itemName;
        }
        return Call("OnDrop", name, objName, item);
    }

    // Calls the stage's handler, while the item is dragged if there is one; the object is what the handler is passed.
    string Call(string prefix, string name, string objName, Draggable item) {
        // GetMethod matches case, so "click take" will not find OnClickTake.
        var handler = stage.GetType().GetMethod(prefix + name, BindingFlags.Public | BindingFlags.Instance);
        if (handler == null) {
            return "unknown name: " + name;
        }
        string objectName;
        if (!objectNames.TryGetValue(handler.Name, out objectName)) {
            objectName = name;
        }
        // The wired object is searched among inactive children too; if it is found but hidden, or
        // its Button is disabled, the click is refused, while if none exists the handler still
        // runs.
        var wired = stage.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => string.Equals(t.name, objectName, StringComparison.OrdinalIgnoreCase));
        var button = wired != null ? wired.GetComponent<Button>() : null;
        if (wired != null && (!wired.gameObject.activeInHierarchy || (button != null && !button.enabled))) {
            return "no " + name + " here";
        }
        // Only the first parameter is filled; any others stay null.
        var args = new object[handler.GetParameters().Length];
        if (args.Length > 0) {
            // The object must be active and named exactly; the handler gets its GameObject or its
            // component of the parameter's type.
            var target = stage.GetComponentsInChildren<Transform>(false).FirstOrDefault(t => t.name == objName);
            if (target == null) {
                return "no " + objName + " here";
            }
            var type = handler.GetParameters()[0].ParameterType;
            args[0] = type == typeof(GameObject) ? (object)target.gameObject : target.gameObject.GetComponent(type);
        }
        // The drag stays open while the handler runs so that StageScreenMgr.UseItem sees
        // isDragging; OnEndDrag undoes the 100-unit move.
        var pointer = new PointerEventData();
        if (item != null) {
            item.OnBeginDrag(pointer);
            pointer.delta = new Vector2(0f, 100f);
            item.OnDrag(pointer);
        }
        handler.Invoke(stage, args);
        if (item != null) {
            item.OnEndDrag(pointer);
        }
        return null;
    }

    // The stage takes no clicks while no stage plays, the filter covers the screen or a message or panel is up.
    string Busy() {
        if (stage == null) {
            return "no stage is playing";
        }
        if (novel.gameObject.activeSelf || screen.clearPanel.activeSelf || screen.endPanel.activeSelf || screen.newOpPanelRoot.activeSelf) {
            return "tap or choose first";
        }
        if (screen.alphaFilter.activeSelf) {
            return "the screen is covered";
        }
        return null;
    }

    public string Screen() {
        var text = new StringBuilder();
        if (stage == null) {
            return "no stage is playing";
        }
        text.AppendLine("[" + stage.GetType().Name + "]");
        if (started) {
            // OnClick has 7 letters and OnDrop 6: OnClickTake() gives "click Take", and
            // OnDropzonnbi with a parameter gives "drop ITEM zonnbi OBJ".
            var names = stage.GetType().GetMethods().Where(m => m.Name.StartsWith("OnClick") || m.Name.StartsWith("OnDrop"))
                .Select(m => (m.Name.StartsWith("OnClick") ? "click " + m.Name.Substring(7) : "drop ITEM " + m.Name.Substring(6)) + (m.GetParameters().Length > 0 ? " OBJ" : ""));
            text.AppendLine("answers to: " + string.Join(", ", names));
            started = false;
        }
        if (novel.gameObject.activeSelf && novel.msgPanel.activeSelf) {
            // The left face wins when both show; the prefix is the sprite's name, which Fill sets
            // to the field name for blank sprites.
            var face = novel.leftFace.gameObject.activeSelf ? novel.leftFace : novel.rightFace.gameObject.activeSelf ? novel.rightFace : null;
            text.AppendLine((face != null ? face.sprite.name + ": " : "") + novel.msgText.text);
        }
        if (novel.gameObject.activeSelf && novel.optionPanel.activeSelf) {
            // Stops at the first hidden label, since Options hides every label past the offered
            // texts.
            for (var i = 0; i < novel.optionLabels.Length && novel.optionLabels[i].gameObject.activeSelf; i++) {
                text.AppendLine((i + 1) + ". " + novel.optionLabels[i].text);
            }
        }
        if (novel.gameObject.activeSelf && novel.getItemPanel.activeSelf) {
            text.AppendLine("got item: " + novel.getItemText.text);
        }
        if (screen.clearPanel.activeSelf) {
            text.AppendLine("STAGE CLEAR");
        }
        if (screen.endPanel.activeSelf) {
            text.AppendLine("END: " + screen.endLabel.text);
        }
        if (screen.newOpPanelRoot.activeSelf) {
            text.AppendLine("NEW OPTION");
        }
        // Includes the active stage and its active descendants; one is listed if its name contains
        // Panel or it has non-empty Text.
        foreach (var shown in stage.GetComponentsInChildren<Transform>(false)) {
            var label = shown.GetComponent<Text>();
            if (shown.name.Contains("Panel") || (label != null && label.text != "")) {
                text.AppendLine("shown: " + (label != null ? label.text : shown.name));
            }
        }
        // Only items under hideInNovel are listed as held.
        var items = screen.hideInNovel.GetComponentsInChildren<Draggable>(false).Select(d => d.name);
        text.Append("items: " + string.Join(", ", items));
        return text.ToString();
    }

    T Add<T>(Transform parent, string name) where T : MonoBehaviour, new() {
        // Placeholder gives it an Image; Fill then puts the behaviour's field objects under this
        // same object.
        var behaviour = Placeholder(parent, name, typeof(RectTransform)).AddComponent<T>();
        Fill(behaviour, behaviour.transform);
        return behaviour;
    }

    Stage MakeStage(int number) {
        var go = Placeholder(root.transform, "Stage" + number, typeof(RectTransform));
        go.SetActive(false);
        // Classes Stage1 to Stage12 are found by name in Stage's assembly and added through the
        // generic AddComponent; a missing one makes GetType return null and MakeGenericMethod
        // throw.
        var add = typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(typeof(Stage).Assembly.GetType("Stage" + number));
        var stage = (Stage)add.Invoke(go, null);
        // This child is the stage's first, so Scene finds it at index 0.
        Fill(stage, Placeholder(go.transform, "Scene", typeof(RectTransform)).transform);
        return stage;
    }

    // Fills every public field that the scene would set with a placeholder named after the field.
    void Fill(MonoBehaviour behaviour, Transform parent) {
        foreach (var field in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
            var type = field.FieldType;
            if (type == typeof(StageScreenMgr)) {
                field.SetValue(behaviour, screen);
            } else if (type == typeof(Sprite) || type == typeof(AudioClip)) {
                var asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = field.Name;
                field.SetValue(behaviour, asset);
            } else if (type == typeof(Sprite[])) {
                // Three blank sprites named after the field plus 1 to 3, e.g. anim1 to anim3.
                field.SetValue(behaviour, Enumerable.Range(1, 3).Select(i => new Sprite { name = field.Name + i }).ToArray());
            } else if (type == typeof(ItemDef)) {
                field.SetValue(behaviour, new ItemDef { name = field.Name, itemName = field.Name });
            } else if (type == typeof(GameObject)) {
                field.SetValue(behaviour, Placeholder(parent, field.Name, type));
            } else if (typeof(Component).IsAssignableFrom(type)) {
                field.SetValue(behaviour, Placeholder(parent, field.Name, type).GetComponent(type));
            }
        }
    }

    /// <summary>
    /// Each placeholder gets one graphic, Text when Text is asked for and Image otherwise; Button
    /// and CanvasGroup are added next to the Image.
    /// </summary>
    static GameObject Placeholder(Transform parent, string name, Type type) {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        if (type == typeof(Text)) {
            go.AddComponent<Text>();
        } else {
            go.AddComponent<Image>();
        }
        if (type == typeof(Button)) {
            go.AddComponent<Button>();
        }
        if (type == typeof(CanvasGroup)) {
            go.AddComponent<CanvasGroup>();
        }
        return go;
    }

    void Slash(Transform parent) {
        Placeholder(parent, "Slash", typeof(Image));
    }

    /// <summary>
    /// number is 1-based; child 0 is the Scene object that MakeStage made.
    /// </summary>
    Transform Scene(int number) {
        return screen.stages[number - 1].transform.GetChild(0);
    }
}
