using System.Security.Cryptography;
using Best.HTTP;
using Common;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public partial class AircraftArchiveShareService : MonoBehaviour
{
    public partial class WxVerifyPasswordResponse
    {

    }
}
