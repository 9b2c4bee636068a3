// The start: builds the shop scene from the scripts, as the scene file would in the engine, then plays it
// from typed commands (wait S, goto NAME, press/hold/release KEY, click NAME), one a line, and after each
// prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Shop
{
    /// <summary>
    /// Names run parallel to amounts by index, and each is also looked up by reflection as a
    /// GameManager field named after it plus Box. An entry with no such public field makes GetField
    /// return null, and Build then throws.
    /// </summary>
    static readonly string[] items = { "pepperoni", "cheese", "bacon", "sausage", "bolives", "gpeppers", "dough" };
    // How many of each ingredient a box holds: one recipe's worth.
    static readonly int[] amounts = { 5, 3, 4, 10, 7, 7, 1 };

    /// <summary>
    /// Every built point sits at height 1 and only x and z vary: At(-6, 8) is (-6, 1, 8).
    /// </summary>
    static Vector3 At(float x, float z) => new Vector3(x, 1, z);

    /// <summary>
    /// Parenting comes before placing, so at is always a world point even under a moved parent. A
    /// radius of zero, the default, leaves the object without any collider, and trigger matters
    /// only when a radius is given.
    /// </summary>
    static GameObject Make(string name, Vector3 at, Transform parent = null, string tag = "Untagged", float radius = 0, bool trigger = false)
    {
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.SetParent(parent);
        o.transform.position = at;
        if (radius > 0)
        {
            Collider c = o.AddComponent<Collider>();
            c.radius = radius;
            c.isTrigger = trigger;
        }
        return o;
    }

    /// <summary>
    /// Labels all sit at the origin. Passing false for shown hides the label and, through
    /// activeInHierarchy, everything later parented under it, which is how the PC menus and dialogs
    /// start closed.
    /// </summary>
    static GameObject Label(string name, string text, Transform parent = null, bool shown = true)
    {
        GameObject o = Make(name, At(0, 0), parent);
        o.AddComponent<Text>().text = text;
        o.SetActive(shown);
        return o;
    }

    /// <summary>
    /// The action runs only when Run's click command names this object while it is shown.
    /// </summary>
    static GameObject Button(string name, Transform parent, Action onClick)
    {
        GameObject o = Make(name, At(0, 0), parent);
        o.AddComponent<Button>().onClick = onClick;
        return o;
    }

    /// <summary>
    /// The tag is set to the item's name, such as pepperoni, and the food starts at its parent's
    /// world point. Its 0.25 collider is solid, so it only registers overlaps with triggers such as
    /// the oven, the hands or the dough.
    /// </summary>
    static GameObject Food(string name, Transform parent)
    {
        GameObject o = Make(name, parent.position, parent, name, 0.25f);
        o.AddComponent<Food>();
        o.AddComponent<Rigidbody>();
        return o;
    }

    public static void Build()
    {
        // Everything parented here stays inert: Find, Colliders and Step all skip objects that are
        // not active in the hierarchy.
        Transform prefabs = new GameObject("prefabs").transform;
        prefabs.gameObject.SetActive(false);
        // Keeps the name GameManager because Food finds the manager with GameObject.Find by that
        // name.
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.source = gm.gameObject.AddComponent<AudioSource>();
        // Each clip is stored in the public GameManager field of the same name. The clips are
        // empty objects whose only use is the name Look prints as sound NAME.
        foreach (string clip in new[] { "buySnd", "slice", "openOven", "closeOven", "boxshake" })
            typeof(GameManager).GetField(clip).SetValue(gm, new AudioClip { name = clip });
        gm.money = 1000;
        gm.moneyText = Label("moneyText", "").GetComponent<Text>();
        gm.fText = Label("FText", "").GetComponent<Text>();
        gm.nomoneytext = Label("nomoneytext", "You don't have enough money!", null, false);
        gm.textMailbox = Label("textMailbox", "Your order is in the mailbox!", null, false);
        gm.spawn = Make("spawn", At(0, 2)).transform;
        gm.doorSpawn = Make("doorSpawn", At(0, -2)).transform;

        // The PC screen, its menus, and a confirm dialog with yes and no for each item.
        gm.PC = Label("PC", "Shop PC", null, false);
        gm.buyFood = Label("buyFood", "Buy food", gm.PC.transform, false);
        gm.deliveries = Label("deliveries", "Deliveries", gm.PC.transform, false);
        Button("buyFoodButton", gm.PC.transform, () => gm.openMenu(gm.buyFood));
        Button("deliveriesButton", gm.PC.transform, () => gm.openMenu(gm.deliveries));
        Button("closeButton", gm.PC.transform, gm.disableMenu);
        // Clicking an item's button opens its dialog, whose yes button buys the item and whose no
        // button calls gm.no.
        for (int i = 0; i < items.Length; i++)
        {
            // Copied into a loop-local variable so each closure below keeps its own item.
            // Capturing i instead would leave every button reading i as 7 after the loop, past the
            // end of items.
            string item = items[i];
            GameObject dialog = Label(item + "Dialog", "Buy " + item + "?", gm.buyFood.transform, false);
            Button(item + "Button", gm.buyFood.transform, () => gm.yesNo(dialog));
            Button(item + "Yes", dialog.transform, () => gm.buy(item));
            Button(item + "No", dialog.transform, gm.no);

            // The box template is a solid 0.5 sphere tagged box, and objectsInBox holds amounts[i]
            // hidden foods: five for pepperoni, one for dough.
            GameObject box = Make(item + "Box", At(0, 0), prefabs, "box", 0.5f);
            Box opens = box.AddComponent<Box>();
            opens.objectsInBox = new GameObject[amounts[i]];
            for (int n = 0; n < amounts[i]; n++)
            {
                GameObject food = Food(item, box.transform);
                food.SetActive(false);
                opens.objectsInBox[n] = food;
            }
            // Fills the field named after the box, such as pepperoniBox. The dough lines below
            // read doughBox, so this loop must run first.
            typeof(GameManager).GetField(item + "Box").SetValue(gm, box);
        }
        // The dough is the pizza: its trigger takes the toppings, its pizzaType collider shows the name.
        GameObject dough = gm.doughBox.GetComponent<Box>().objectsInBox[0];
        // As a 0.3 trigger the dough reports overlaps with solid 0.25 toppings whose centres lie
        // within 0.55 of its own.
        dough.GetComponent<Collider>().radius = 0.3f;
        dough.GetComponent<Collider>().isTrigger = true;
        dough.AddComponent<Pizza>();
        // A solid 0.4 child tagged pizzaType sits at the dough's centre and so moves with it.
        Make("pizzaType", dough.transform.position, dough.transform, "pizzaType", 0.4f);

        // Three tables of four chairs; guests sit one unit above a chair.
        Table[] tables = new Table[3];
        for (int i = 0; i < 3; i++)
        {
            // x is -4, 0 and 4 for the three tables, each a trigger of radius 1.5 centred at (x,
            // 1, 8).
            float x = 4 * i - 4;
            GameObject table = Make("Table" + (i + 1), At(x, 8), null, "Table", 1.5f, true);
            tables[i] = table.AddComponent<Table>();
            Transform[] chairs = new Transform[4];
            // Even chairs go one unit left and odd ones one unit right, the first two at z 7 and
            // the last two at z 9. So chair1 is (x-1, 0, 7) and chair4 is (x+1, 0, 9), at height 0
            // rather than At's 1.
            for (int c = 0; c < 4; c++)
                chairs[c] = Make("chair" + (c + 1), new Vector3(x + (c % 2 == 0 ? -1 : 1), 0, c < 2 ? 7 : 9), table.transform).transform;
            tables[i].chair1 = chairs[0];
            tables[i].chair2 = chairs[1];
            tables[i].chair3 = chairs[2];
            tables[i].chair4 = chairs[3];
            Make("tablepos" + (i + 1), At(x, 8));
        }
        gm.table1 = tables[0];
        gm.table2 = tables[1];
        gm.table3 = tables[2];
        // Four trigger markers, each a 0.5 sphere with no script of its own.
        Make("point", At(0, 4), null, "Untagged", 0.5f, true);
        Make("doorPoint", At(0, 0), null, "Untagged", 0.5f, true);
        Make("leftPoint", At(-8, -2), null, "Untagged", 0.5f, true);
        Make("rightPoint", At(8, -2), null, "Untagged", 0.5f, true);

        // The guest, with the paper it drops: the note's text lies two levels under the paper's first child.
        GameObject paper = Make("paper", At(0, 0), prefabs);
        Label("note", "", Make("canvas", At(0, 0), paper.transform).transform);
        // The guest template's am and rb point at its own parts, which Engine.Clone remaps onto
        // each copy's own. Paper lies outside the guest, so copies keep pointing at this one
        // paper.
        gm.NPC = Make("NPC", At(0, 0), prefabs, "NPC", 0.5f);
        Make("hand", At(0, 0.5f), gm.NPC.transform);
        NPCController guest = gm.NPC.AddComponent<NPCController>();
        guest.am = gm.NPC.AddComponent<Animator>();
        guest.rb = gm.NPC.AddComponent<Rigidbody>();
        guest.paper = paper;

        GameObject mailbox = Make("mailbox", At(-6, 0), null, "mailbox", 0.4f);
        // Bought items land at (-4.8, 1, 0), 1.2 to the right of the mailbox in x, and move with
        // it as its child.
        gm.boughtItems = Make("boughtItems", At(-4.8f, 0), mailbox.transform).transform;
        Make("pc", At(-6, 6), null, "pc", 0.5f);
        Make("oven", At(6, 6), null, "oven", 0.8f, true);
        GameObject door = Make("ovenDoor", At(6, 4.6f), null, "ovenDoor", 0.3f);
        // The door starts showing its closed look, with the opened one hidden.
        gm.ovenDoorOpened = Make("ovenDoorOpened", At(6, 4.6f), door.transform);
        gm.ovenDoorOpened.SetActive(false);
        gm.ovenDoorClosed = Make("ovenDoorClosed", At(6, 4.6f), door.transform);
        Machine machine = Make("ketchupMachine", At(6, 0), null, "Untagged", 0.5f, true).AddComponent<Machine>();
        // The machine spawns at its own position. Its template is a hidden ketchup food kept under
        // prefabs.
        machine.spawnPoint = machine.transform;
        machine.spawnObject = Food("ketchup", prefabs);
        Make("phone", At(-6, 8)).AddComponent<Phone>();
        Make("passerBy", At(-10, -6)).AddComponent<NpcMove>();

        // The player: its camera with a child camera, and both hands with their pickup points.
        GameObject player = Make("Player", At(0, 2));
        PlayerController control = player.AddComponent<PlayerController>();
        gm.pc = player.AddComponent<FirstPersonController>();
        // The mailbox's Animator goes to the player controller as mailboxZeksam, so its parameters
        // show in Look under the mailbox's name.
        control.mailboxZeksam = mailbox.AddComponent<Animator>();
        control.quitText = Label("quitText", "Press Escape again to quit", null, false);
        // The camera shares the player's point, so its local offset is zero. Its MainCamera tag
        // makes it Camera.main.
        GameObject view = Make("MainCamera", At(0, 2), player.transform, "MainCamera");
        view.AddComponent<Camera>();
        Make("HandsCamera", At(0, 2), view.transform).AddComponent<Camera>();
        control.rightHand = Make("rightHand", At(0, 0), view.transform, "RightHand", 0.25f, true);
        control.leftHand = Make("leftHand", At(0, 0), view.transform, "LeftHand", 0.25f, true);
        // Hands are placed by local offset after parenting, 0.3 to either side and 1.3 ahead of
        // the camera, so they turn with it.
        control.rightHand.transform.localPosition = new Vector3(0.3f, 0, 1.3f);
        control.leftHand.transform.localPosition = new Vector3(-0.3f, 0, 1.3f);
        // Each pickup point is made at its hand's current world point, so it sits at the hand's
        // centre, which is where Food moves a held item.
        control.pickupRight = Make("pickupRight", control.rightHand.transform.position, control.rightHand.transform);
        control.pickupLeft = Make("pickupLeft", control.leftHand.transform.position, control.leftHand.transform);
        // Hidden hands have no colliders in play, so Food's pick-up check can fire only once
        // something shows them.
        control.rightHand.SetActive(false);
        control.leftHand.SetActive(false);
    }

    /// <summary>
    /// Setting Engine.scene first lets every later reload, such as one asked for through
    /// SceneManager.LoadScene, rebuild the shop through Build. The first Look is the baseline the
    /// first command is compared with.
    /// </summary>
    public static void Open()
    {
        Engine.scene = Build;
        Engine.Load();
        seen = Look();
    }

    /// <summary>
    /// Holds the look after loading or after the last command. Run compares against it and then
    /// replaces it.
    /// </summary>
    static Dictionary<object, string> seen;

    // What a player would see: objects shown, texts, sounds played, animations, fields of view, the cursor.
    static Dictionary<object, string> Look()
    {
        // Keys are the objects themselves, their Text, Animator and Camera components, a (source,
        // plays) pair and the cursor string. A hidden object gets only its hidden entry, so its
        // text and the rest drop out.
        Dictionary<object, string> look = new Dictionary<object, string>();
        foreach (GameObject o in Engine.objects)
        {
            look[o] = o.activeInHierarchy ? "shown" : "hidden";
            if (!o.activeInHierarchy) continue;
            Text text = o.GetComponent<Text>();
            if (text != null) look[text] = o.name + ": " + text.text;
            AudioSource sound = o.GetComponent<AudioSource>();
            // Keying on the play count makes each new play a new entry, so a sound played again in
            // a later command is reported again.
            if (sound?.plays > 0) look[(sound, sound.plays)] = "sound " + sound.clip.name;
            Animator animator = o.GetComponent<Animator>();
            if (animator?.parameters != null) look[animator] = o.name + " animation " + string.Join(", ", animator.parameters.Select(p => p.Key + "=" + p.Value));
            Camera camera = o.GetComponent<Camera>();
            if (camera != null) look[camera] = o.name + " field of view " + camera.fieldOfView;
        }
        look["cursor"] = "cursor " + Cursor.lockState + (Cursor.visible ? ", shown" : ", hidden");
        return look;
    }

    static IEnumerable<string> Tell(Dictionary<object, string> before, Dictionary<object, string> after)
    {
        // Closing the PC hides PC and its three buttons alike, but only hidden PC is printed,
        // because each button's verb equals its parent's.
        Dictionary<GameObject, string> verbs = new Dictionary<GameObject, string>();
        foreach (GameObject o in before.Keys.Concat(after.Keys).OfType<GameObject>().Distinct())
        {
            string was = before.GetValueOrDefault(o), now = after.GetValueOrDefault(o);
            // Gone after being shown gives removed, and new and shown gives created. Present in
            // both with a different state gives that state, shown or hidden. Anything else gives
            // nothing, such as a new hidden object.
            verbs[o] = now == null ? (was == "shown" ? "removed" : null) : was == null ? (now == "shown" ? "created" : null) : was != now ? now : null;
        }
        // A child that changes with its parent goes without saying.
        foreach ((GameObject o, string verb) in verbs)
            if (verb != null && (o.transform.parent == null || verbs.GetValueOrDefault(o.transform.parent.gameObject) != verb))
                yield return verb + " " + o.name;
        // Other entries print whenever their text is new or differs. Entries that vanish, such as
        // the text of a label just hidden, print nothing.
        foreach ((object key, string now) in after)
            if (!(key is GameObject) && before.GetValueOrDefault(key) != now) yield return now;
    }

    /// <summary>
    /// GetKeyDown and GetKeyUp see the key for exactly this one frame, since Step clears down and
    /// up at its end. The held set keeps the key until a release.
    /// </summary>
    static void Key(KeyCode key, bool down)
    {
        (down ? Input.down : Input.up).Add(key);
        if (down) Input.held.Add(key);
        else Input.held.Remove(key);
        Engine.Step();
    }

    // Runs one command and prints what changed.
    public static void Run(string line)
    {
        // Only the first space splits, so the argument keeps any inner spaces.
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        // Loads are counted so a reload during the command can be told apart below.
        int loads = Engine.loads;
        // Looked up before the command runs and only among shown objects, so hidden ones count as
        // absent.
        GameObject target = GameObject.Find(arg);
        // Key names parse regardless of case, and IsDefined turns away numbers KeyCode has no
        // member for, such as 99.
        bool known = Enum.TryParse(arg, true, out KeyCode key) && Enum.IsDefined(key);
        switch (words[0])
        {
            case "wait":
                // Seconds become whole frames rounded up: wait 1 steps 50 times and wait 0.05
                // steps 3 times.
                for (int i = Engine.Frames(float.Parse(arg)); i > 0; i--) Engine.Step();
                break;
            case "goto":
                // Walking is the first-person controller's part, so none while it is off.
                GameObject player = GameObject.Find("Player");
                if (target != null && player.GetComponent<FirstPersonController>().enabled)
                {
                    Vector3 to = target.transform.position, way = to - player.transform.position;
                    way.y = 0;
                    // Lands 1.5 short of the target along the flat line from the player, at the
                    // target's height, then faces it. From (0, 1, 2) to the pc at (-6, 1, 6), the
                    // way is (-6, 0, 4) and the player ends near (-4.75, 1, 5.17).
                    player.transform.position = to - way.normalized * 1.5f;
                    player.transform.LookAt(to);
                }
                Engine.Step();
                break;
            // A press is one frame with the key down followed by one frame with it up.
            case "press" when known:
                Key(key, true);
                Key(key, false);
                break;
            case "hold" when known:
            case "release" when known:
                Key(key, words[0] == "hold");
                break;
            case "click":
                if (target?.GetComponent<Button>() != null)
                {
                    // Set before the handler runs so the handler can read which object was
                    // clicked. A name that is not a shown button still costs one frame.
                    EventSystem.current.currentSelectedGameObject = target;
                    target.GetComponent<Button>().onClick();
                }
                Engine.Step();
                break;
            // Also reached by press, hold or release with an unknown key. Nothing steps and seen
            // stays as it was.
            default:
                Console.WriteLine("commands: wait S, goto NAME, press KEY, hold KEY, release KEY, click NAME");
                return;
        }
        if (target == null && (words[0] == "goto" || words[0] == "click")) Console.WriteLine("nothing named " + arg + " here");
        Dictionary<object, string> now = Look();
        // After a reload the diff is skipped, and seen starts over from the new scene's look.
        if (Engine.loads != loads) Console.WriteLine("scene 0 loaded");
        else
            foreach (var same in Tell(seen, now).GroupBy(l => l))
                Console.WriteLine(same.Key + (same.Count() > 1 ? " (" + same.Count() + ")" : ""));
        seen = now;
    }

    public static void Main()
    {
        Open();
        Console.WriteLine("scene 0 loaded");
        // Reads until input ends, skipping blank lines.
        for (string line; (line = Console.ReadLine()) != null;)
            if (line.Trim() != "") Run(line);
    }
}
