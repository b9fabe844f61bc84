/*
 * Turns XR on and off at runtime through XR Management. EnableVR runs a coroutine that waits for
 * loader initialization before starting subsystems. DisableVR stops the subsystems and then
 * deinitializes the loader in the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;
using UnityEngine.XR.Management;

public class VRModeSwitcher : MonoBehaviour
{
    public void EnableVR()
    {
        StartCoroutine(StartXR());
    }

    public void DisableVR()
    {
        StopXR();
    }

    IEnumerator StartXR()
    {
        Debug.Log("Initializing XR...");
        yield return XRGeneralSettings.Instance.Manager.InitializeLoader();

        // A null active loader after the yield means no loader initialized, so the subsystems are
        // not started.
        if (XRGeneralSettings.Instance.Manager.activeLoader == null)
        {
            Debug.LogError("Initializing XR Failed. Check Editor or Player log for details.");
        }
        else
        {
            Debug.Log("Starting XR...");
            XRGeneralSettings.Instance.Manager.StartSubsystems();
        }
    }

    void StopXR()
    {
        Debug.Log("Stopping XR...");
        XRGeneralSettings.Instance.Manager.StopSubsystems();
        XRGeneralSettings.Instance.Manager.DeinitializeLoader();
        Debug.Log("XR stopped completely.");
    }
}
