// Stand-in for Rewired (Guavaman): ReInput, its players / controllers / mapping helpers, Player and the
// "Rewired Input Manager" component. An action reads the axis or button of the same name that the text player
// holds (`axis NAME V`, through UnityEngine.Input): a positive value presses the action's button, a negative
// value its negative button. No joystick is plugged in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType { Keyboard = 0, Mouse = 1, Joystick = 2, Custom = 20 }
    public enum InputActionType { Axis = 0, Button = 1 }

    public static class ReInput
    {
        public static bool isReady => true;
        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

        public sealed class PlayerHelper
        {
            readonly List<Player> list = new List<Player>();
            readonly Player system = new Player(9999999, "System");
            public int playerCount => list.Count;
            public int allPlayerCount => list.Count + 1;
            public IList<Player> Players => list.AsReadOnly();
            public IList<Player> AllPlayers => new List<Player>(list) { system }.AsReadOnly();
            public Player SystemPlayer => system;
            // Players are made on first use, as the Input Manager's list would hold them.
            public Player GetPlayer(int playerId)
            {
                if (playerId == system.id) return system;
                if (playerId < 0) return null;
                while (list.Count <= playerId) list.Add(new Player(list.Count, "Player" + list.Count));
                return list[playerId];
            }
            public Player GetPlayer(string name) => name == system.name ? system : list.FirstOrDefault(p => p.name == name || p.descriptiveName == name);
            public IList<Player> GetPlayers(bool includeSystemPlayer = false) => includeSystemPlayer ? AllPlayers : Players;
        }

        public sealed class ControllerHelper
        {
            public int joystickCount => 0;
            public int controllerCount => 2;
            public IList<Joystick> Joysticks => new List<Joystick>().AsReadOnly();
            public Keyboard Keyboard { get; } = new Keyboard();
            public Mouse Mouse { get; } = new Mouse();
            public bool isKeyboardEnabled { get; set; } = true;
            public bool isMouseEnabled { get; set; } = true;
            public Joystick GetJoystick(int joystickId) => null;
            public bool GetAnyButton() => Input.anyKey;
            public bool GetAnyButtonDown() => Input.anyKeyDown;
            public bool GetAnyButton(ControllerType type) => type != ControllerType.Joystick && Input.anyKey;
            public bool GetAnyButtonDown(ControllerType type) => type != ControllerType.Joystick && Input.anyKeyDown;
        }

        public sealed class MappingHelper
        {
            readonly List<InputAction> actions = new List<InputAction>();
            public IList<InputAction> Actions => actions.AsReadOnly();
            public int ActionCount => actions.Count;
            public InputAction GetAction(int actionId) => actions.FirstOrDefault(a => a.id == actionId);
            public InputAction GetAction(string actionName) => actions.FirstOrDefault(a => a.name == actionName);
            /// <summary>Declares an action (what the Input Manager's editor would hold) so that it can be read by id.</summary>
            public InputAction AddAction(int id, string name, InputActionType type = InputActionType.Button)
            {
                actions.RemoveAll(a => a.id == id);
                var a = new InputAction(id, name, type);
                actions.Add(a);
                return a;
            }
        }
    }

    public sealed class InputAction
    {
        public int id { get; }
        public string name { get; }
        public string descriptiveName => name;
        public InputActionType type { get; }
        public InputAction(int id, string name, InputActionType type) { this.id = id; this.name = name; this.type = type; }
    }

    public sealed class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; internal set; }
        public int controllerId { get; internal set; }
        public ControllerType controllerType { get; internal set; }
    }

    public abstract class Controller
    {
        public int id { get; protected set; }
        public string name { get; protected set; }
        public ControllerType type { get; protected set; }
        public bool isConnected => true;
        public bool enabled { get; set; } = true;
    }
    public sealed class Keyboard : Controller
    {
        public Keyboard() { name = "Keyboard"; type = ControllerType.Keyboard; }
        public bool GetKey(KeyCode key) => Input.GetKey(key);
        public bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
        public bool GetKeyUp(KeyCode key) => Input.GetKeyUp(key);
        public bool GetAnyButton() => Input.anyKey;
        public bool GetAnyButtonDown() => Input.anyKeyDown;
    }
    public sealed class Mouse : Controller
    {
        public Mouse() { name = "Mouse"; type = ControllerType.Mouse; }
        public Vector2 screenPosition => Input.mousePosition;
        public bool GetButton(int index) => Input.GetMouseButton(index);
        public bool GetButtonDown(int index) => Input.GetMouseButtonDown(index);
        public bool GetButtonUp(int index) => Input.GetMouseButtonUp(index);
    }
    public sealed class Joystick : Controller
    {
        internal Joystick(int id, string name) { this.id = id; this.name = name; type = ControllerType.Joystick; }
        public string hardwareName => name;
    }
}
