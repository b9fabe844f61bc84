using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;


/// <summary>
/// 个人信息
/// </summary>

//获取个人信息

/// <summary>
/// 编辑器专业注册
/// </summary>
[Serializable]
public class EditorProfessionalRegister
{
    public string code;
    public string oldPassword;
    public string oldUserName;
    public string password;
    public string repeatPassword;
    public string unitName;
    public string userName;
    public string userPhone;
}

/// <summary>
/// 编辑器个人注册
/// </summary>

/// <summary>
/// 编辑器设备
/// </summary>

// 使用优惠券

// 已报名参赛项目
[Serializable]
public class Entryticket
{
  public int code; //int 是
  public string message; //string 是
  public List<Entryticketdata> data;
}

[Serializable]
public class Entryticketdata
{
   public string itemName;  // string 是 项目名称
   public string stageName; // string 是 比赛名称
   public int tickets; // int 是 飞行票数，代表剩余飞行次数。票数黄色代表未通过，飞行次数大于0。票数橙色代表考试未通过，飞行次数小于等于0。票数绿色代表考试通过
   public string ifApply; // string 是 是否报名: 1是 0否
   public string competitionName; // string 是 赛事名称
}

/// <summary>
/// 星级（单个成绩）
/// </summary>
[Serializable]
public class Stardata
{
    public int JCQX;

    public int JJTJ;

    public int JJQX;

    public int JCJY;

    public int JCTJ;

    public int JJJY;

}

//奖牌
[Serializable]
public class Medaldata
{
    public int code;
    public List<int> data;
    public string message;
}

//赛事名称
[Serializable]
public class CompetitionList
{
    public string competitionDeadLine; //截止时间
    public string groupName; //赛事名称
    public string message; //项目名称
    public List<string> js;
    public List<string> ys;
    public List<string> bjs;
    public string realName; //备注
}

//赛事
[Serializable]
public class CompetitionTime
{
    public List<string> titionTime;
}

/// <summary>
/// 星级对象
/// </summary>
[Serializable]
public class Stardatas
{
    /// <summary>
    /// 星级
    /// </summary>
   public List<Stardata> staedates =new List<Stardata>();
}

/// <summary>
/// 赛事名称获取、封面
/// </summary>
[Serializable]
public class CompetitionCoverList
{
    public int competitionId;
    public string competitionName;
    public string competitionType;
    public string competitionUrl;
    public string competitionStatus;
    public int competitionLimit;
    public int competitionSort;
}

[Serializable]
public class CompetitionCover
{
    public int code;
    public string message;
    public List<CompetitionCoverList> data = new List<CompetitionCoverList>();
}

/// <summary>
/// 是否报名接口
/// </summary>
[Serializable]
public class ifApplyCompetition
{
    public int code;
    public string message;
}

/// <summary>
/// 赛事获取项目类型
/// </summary>
[Serializable]
public class GetItem
{
    public int code;
    public string message;
    public List<GetItemDATAS> data = new List<GetItemDATAS>();
}

[Serializable]
public class GetItemDATAS
{
    public int itemId;
    public string itemName;
    public int groupId;
}


/// <summary>
/// 赛事验证码
/// </summary>
/// <summary>
/// 赛事验证码
/// </summary>
/// <summary>
/// 赛事验证码
/// </summary>
[Serializable]
public class Getyzm1
{
    public int code;
    public string msg;
}

/// <summary>
/// 是否报名项目
/// </summary>
[Serializable]
public class ifApplyItemdata
{
    public int code;
    public string message;
    public int stageId;
    public string stageName;
    public string deadLine;
    public int itemTrackId;
    
}

[Serializable]
public class RandDATA
{
    public int timeAll;
    public string userName;
    public int checkPoint;
    public int score;
}

[Serializable]
public class Rands
{
    public int code;
    public List<RandDATA> data;
    public string msg;
}

//参赛成绩上传
[Serializable]
public class ScoreDTO
{
    public int score;
    public int flightTime;
    public int timePenalty;
    public int checkPoint;
}

//查询报名状态



/// <summary>
/// 根据订单查询支付结果
/// </summary>


//根据名称获取后台购买产品


/// <summary>
/// 公告栏
/// </summary>
[Serializable]
public class Bullentin
{
    public int code;
    public string message;
    public List<BullentinDatas> data = new List<BullentinDatas>();
}

[Serializable]
public class BullentinDatas
{
    public string bullentincontext;
    public int id;
}

//获取最新的版本信息
[Serializable]
public class GetNewVerison
{
     public string versionName;
     
     public string address;
}
