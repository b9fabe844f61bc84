/*
 * Holds public delegate fields on a persistent singleton so one component can assign a handler and
 * others invoke it without referencing each other. Each field stays null until something assigns
 * it, so invoking an unassigned one throws.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FunctionCenter : PersistentSingleton<FunctionCenter> {

    /// <summary>
    /// 注意事项：
    /// 委托的字段要为public修饰并且在面板封装函数的时候要为委托对应的函数赋值，但是委托修饰的函数不能为async修饰的函数，委托可以声明为普通函数
    /// cb回调是在post方法完成后调用
    /// </summary>
    public delegate void PostPlaneData(string adress, string form, int numbers,Action cb);
    public PostPlaneData postPlaneData;
    /// <summary>
    /// The callback parameter defaults to null when the caller omits it.
    /// </summary>
    public delegate void UploadTexture(Texture2D tex, int pathIndex, UnityAction action = null);
    public UploadTexture uploadTexture;
    public delegate void InitThumbnailItem(GameObject panel);
    public InitThumbnailItem initThumbnailItem;
    public delegate void GetGOForNetworkManageInLogin(GameObject tip, GameObject loginPanel);
    public GetGOForNetworkManageInLogin OnGetGOForNetworkManageInLogin;
    public Action OnInitBaseAndProPage;
    public delegate void UpdateUserInfo(string token,string realName,string userName);
    public UpdateUserInfo OnUpdateUserInfo;
}
