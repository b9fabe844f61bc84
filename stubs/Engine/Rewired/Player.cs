// Stand-in for Rewired's Player: reads an action from the axis / button of the same name held by the text player
// (`axis NAME V`). GetButton is true while the action's value is held non-negative, GetNegativeButton while it is
// negative. An action given by id is read under its declared name (ReInput.mapping.AddAction), else under the id.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public bool isPlaying { get; set; } = true;
        public PlayerControllers controllers { get; } = new PlayerControllers();

        public sealed class PlayerControllers
        {
            public int joystickCount => 0;
            public bool hasKeyboard => true;
            public bool hasMouse => true;
            public IList<Joystick> Joysticks => new List<Joystick>().AsReadOnly();
            public Keyboard Keyboard => ReInput.controllers.Keyboard;
            public Mouse Mouse => ReInput.controllers.Mouse;
            public void AddController(Controller controller, bool removeFromOtherPlayers) { }
            public void ClearAllControllers() { }
        }

        internal Player(int id, string name) { this.id = id; this.name = name; descriptiveName = name; }

        static string Name(int actionId) => ReInput.mapping.GetAction(actionId)?.name ?? actionId.ToString();
        static bool Held(string action) => Input.GetButton(action);
        static float Value(string action) => Input.AxisValue(action) != 0f ? Input.AxisValue(action) : Held(action) ? 1f : 0f;
        // The text player holds an input for one frame and then lets go: the frame before held nothing.
        static float Prev(string action) => 0f;

        public float GetAxis(string actionName) => Value(actionName);
        public float GetAxis(int actionId) => GetAxis(Name(actionId));
        public float GetAxisRaw(string actionName) => Value(actionName);
        public float GetAxisRaw(int actionId) => GetAxisRaw(Name(actionId));
        public float GetAxisPrev(string actionName) => Prev(actionName);
        public float GetAxisPrev(int actionId) => GetAxisPrev(Name(actionId));
        public float GetAxisDelta(string actionName) => Value(actionName) - Prev(actionName);
        public float GetAxisDelta(int actionId) => GetAxisDelta(Name(actionId));
        public Vector2 GetAxis2D(string xAction, string yAction) => new Vector2(GetAxis(xAction), GetAxis(yAction));
        public Vector2 GetAxis2D(int xAction, int yAction) => new Vector2(GetAxis(xAction), GetAxis(yAction));

        public bool GetButton(string actionName) => Held(actionName) && Value(actionName) >= 0f;
        public bool GetButton(int actionId) => GetButton(Name(actionId));
        public bool GetButtonDown(string actionName) => Input.GetButtonDown(actionName) && Value(actionName) >= 0f;
        public bool GetButtonDown(int actionId) => GetButtonDown(Name(actionId));
        public bool GetButtonUp(string actionName) => Input.GetButtonUp(actionName);
        public bool GetButtonUp(int actionId) => GetButtonUp(Name(actionId));
        public bool GetButtonSinglePressDown(string actionName) => GetButtonDown(actionName);
        public bool GetButtonDoublePressDown(string actionName) => false;
        public bool GetButtonLongPress(string actionName) => false;
        public bool GetNegativeButton(string actionName) => Held(actionName) && Value(actionName) < 0f;
        public bool GetNegativeButton(int actionId) => GetNegativeButton(Name(actionId));
        public bool GetNegativeButtonDown(string actionName) => Input.GetButtonDown(actionName) && Value(actionName) < 0f;
        public bool GetNegativeButtonDown(int actionId) => GetNegativeButtonDown(Name(actionId));
        public bool GetNegativeButtonUp(string actionName) => false;
        public bool GetNegativeButtonUp(int actionId) => false;
        public bool GetAnyButton() => Input.anyKey;
        public bool GetAnyButtonDown() => Input.anyKeyDown;
        public bool GetAnyButtonUp() => false;
        public void SetVibration(int motorIndex, float motorLevel) { }
        public void StopVibration() { }
    }
}
