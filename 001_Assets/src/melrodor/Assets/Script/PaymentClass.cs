/*
 * Data shapes for payment and feature access. UIStyle groups three GameObject references with two
 * int state codes, and as a [Serializable] class held by a component it can be edited in the Unity
 * Inspector. The order, coupon, device and product classes model request bodies, and the rest
 * model replies built from a code, a msg or message text and a data or rows payload. StatusData
 * reports the access level of basic and advanced functions as strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

//UI样式对象类
[Serializable]
public class UIStyle
{
    //遮罩UI
    public GameObject mask;
    //提示：仅有5条可用机会UI
    public GameObject limitObj;
    //vip专享UI
    public GameObject vipObj;
    //按钮状态 0为免费开放使用，1为限量使用 2：vip使用
    public int state = 0;
    //行状态 0为全部免费使用 1为最后一条是限时 2为最后一条是VIP
    public int rowState = 0;
}
/// <summary>
/// 获取支付订单类
/// </summary>
[Serializable]
public class PayOrderDto
{
    public string title;//商品名称
    public long productid; //商品Id
    public long productId;
    public string couponCode;
    /// <summary>
    /// An int, so the fee is always a whole number in whatever unit the service uses; price,
    /// originalPrice and currentPrice follow the same rule.
    /// </summary>
    public int totalFee;// 总价
    public string userName; //SNCode
}

[Serializable]
public class PayReturn
{
    public int code;

    public string message;

    /// <summary>
    /// Created up front, so reading data.codeUrl or data.orderNo on a new instance does not throw
    /// even before any reply fills it.
    /// </summary>
    public PayReturnData data = new PayReturnData();
}
[Serializable]
public class PayReturnData
{
    public string codeUrl;

    public string orderNo;
}

[Serializable]
public class PayCode
{
    public int code;

    public string msg;

    /// <summary>
    /// Also created up front, so data.price reads as 0 on a new instance.
    /// </summary>
    public PayCodeData data = new PayCodeData();
}
[Serializable]
public class PayCodeData
{
    public int price;
}
[Serializable]
public class GetProductsByName
{
    public int code;

    public string msg;

    /// <summary>
    /// Products arrive under rows rather than data, and the list starts empty, not null.
    /// </summary>
    public List<GetProductsByNameData> rows = new List<GetProductsByNameData>();
}
[Serializable]
public class GetProductsByNameData
{
    public int originalPrice;
    public int currentPrice;
    public string productName;
    public int id;
    public string expirationDate;
    public string expirationModel;
}
[Serializable]
public class TimeofRegistration
{
    public int code;
    /// <summary>
    /// Here data is a bare int, not a nested object.
    /// </summary>
    public int data;
    public string message;
}

public class GetUserInfo
{
    public int userIntergral;
    public int code;
    public string message;
    public float flightTime;
    public string uuId;
    /// <summary>
    /// The module fields come in the order free, time-limited, vip, each followed by an int date
    /// field.
    /// </summary>
    public int freeModule;
    public int oneModuleDate;
    public int timeLimitModule;
    public int twoModuleDate;
    public int vipModule;
    public int threeModuleDate;
    public string wechatOpenid;
}

[Serializable]
public class EditorDevice
{
    public string snNumber;

    public string clientName;

    public string clientVersion;

    public string userName;

    public int isFirstLogin;
}
[Serializable]
public class UpdateCouponStatus
{
    public string couponNo;
    public string userId;
}

[Serializable]
public class StatusVersion
{
    public string msg;
    public int code;
    /// <summary>
    /// Has no initializer, so data is null in a new StatusVersion until assigned and must be
    /// checked before reading serviceStatus or advancedStatus.
    /// </summary>
    public StatusData data;

}
[Serializable]
public class StatusData
{
    /// <summary>
    /// 基础功能判断状态 free:免费 time:限时免费 vip:VIP专享
    /// </summary>
    public string serviceStatus;
    /// <summary>
    /// 高级功能判断状态 free:免费 time:限时免费 vip:VIP专享
    /// </summary>
    public string advancedStatus;

    /// <summary>
    /// fault单词说明 正常：normal 免费：free
    /// </summary>
    public string status;
}
[Serializable]
public class GetUserNameBySNCode
{
    public int code;

    public string msg;

    /// <summary>
    /// The reply's data is a plain string rather than a nested object.
    /// </summary>
    public string data;
}
