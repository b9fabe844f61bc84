/*
 * Sends a sign-out GET request carrying the stored token, either on demand or when the application
 * quits, but only while the network manager's version is zero. The manager reference is found by
 * object name at start and looked up again every frame while the field is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class LogoutManage : MonoBehaviour
{
    public NetworkManager netCeShi;
    // Start is called before the first frame update
    void Start()
    {
        netCeShi = GameObject.Find("NetworkManager").GetComponent <NetworkManager>();
    }

    // Update is called once per frame
    void Update()
    {
        if(netCeShi == null)
        {
            netCeShi = GameObject.Find("NetworkManager").GetComponent<NetworkManager>();
        } 
    }

 
    public void SignOut()
    {
        if(netCeShi.version == 0)
        {
            StartCoroutine(GetAdress(Adress.Signout));
        }
    }

    public IEnumerator GetAdress(string adress)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(adress);
        // The request is authorized with the static token shared through the NetworkManager class.
        webRequest.SetRequestHeader("Authorization", NetworkManager.token);
        yield return webRequest.SendWebRequest();
        // Failures are only logged and the response body is only printed, with no retry.
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {

            Debug.Log("错误地址：" + adress + "错误信息：" + webRequest.error);
        }
        else
        {
            string str = webRequest.downloadHandler.text.ToString();
            Debug.Log(adress + "----" + str);

        }
    }

    public void OnApplicationQuit()
    {
        if (netCeShi.version == 0)
        {
            SignOut();
        }
    }
}
