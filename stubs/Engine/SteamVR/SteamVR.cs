// Stand-in for the SteamVR plugin (Valve.VR) and the OpenVR XR loader (Unity.XR.OpenVR). No headset is here:
// SteamVR never initializes, every action reads released / zero, poses are invalid, and the OpenVR loader
// fails to initialize (so XR Management keeps no active loader).
using System;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { Any = 0, LeftHand, RightHand, LeftFoot, RightFoot, LeftShoulder, RightShoulder, Waist, Chest, Head, Gamepad, Camera, Keyboard, Treadmill }

    public class SteamVR
    {
        public enum InitializedStates { None, Initializing, InitializeSuccess, InitializeFailure }
        public static bool active => false;
        public static bool enabled { get; set; } = true;
        public static bool usingNativeSupport => false;
        public static InitializedStates initializedState { get; private set; } = InitializedStates.None;
        public static SteamVR instance => null;
        public static void Initialize(bool forceUnityVRMode = false)
        {
            initializedState = InitializedStates.InitializeFailure;
            Debug.LogWarning("[SteamVR] Initialization failed: no headset (SteamVR is not running).");
        }
        public static bool isStandalone => true;
    }

    public abstract class SteamVR_Action
    {
        public string fullPath { get; protected set; }
        public bool active => false;
        public bool activeBinding => false;
        public bool GetActive(SteamVR_Input_Sources inputSource) => false;
        public override string ToString() => fullPath;
    }

    public class SteamVR_Action_Boolean : SteamVR_Action
    {
        public SteamVR_Action_Boolean() { }
        public SteamVR_Action_Boolean(string path) { fullPath = path; }
        public bool state => false;
        public bool stateDown => false;
        public bool stateUp => false;
        public bool GetState(SteamVR_Input_Sources inputSource) => false;
        public bool GetStateDown(SteamVR_Input_Sources inputSource) => false;
        public bool GetStateUp(SteamVR_Input_Sources inputSource) => false;
        public bool GetLastState(SteamVR_Input_Sources inputSource) => false;
        public void AddOnStateDownListener(Action<SteamVR_Action_Boolean, SteamVR_Input_Sources> handler, SteamVR_Input_Sources inputSource) { }
        public void RemoveOnStateDownListener(Action<SteamVR_Action_Boolean, SteamVR_Input_Sources> handler, SteamVR_Input_Sources inputSource) { }
        public void AddOnStateUpListener(Action<SteamVR_Action_Boolean, SteamVR_Input_Sources> handler, SteamVR_Input_Sources inputSource) { }
        public void RemoveOnStateUpListener(Action<SteamVR_Action_Boolean, SteamVR_Input_Sources> handler, SteamVR_Input_Sources inputSource) { }
    }

    public class SteamVR_Action_Single : SteamVR_Action
    {
        public SteamVR_Action_Single() { }
        public SteamVR_Action_Single(string path) { fullPath = path; }
        public float axis => 0f;
        public float delta => 0f;
        public float GetAxis(SteamVR_Input_Sources inputSource) => 0f;
        public float GetAxisDelta(SteamVR_Input_Sources inputSource) => 0f;
    }

    public class SteamVR_Action_Vector2 : SteamVR_Action
    {
        public SteamVR_Action_Vector2() { }
        public SteamVR_Action_Vector2(string path) { fullPath = path; }
        public Vector2 axis => Vector2.zero;
        public Vector2 delta => Vector2.zero;
        public Vector2 GetAxis(SteamVR_Input_Sources inputSource) => Vector2.zero;
        public Vector2 GetAxisDelta(SteamVR_Input_Sources inputSource) => Vector2.zero;
    }

    public class SteamVR_Action_Pose : SteamVR_Action
    {
        public SteamVR_Action_Pose() { }
        public SteamVR_Action_Pose(string path) { fullPath = path; }
        public bool GetPoseIsValid(SteamVR_Input_Sources inputSource) => false;
        public bool GetDeviceIsConnected(SteamVR_Input_Sources inputSource) => false;
        public Vector3 GetLocalPosition(SteamVR_Input_Sources inputSource) => Vector3.zero;
        public Quaternion GetLocalRotation(SteamVR_Input_Sources inputSource) => Quaternion.identity;
        public Vector3 GetVelocity(SteamVR_Input_Sources inputSource) => Vector3.zero;
        public Vector3 GetAngularVelocity(SteamVR_Input_Sources inputSource) => Vector3.zero;
    }

    public class SteamVR_Action_Vibration : SteamVR_Action
    {
        public void Execute(float secondsFromNow, float durationSeconds, float frequency, float amplitude, SteamVR_Input_Sources inputSource) { }
    }

    public static class SteamVR_Actions
    {
        public static SteamVR_Action_Boolean default_InteractUI { get; } = new SteamVR_Action_Boolean("/actions/default/in/InteractUI");
        public static SteamVR_Action_Boolean default_Teleport { get; } = new SteamVR_Action_Boolean("/actions/default/in/Teleport");
        public static SteamVR_Action_Boolean default_GrabPinch { get; } = new SteamVR_Action_Boolean("/actions/default/in/GrabPinch");
        public static SteamVR_Action_Boolean default_GrabGrip { get; } = new SteamVR_Action_Boolean("/actions/default/in/GrabGrip");
        public static SteamVR_Action_Pose default_Pose { get; } = new SteamVR_Action_Pose("/actions/default/in/Pose");
        public static SteamVR_Action_Single default_Squeeze { get; } = new SteamVR_Action_Single("/actions/default/in/Squeeze");
        public static SteamVR_Action_Vibration default_Haptic { get; } = new SteamVR_Action_Vibration();
    }

    public static class SteamVR_Input
    {
        public static bool initialized => false;
        public static void Initialize(bool force = false) { }
        public static T GetAction<T>(string actionName) where T : SteamVR_Action, new() => new T();
        public static SteamVR_Action_Boolean GetBooleanAction(string actionName) => new SteamVR_Action_Boolean(actionName);
        public static SteamVR_Action_Single GetSingleAction(string actionName) => new SteamVR_Action_Single(actionName);
        public static SteamVR_Action_Vector2 GetVector2Action(string actionName) => new SteamVR_Action_Vector2(actionName);
    }

    // A tracked hand or device: with no headset its pose is never valid and the transform stays where it is.
    public class SteamVR_Behaviour_Pose : MonoBehaviour
    {
        public SteamVR_Action_Pose poseAction = SteamVR_Actions.default_Pose;
        public SteamVR_Input_Sources inputSource = SteamVR_Input_Sources.Any;
        public Transform origin;
        public bool isValid => false;
        public bool isActive => false;
        public Vector3 GetVelocity() => Vector3.zero;
        public Vector3 GetAngularVelocity() => Vector3.zero;
    }

    public class SteamVR_Behaviour_Skeleton : MonoBehaviour
    {
        public SteamVR_Input_Sources inputSource = SteamVR_Input_Sources.Any;
    }

    public class SteamVR_Camera : MonoBehaviour { }
    public class SteamVR_PlayArea : MonoBehaviour { }
}

namespace Unity.XR.OpenVR
{
    public enum StereoRenderingModes { MultiPass = 0, SinglePassInstanced = 1 }
    public enum InitializationTypes { Scene = 1, Overlay = 2 }

    public class OpenVRSettings : ScriptableObject
    {
        public StereoRenderingModes StereoRenderingMode = StereoRenderingModes.SinglePassInstanced;
        public InitializationTypes InitializationType = InitializationTypes.Scene;
        public string EditorAppKey;
        public string ActionManifestFileRelativeFilePath;
        static OpenVRSettings settings;
        public static OpenVRSettings GetSettings(bool create = true) => settings ??= create ? CreateInstance<OpenVRSettings>() : null;
    }

    // The OpenVR loader of XR Plug-in Management: with no headset and no SteamVR runtime it cannot start.
    public class OpenVRLoader : UnityEngine.XR.Management.XRLoader
    {
        public override bool Initialize()
        {
            Debug.LogWarning("[OpenVR] Initialize failed: the SteamVR runtime and a headset are not here.");
            return false;
        }
        public override bool Start() => false;
        public override bool Stop() => true;
        public override bool Deinitialize() => true;
    }
}
