// Stand-in for the phone's screen and touch: GameHost.Main builds the boot scene and drives it with typed commands (the console).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Scene
{
    public static class GameHost
    {
        private static bool s_awake;

        public static int Main()
        {
            SceneBuilder.Build();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                string command = parts[0];
                string rest = parts.Length > 1 ? parts[1].Trim() : null;
                if (command == "quit")
                {
                    break;
                }
                try
                {
                    // The scene wakes (and runs its first frame) at the first command that is not about the network.
                    if (!s_awake && command != "offline" && command != "online")
                    {
                        s_awake = true;
                        SceneBuilder.Wake();
                        EngineLoop.Step();
                    }
                    Run(command, rest);
                    if (s_awake)
                    {
                        EngineLoop.Step();
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine((e is TargetInvocationException ? e.InnerException : e).ToString());
                }
            }
            return 0;
        }

        private static void Run(string command, string rest)
        {
            switch (command)
            {
                case "wait":
                    EngineLoop.Run(float.Parse(rest, CultureInfo.InvariantCulture));
                    break;
                case "tap":
                    Tap(rest);
                    break;
                case "down":
                case "up":
                    Press(rest, command == "down");
                    break;
                case "mouse":
                    string[] xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    // Unity's Input.mousePosition is read-only and follows the real pointer; here
                    // the stub lets this command set it.
                    Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0f);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "pause":
                case "resume":
                    EngineLoop.SendMessageToAll("OnApplicationPause", command == "pause");
                    EngineLoop.SendMessageToAll("OnApplicationFocus", command == "resume");
                    break;
                case "offline":
                case "online":
                    // Unity's Application.internetReachability is read-only; here the stub lets
                    // these two commands set it.
                    Application.internetReachability = command == "offline" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "show":
                    Show(SceneBuilder.s_canvas.transform, 0);
                    break;
                default:
                    Console.Error.WriteLine("unknown command: " + command);
                    break;
            }
        }

        /// <summary>
        /// "T.M [ARG]" or "T#N.M [ARG]": the N-th active component of type T, else the N-th active object named T.
        /// A press on a button wired to that method presses the button, so its other listeners run too.
        /// </summary>
        private static void Tap(string rest)
        {
            string[] parts = rest.Split(' ', 2);
            string target = parts[0];
            string arg = parts.Length > 1 ? parts[1] : null;
            int dot = target.LastIndexOf('.');
            string name = dot < 0 ? target : target.Substring(0, dot);
            string method = dot < 0 ? "" : target.Substring(dot + 1);
            int index = 0;
            int hash = name.IndexOf('#');
            if (hash >= 0)
            {
                index = int.Parse(name.Substring(hash + 1));
                name = name.Substring(0, hash);
            }

            // Unlike a touch, which reaches only what the EventSystem's raycast finds under the
            // pointer, the target here is found by type or object name, so an object hidden behind
            // another, or with no graphic, can still be tapped.
            Component component = null;
            MethodInfo info = null;
            List<Component> byType = Components(name);
            if (index < byType.Count)
            {
                component = byType[index];
                info = FindMethod(component, method, arg);
            }
            if (info == null)
            {
                List<GameObject> byName = Objects().FindAll(go => go.name == name);
                foreach (Component c in index < byName.Count ? byName[index].GetComponents<Component>() : new Component[0])
                {
                    if ((info = FindMethod(c, method, arg)) != null)
                    {
                        component = c;
                        break;
                    }
                }
            }
            if (info == null)
            {
                Console.Error.WriteLine("tap: no active " + target + " with a public method " + method + (arg == null ? "()" : "(arg)"));
                return;
            }

            if (arg == null)
            {
                Button button = WiredButton(component, method);
                if (button != null)
                {
                    // onClick.Invoke runs the listeners even while the button is not interactable,
                    // whereas Unity's Button ignores a real click then.
                    button.onClick.Invoke();
                    return;
                }
            }
            Type type = arg == null ? null : info.GetParameters()[0].ParameterType;
            object value = type == null || type == typeof(string) ? arg : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
            info.Invoke(component, type == null ? null : new[] { value });
        }

        private static MethodInfo FindMethod(Component c, string method, string arg)
        {
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1))
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>
        /// A button on the component's own object whose click calls that method (the scene's persistent wiring).
        /// </summary>
        private static Button WiredButton(Component c, string method)
        {
            FieldInfo calls = typeof(UnityEvent).GetField("m_calls", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (Button button in c.GetComponents<Button>())
            {
                foreach (PersistentCall call in (List<PersistentCall>)calls.GetValue(button.onClick))
                {
                    if (ReferenceEquals(call.target, c) && call.methodName == method)
                    {
                        return button;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// down / up: the pointer handlers of the first active object named T, else of the first active component of type T.
        /// </summary>
        private static void Press(string name, bool down)
        {
            GameObject target = Objects().Find(go => go.name == name);
            if (target == null)
            {
                List<Component> byType = Components(name);
                target = byType.Count > 0 ? byType[0].gameObject : null;
            }
            if (target == null)
            {
                Console.Error.WriteLine((down ? "down" : "up") + ": no active " + name);
                return;
            }
            // Handlers get default event data, with no position, raycast or event system, unlike
            // the data Unity's input module fills in.
            var data = new PointerEventData(null);
            // Only the target's own components are called, disabled ones too. Unity's
            // ExecuteEvents skips disabled behaviours, and its input module sends a press up the
            // parents to the first object that handles it. No click follows an up here.
            foreach (Component c in target.GetComponents<Component>())
            {
                if (down && c is IPointerDownHandler d)
                {
                    d.OnPointerDown(data);
                }
                else if (!down && c is IPointerUpHandler u)
                {
                    u.OnPointerUp(data);
                }
            }
        }

        /// <summary>
        /// Active scene objects, roots in order, depth first.
        /// </summary>
        private static List<GameObject> Objects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in EngineLoop.Roots)
            {
                Walk(root.transform, list);
            }
            return list;
        }

        private static void Walk(Transform t, List<GameObject> list)
        {
            if (!t.gameObject.activeSelf)
            {
                return;
            }
            list.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
            {
                Walk(t.GetChild(i), list);
            }
        }

        /// <summary>
        /// Active components whose type, or a base type of it, is named T.
        /// </summary>
        private static List<Component> Components(string typeName)
        {
            var list = new List<Component>();
            foreach (GameObject go in Objects())
            {
                foreach (Component c in go.GetComponents<Component>())
                {
                    for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        if (t.Name == typeName)
                        {
                            list.Add(c);
                            break;
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// One line per active object under the canvas, indented by depth: its text and whether it is a button one can press.
        /// </summary>
        private static void Show(Transform t, int depth)
        {
            GameObject go = t.gameObject;
            if (!go.activeSelf)
            {
                return;
            }
            string line = new string(' ', depth * 2) + go.name.Replace("(Clone)", "");
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled)
            {
                line += ": \"" + text.text + "\"";
            }
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                line += button.interactable ? " [button, interactable]" : " [button, not interactable]";
            }
            Console.WriteLine(line);
            for (int i = 0; i < t.childCount; i++)
            {
                Show(t.GetChild(i), depth + 1);
            }
        }
    }
}
