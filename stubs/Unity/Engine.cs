// Stand-in for the Unity player loop: object registry, life cycle (Awake, OnEnable, Start, Update,
// LateUpdate, OnDisable, OnDestroy), coroutines, Invoke, deferred Destroy, Instantiate, scene loading
// and the serializer's filling of unwired fields. One call, Engine.Step, runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float due, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<int, (string name, Action build)> buildList = new Dictionary<int, (string, Action)>();
        static readonly List<Component> building = new List<Component>();
        static bool isBuilding;
        static (int index, AsyncOperation op)? pendingLoad;
        internal static int frameCount;
        internal static float time, unscaledTime, deltaTime;
        public static bool QuitRequested { get; internal set; }
        public static Scene ActiveScene { get; private set; } = new Scene(-1, "");
        /// <summary>Tout ce que la partie écrit (Debug.Log…) passe par ici ; les tests peuvent s'y brancher.</summary>
        public static Action<string> Output = Console.WriteLine;
        public static void Print(string s) { lock (objects) Output(s); }

        // ---------------- Objets
        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => !g.destroyed).ToList();

        /// <summary>Remet le moteur à zéro (entre deux tests).</summary>
        public static void Reset()
        {
            foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); building.Clear();
            pendingLoad = null; isBuilding = false; QuitRequested = false; frameCount = 0; time = unscaledTime = deltaTime = 0;
            ActiveScene = new Scene(-1, ""); Input.Clear(); SceneManager.ClearEvents(); Driver.Clear();
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject root) =>
            root.GetComponentsInChildren<MonoBehaviour>(true);
        internal static HashSet<MonoBehaviour> ActiveBehaviours(GameObject g) =>
            g == null ? new HashSet<MonoBehaviour>() : Behaviours(g).Where(b => b.isActiveAndEnabled).ToHashSet();

        internal static void ActivationChanged(GameObject g, HashSet<MonoBehaviour> before)
        {
            if (isBuilding) return;
            foreach (var b in Behaviours(g).ToList())
            {
                bool now = b.isActiveAndEnabled;
                if (!b.gameObject.activeInHierarchy) coroutines.RemoveAll(c => c.owner == b);
                if (before.Contains(b) && !now) Call(b, "OnDisable");
                if (b.gameObject.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                if (!before.Contains(b) && now && b) Call(b, "OnEnable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (isBuilding) { building.Add(c); return; }
            if (c is MonoBehaviour b) Wake(b);
        }

        static void Wake(MonoBehaviour b)
        {
            if (!b || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b && b.isActiveAndEnabled) Call(b, "OnEnable");
        }

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Method(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(t, name)] = m;
        }

        internal static object Call(MonoBehaviour b, string name)
        {
            var m = Method(b.GetType(), name);
            if (m == null) return null;
            try
            {
                var r = m.Invoke(b, null);
                if (r is IEnumerator e) return StartCoroutine(b, e);
                return r;
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            return null;
        }

        internal static void LogException(Exception e) => Print(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        // ---------------- Destroy
        internal static void Destroy(Object o, float t)
        {
            if (o.pendingDestroy) return;
            if (t <= 0) o.pendingDestroy = true;
            destroyQueue.Add((o, time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                var all = Behaviours(g).ToList();
                foreach (var b in all.Where(b => b.isActiveAndEnabled)) Call(b, "OnDisable");
                foreach (var b in all.Where(b => b.awoken)) Call(b, "OnDestroy");
                coroutines.RemoveAll(c => all.Contains(c.owner));
                void Mark(GameObject x)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                    foreach (var ch in x.transform.children) Mark(ch.gameObject);
                }
                Mark(g);
                g.transform.parentValue?.children.Remove(g.transform);
                g.transform.parentValue = null;
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    if (b.isActiveAndEnabled) Call(b, "OnDisable");
                    if (b.awoken) Call(b, "OnDestroy");
                    coroutines.RemoveAll(x => x.owner == b);
                }
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
            }
            else o.destroyed = true;
        }

        // ---------------- Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Print("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            co.waiting = null;
            while (true)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); moved = false; co.stack.Clear(); }
                if (co.done) return;
                if (!moved)
                {
                    if (co.stack.Count > 0) co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; coroutines.Remove(co); return; }
                    continue;
                }
                var cur = top.Current;
                if (cur is IEnumerator e2 && !(cur is CustomYieldInstruction)) { co.stack.Push(e2); continue; }
                co.waiting = cur ?? co;
                co.resumeAt = cur is WaitForSeconds w ? time + w.seconds : 0;
                co.lastFrame = frameCount;
                return;
            }
        }

        static bool Ready(Coroutine co) => co.waiting switch
        {
            WaitForEndOfFrame _ => false,
            WaitForSeconds _ => time >= co.resumeAt,
            CustomYieldInstruction y => !y.keepWaiting,
            Coroutine c when c != co => c.done,
            AsyncOperation op => op.isDone,
            _ => co.lastFrame < frameCount,
        };

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c, IEnumerator e)
        {
            foreach (var co in coroutines.Where(x => x.owner == owner && (x == c || (e != null && x.routine == e))).ToList())
            { co.done = true; coroutines.Remove(co); }
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines.Where(x => x.owner == owner).ToList()) { co.done = true; coroutines.Remove(co); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || !co.owner) continue;
                if (endOfFrame ? co.waiting is WaitForEndOfFrame : Ready(co)) Advance(co);
            }
        }

        // ---------------- Invoke
        internal static void Invoke(MonoBehaviour b, string m, float t, float repeat) => invokes.Add((b, m, time + t, repeat));
        internal static void CancelInvoke(MonoBehaviour b, string m) => invokes.RemoveAll(i => i.owner == b && (m == null || i.method == m));
        internal static bool IsInvoking(MonoBehaviour b, string m) => invokes.Any(i => i.owner == b && i.method == m);

        static void RunInvokes()
        {
            foreach (var inv in invokes.Where(i => i.due <= time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.owner) continue;
                if (inv.repeat > 0) invokes.Add((inv.owner, inv.method, inv.due + inv.repeat, inv.repeat));
                Call(inv.owner, inv.method);
            }
        }

        // ---------------- Boucle
        /// <summary>Exécute une image de la durée donnée (en secondes de jeu).</summary>
        public static void Step(float dt = 1f / 60f)
        {
            frameCount++;
            // Unlike Unity, which caps Time.deltaTime at Time.maximumDeltaTime, this stub takes
            // the step as given. For example, Step(1f) with timeScale 1 moves time and deltaTime
            // by a whole second.
            deltaTime = dt * Time.timeScale;
            time += deltaTime;
            unscaledTime += dt;
            var all = AllObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (var b in all)
                if (b && b.isActiveAndEnabled && b.awoken && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (var b in all)
                if (b && b.isActiveAndEnabled && b.started) Call(b, "Update");
            RunInvokes();
            RunCoroutines(false);
            foreach (var b in all)
                if (b && b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            LoadPending();
            RunCoroutines(true);
            foreach (var d in destroyQueue.Where(d => d.due <= time).ToList())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Exécute des images jusqu'à ce que la condition soit vraie (ou le délai de jeu passé).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = 0.05f)
        {
            var realLimit = DateTime.UtcNow.AddSeconds(Math.Max(10, maxSeconds));
            for (float t = 0; t < maxSeconds && DateTime.UtcNow < realLimit; t += dt)
            {
                if (condition()) return true;
                Step(dt);
                // Le temps de jeu ne dépasse pas le temps réel tant qu'une requête web est en cours.
                System.Threading.SpinWait.SpinUntil(() => UnityEngine.Networking.UnityWebRequest.Pending == 0, TimeSpan.FromSeconds(dt));
            }
            return condition();
        }

        /// <summary>Avance le temps de jeu de tant de secondes.</summary>
        public static void Run(float seconds, float dt = 0.05f) => RunUntil(() => false, seconds, dt);

        // ---------------- Scènes
        public static void RegisterScene(int index, string name, Action build) => buildList[index] = (name, build);
        internal static int SceneIndex(string name) => buildList.First(kv => kv.Value.name == name).Key;
        internal static int SceneCount => buildList.Count;

        internal static AsyncOperation RequestLoad(int index)
        {
            if (!buildList.ContainsKey(index)) throw new ArgumentException("Scene " + index + " is not in the build list");
            var op = new AsyncOperation();
            // Only one load is held at a time. A second request made before LoadNow runs replaces
            // the first, whose operation then never completes; Unity instead carries out both
            // loads in turn.
            pendingLoad = (index, op);
            return op;
        }

        static void LoadPending()
        {
            if (pendingLoad is not (var index, var op)) return;
            // The stub fakes loading progress at 0.3 per frame until it reaches 0.9, so a
            // requested scene is swapped in a few frames later. In Unity, progress follows the
            // actual load.
            if (op.progress < 0.9f) { op.progress = Math.Min(0.9f, op.progress + 0.3f); return; }
            if (!op.allowSceneActivation) return;
            pendingLoad = null;
            LoadNow(index);
            op.Complete();
        }

        
        static void LoadNow(int index)
        {
            foreach (var g in AllObjects().Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
            destroyQueue.RemoveAll(d => d.obj.destroyed);
            ActiveScene = new Scene(index, buildList[index].name);
            isBuilding = true;
            building.Clear();
            try
            {
                buildList[index].build();
                foreach (var c in building.ToList()) FillSerialized(c);
            }
            finally { isBuilding = false; }
            var created = building.ToList();
            building.Clear();
            foreach (var b in created.OfType<MonoBehaviour>()) if (b && b.gameObject.activeInHierarchy && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            foreach (var b in created.OfType<MonoBehaviour>()) if (b && b.isActiveAndEnabled) Call(b, "OnEnable");
            SceneManager.RaiseLoaded(ActiveScene);
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        internal static IEnumerable<FieldInfo> ScriptFields(Type t)
        {
            for (var k = t; k != null && k.Assembly != typeof(Object).Assembly; k = k.BaseType)
                foreach (var f in k.GetFields(AnyInstance | BindingFlags.DeclaredOnly)) yield return f;
        }

        // Comme le sérialiseur de Unity : chaque champ sérialisé laissé vide reçoit une valeur.
        static void FillSerialized(Component c)
        {
            foreach (var f in ScriptFields(c.GetType()).Where(Serialized))
            {
                if (f.GetValue(c) is object v && !(v is Object o && o.destroyed)) continue;
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                else if (t == typeof(GameObject)) value = Child(f.Name, c);
                else if (typeof(Component).IsAssignableFrom(t))
                {
                    if (t.Assembly != typeof(Object).Assembly || t.IsAbstract) continue; // les scripts du jeu sont câblés par la scène
                    // Unity also leaves an unwired engine component field null. Here the field
                    // gets a child named after it, carrying either its Transform or a new
                    // component of the field's type.
                    var g = Child(f.Name, c);
                    value = t == typeof(Transform) ? g.transform : g.AddComponent(t);
                }
                else if (typeof(Object).IsAssignableFrom(t)) { if (!t.IsAbstract) { var n = (Object)Activator.CreateInstance(t); n.name = f.Name; value = n; } }
                else if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                if (value != null) f.SetValue(c, value);
            }
        }

        // L'objet créé pour un champ non câblé est un enfant de l'objet du script : il vit et meurt avec lui.
        static GameObject Child(string name, Component owner)
        {
            var g = new GameObject(name);
            g.transform.SetParent(owner.transform, false);
            return g;
        }

        // ---------------- Instantiate
        internal static T Clone<T>(T original, Transform parent, Vector3? position, bool worldStays, Quaternion? rotation = null) where T : Object
        {
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.ShallowCopy(); copy.destroyed = false; copy.pendingDestroy = false; copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>();
            var created = new List<GameObject>();
            GameObject Copy(GameObject src)
            {
                var g = new GameObject(src, src.name);
                created.Add(g);
                map[src] = g;
                foreach (var c in src.components.Where(c => !c.destroyed))
                {
                    var n = (Component)c.ShallowCopy();
                    n.gameObjectValue = g; n.destroyed = false; n.pendingDestroy = false;
                    if (n is MonoBehaviour mb) { mb.awoken = mb.started = false; }
                    if (n is Transform t) { t.parentValue = null; t.ResetChildren(); }
                    g.components.Add(n);
                    map[c] = n;
                }
                foreach (var ch in src.transform.children.Where(x => !x.destroyed))
                {
                    var cg = Copy(ch.gameObject);
                    cg.transform.parentValue = g.transform;
                    g.transform.children.Add(cg.transform);
                }
                return g;
            }
            var root = Copy(srcGo);
            root.name = srcGo.name + "(Clone)";
            foreach (var g in created)
                foreach (var c in g.components) Remap(c, map);
            if (parent != null)
            {
                root.transform.parentValue = parent;
                parent.children.Add(root.transform);
                if (position == null && worldStays) root.transform.position = srcGo.transform.position;
            }
            if (position != null) root.transform.position = position.Value;
            if (rotation != null) root.transform.rotation = rotation.Value;
            foreach (var c in created.SelectMany(g => g.components))
                if (isBuilding) building.Add(c); else if (c is MonoBehaviour b) Wake(b);
            return original is GameObject ? (T)(object)root : (T)map[original];
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            object Map(object v) => v != null && map.TryGetValue(v, out var n) ? n : v;
            // Unity's Instantiate copies only serialized fields and gives the clone's other fields
            // their initial values. This stub keeps every instance field from the shallow copy,
            // and each reference to an object inside the copied hierarchy is switched to its copy.
            // For example, a private field pointing at a child of the original ends up pointing at
            // the clone's child.
            foreach (var f in ScriptFields(c.GetType()).Concat(c.GetType().Assembly == typeof(Object).Assembly ? StubFields(c.GetType()) : Enumerable.Empty<FieldInfo>()))
            {
                if (f.IsStatic || f.IsInitOnly && !(f.GetValue(c) is IList || f.GetValue(c) is Events.UnityEventBase)) continue;
                var v = f.GetValue(c);
                switch (v)
                {
                    case null: break;
                    case Array a:
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++) na.SetValue(Map(na.GetValue(i)), i);
                        f.SetValue(c, na); break;
                    case IList l when v.GetType().IsGenericType:
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var x in l) nl.Add(Map(x));
                        f.SetValue(c, nl); break;
                    case IDictionary d:
                        f.SetValue(c, Activator.CreateInstance(v.GetType(), d)); break;
                    case Events.UnityEventBase e:
                        f.SetValue(c, e.Copy()); break;
                    default: f.SetValue(c, Map(v)); break;
                }
            }
        }

        static IEnumerable<FieldInfo> StubFields(Type t)
        {
            for (var k = t; k != null && k != typeof(Behaviour) && k != typeof(Transform) && k != typeof(Component); k = k.BaseType)
                foreach (var f in k.GetFields(AnyInstance | BindingFlags.DeclaredOnly)) yield return f;
        }
    }
}
