// Stand-in for the player's screen, mouse and keyboard: the console driver. Reads commands from
// standard input between frames (call, click, type, toggle, slide, key, wait, show, scene, quit)
// and paces frames in real time.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Driver
    {
        /// <summary>Charge la scène 0 et fait tourner le jeu jusqu'à Application.Quit ou la fin de l'entrée.</summary>
        public static void Run()
        {
            var lines = new BlockingCollection<string>();
            new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
            SceneManager.LoadScene(0);
            const float dt = 1f / 60f;
            float waitUntil = 0;
            var clock = System.Diagnostics.Stopwatch.StartNew();
            double next = 0;
            while (!Engine.QuitRequested)
            {
                if (Time.unscaledTime >= waitUntil && lines.TryTake(out var line))
                {
                    var w = Execute(line);
                    if (w > 0) waitUntil = Time.unscaledTime + w;
                }
                else if (lines.IsCompleted && Time.unscaledTime >= waitUntil) { Engine.Print("(fin de l'entrée)"); break; }
                Engine.Step(dt);
                next += dt;
                var ahead = next - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        /// <summary>Exécute une commande ; rend le temps à attendre (commande wait).</summary>
        public static float Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return 0;
            var arg = parts.Length > 1 ? parts[1].Trim() : "";
            Engine.Print("> " + line.Trim());
            try
            {
                switch (parts[0])
                {
                    case "call": Call(arg); break;
                    case "click": Click(Resolve(arg)); break;
                    case "type": { var (p, v) = Split(arg); Resolve(p).GetComponent<TMP_InputField>().text = v; break; }
                    case "toggle": { var (p, v) = Split(arg); Resolve(p).GetComponent<Toggle>().isOn = v == "on"; break; }
                    case "slide": { var (p, v) = Split(arg); Resolve(p).GetComponent<Slider>().value = float.Parse(v, CultureInfo.InvariantCulture); break; }
                    case "key": Input.keysDown.Add(Enum.Parse<KeyCode>(arg, true)); break;
                    case "wait": return float.Parse(arg, CultureInfo.InvariantCulture);
                    case "show": Show(); break;
                    case "scene": Engine.Print("scene " + SceneManager.GetActiveScene().buildIndex + " " + SceneManager.GetActiveScene().name); break;
                    case "quit": Engine.QuitRequested = true; break;
                    default: Engine.Print("commandes : call <Composant>.<Méthode> [arg] | click <chemin> | type <chemin> <texte> | toggle <chemin> on|off | slide <chemin> <valeur> | key <KeyCode> | wait <s> | show | scene | quit"); break;
                }
            }
            catch (Exception e) { Engine.Print("! " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
            return 0;
        }

        static (string, string) Split(string arg)
        {
            var i = arg.IndexOf(' ');
            return i < 0 ? (arg, "") : (arg.Substring(0, i), arg.Substring(i + 1));
        }

        // Ce que fait un bouton de la scène : un gestionnaire public avec son argument constant.
        static void Call(string arg)
        {
            var (target, value) = Split(arg);
            var dot = target.LastIndexOf('.');
            string type = target.Substring(0, dot), method = target.Substring(dot + 1);
            var comp = Object.FindObjectsOfType<MonoBehaviour>(true).OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault(c => c.GetType().Name == type)
                ?? throw new ArgumentException("aucun " + type + " actif dans la scène");
            var m = comp.GetType().GetMethods(Engine.AnyInstance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (value == "" ? 0 : 1))
                ?? throw new ArgumentException("pas de méthode " + target);
            object[] args = value == "" ? null : new[] { Convert(value, m.GetParameters()[0].ParameterType) };
            var r = m.Invoke(comp, args);
            if (r is System.Collections.IEnumerator e) comp.StartCoroutine(e);
        }

        static object Convert(string v, Type t) =>
            t == typeof(string) ? v : t == typeof(bool) ? v == "true" || v == "on" || v == "1" :
            t.IsEnum ? Enum.Parse(t, v) : System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);

        /// <summary>Un clic sur l'objet : bouton, bascule, gestionnaire de clic, ou collider visé par la souris.</summary>
        public static void Click(GameObject g)
        {
            var pos = g.transform.position;
            Input.mousePosition = pos;
            Input.clickTarget = g;
            Input.mouseDown.Add(0);
            if (g.GetComponent<Collider>() != null) return;
            var e = new PointerEventData(EventSystem.current) { position = pos, pointerPress = g };
            // La souris passe d'abord sur l'objet (sortie du précédent, entrée sur celui-ci), puis le sélectionne.
            if (hovered != g)
            {
                if (hovered) ExecuteEvents.Execute(hovered, e, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(g, e, ExecuteEvents.pointerEnterHandler);
                hovered = g;
            }
            if (g.GetComponent<Selectable>() != null) EventSystem.current.SetSelectedGameObject(g);
            // Only pointer enter, exit and click reach the object. A real pointer in Unity also
            // sends pointer down and up first, so IPointerDownHandler and IPointerUpHandler never
            // run from this command.
            if (!ExecuteEvents.Execute(g, e, ExecuteEvents.pointerClickHandler)) Engine.Print("(rien à cliquer sur " + Path(g) + ")");
        }

        static GameObject hovered;
        internal static void Clear() => hovered = null;

        // ---------------- Chemins : "parent/enfant", "nom#2" pour le deuxième frère du même nom.
        public static string Path(GameObject g)
        {
            var t = g.transform;
            var siblings = t.parent != null ? t.parent.children.Select(c => c.gameObject) : Engine.AllObjects().Where(x => x.transform.parent == null);
            var same = siblings.Where(x => x.name == g.name).ToList();
            var seg = same.Count > 1 && same.IndexOf(g) > 0 ? g.name + "#" + (same.IndexOf(g) + 1) : g.name;
            return t.parent == null ? seg : Path(t.parent.gameObject) + "/" + seg;
        }

        public static GameObject Resolve(string path)
        {
            var found = Engine.AllObjects().Where(g => g.activeInHierarchy).FirstOrDefault(g => Path(g) == path)
                ?? Engine.AllObjects().FirstOrDefault(g => Path(g) == path);
            return found ?? throw new ArgumentException("pas d'objet " + path);
        }

        /// <summary>Les textes, champs de saisie, bascules, curseurs et images du décor (position, couleur) actifs de la scène, avec leurs chemins.</summary>
        public static void Show()
        {
            foreach (var g in Engine.AllObjects().Where(g => g.activeInHierarchy))
            {
                var input = g.GetComponent<TMP_InputField>();
                if (input != null) { Engine.Print("[saisie] " + Path(g) + " = \"" + input.text + "\""); continue; }
                var toggle = g.GetComponent<Toggle>();
                if (toggle != null) Engine.Print("[bascule] " + Path(g) + " = " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " (verrouillée)"));
                var slider = g.GetComponent<Slider>();
                if (slider != null) Engine.Print("[curseur] " + Path(g) + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
                var sprite = g.GetComponent<SpriteRenderer>();
                if (sprite != null && sprite.enabled && g.GetComponentInParent<Canvas>() == null)
                    Engine.Print("[image] " + Path(g) + " " + g.transform.position + (sprite.color.Equals(Color.white) ? "" : " " + sprite.color));
                var text = g.GetComponent<TMP_Text>();
                if (text != null && text.enabled && text.text != "" && (g.transform.parent == null || g.transform.parent.GetComponent<TMP_InputField>() == null))
                    Engine.Print(Path(g) + " = \"" + text.text.Replace("\n", "\\n") + "\"");
            }
        }
    }
}
