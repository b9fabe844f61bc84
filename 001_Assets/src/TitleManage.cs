using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主页面标题栏：服务开通状态、购买（微信扫码支付、优惠券）、修改密码。
/// 请求由这里发出，返回在 NetworkManager.DataChange 里处理后再回调这里。
/// </summary>
public class TitleManage : MonoBehaviour
{
    public NetworkManager netManager;

    [Header("提示")]
    public string returnInfo;
    public bool showTip;//置为 true 时用 NetworkManager 的提示框显示 returnInfo

    [Header("开通状态")]
    public Text payStateText;//已开通/未开通
    public Button payButton;//未开通时显示的购买按钮

    [Header("购买")]
    public GameObject payPanel;//商品选择界面
    public List<Text> productTexts = new List<Text>();//每个商品一行：名称、价格、有效期
    public int priceTypeIndex;//当前选中的商品序号
    public GameObject codePayPanel;//扫码支付界面
    public BarcodeCam barcodeCam;//支付二维码
    public Text payPriceText;//应付金额
    public InputField cutCodeInput;//优惠券码
    public Button cutCodeButton;//激活优惠券按钮

    [Header("修改密码")]
    public GameObject alterPasswordPanel;
    public InputField oldPasswordInput;
    public InputField newPasswordInput;
    public InputField confirmPasswordInput;

    float checkPayTimer;

    void Start()
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }
        if (netManager != null)
        {
            //获取可购买的商品和价格
            StartCoroutine(netManager.Get(Adress.getProductsByName, new WWWForm(), 0));
        }
    }

    void Update()
    {
        if (netManager == null)
        {
            return;
        }
        if (showTip)
        {
            netManager.returnInfo = returnInfo;
            netManager.showTip = true;
            showTip = false;
        }
        //生成二维码后定时查询订单是否已支付
        if (netManager.isCheckPayCode)
        {
            checkPayTimer += Time.deltaTime;
            if (checkPayTimer > netManager.checkPayCodeTime)
            {
                checkPayTimer = 0;
                WWWForm form = new WWWForm();
                form.AddField("orderNo", netManager.orderNo);
                StartCoroutine(netManager.Get(Adress.byOrderNo, form, 0));
            }
        }
        else
        {
            checkPayTimer = 0;
        }
    }

    /// <summary>
    /// 显示开通状态
    /// </summary>
    public void ChangePayState(bool isPayed)
    {
        if (payStateText != null)
        {
            payStateText.text = isPayed ? "已开通" : "未开通";
        }
        if (payButton != null)
        {
            payButton.gameObject.SetActive(!isPayed);
        }
    }

    /// <summary>
    /// 按 NetworkManager 里的商品列表和剩余天数刷新购买界面
    /// </summary>
    public void ChangePayUIState()
    {
        if (netManager == null)
        {
            return;
        }
        for (int i = 0; i < productTexts.Count; i++)
        {
            if (productTexts[i] == null)
            {
                continue;
            }
            if (i < netManager.productName.Count)
            {
                productTexts[i].gameObject.SetActive(true);
                productTexts[i].text = netManager.productName[i] + "  ￥" + GetPayPrice(i).ToString("0.00")
                    + "（原价￥" + netManager.rowPrice[i].ToString("0.00") + "）  " + netManager.expirationDate[i];
            }
            else
            {
                productTexts[i].gameObject.SetActive(false);
            }
        }
        if (payStateText != null && netManager.timelimitStateDate > 0)
        {
            payStateText.text = "已开通，剩余" + netManager.timelimitStateDate + "天";
        }
    }

    /// <summary>
    /// 选中商品后生成微信支付二维码
    /// </summary>
    public void OpenCodePay(int index)
    {
        if (netManager == null || index < 0 || index >= netManager.productId.Count)
        {
            returnInfo = "未获取到商品信息";
            showTip = true;
            return;
        }
        priceTypeIndex = index;
        PayOrderDto payOrder = new PayOrderDto();
        payOrder.title = netManager.productName[index];
        payOrder.productid = netManager.productId[index];
        payOrder.productId = netManager.productId[index];
        payOrder.couponCode = netManager.isUseCutCode ? netManager.cutCode : "";
        payOrder.totalFee = Mathf.RoundToInt(GetPayPrice(index) * 100);
        payOrder.userName = netManager.loginuser.userName;
        if (payPriceText != null)
        {
            payPriceText.text = "￥" + GetPayPrice(index).ToString("0.00");
        }
        if (codePayPanel != null)
        {
            codePayPanel.SetActive(true);
        }
        StartCoroutine(netManager.Get(Adress.codePay, JsonUtility.ToJson(payOrder)));
    }

    /// <summary>
    /// 关闭扫码支付界面并停止查询订单
    /// </summary>
    public void ExitCodePay()
    {
        if (netManager != null)
        {
            netManager.isCheckPayCode = false;
        }
        if (codePayPanel != null)
        {
            codePayPanel.SetActive(false);
        }
        if (payPanel != null)
        {
            payPanel.SetActive(false);
        }
    }

    /// <summary>
    /// 校验优惠券
    /// </summary>
    public void VerifyCutCode()
    {
        if (netManager == null || cutCodeInput == null || string.IsNullOrEmpty(cutCodeInput.text))
        {
            returnInfo = "请输入优惠券码";
            showTip = true;
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("couponNo", cutCodeInput.text);
        if (priceTypeIndex < netManager.productId.Count)
        {
            form.AddField("productId", netManager.productId[priceTypeIndex]);
        }
        StartCoroutine(netManager.Get(Adress.verifyCode, form, 0));
    }

    /// <summary>
    /// 优惠券校验通过：按优惠后的价格显示，之后的订单带上优惠券
    /// </summary>
    public void FinshVerifyCutCode()
    {
        if (netManager != null)
        {
            netManager.isUseCutCode = true;
        }
        if (cutCodeInput != null)
        {
            cutCodeInput.interactable = false;
        }
        if (cutCodeButton != null)
        {
            cutCodeButton.interactable = false;
        }
        if (payPriceText != null)
        {
            payPriceText.text = "￥" + GetPayPrice(priceTypeIndex).ToString("0.00");
        }
        ChangePayUIState();
    }

    /// <summary>
    /// 提交修改密码
    /// </summary>
    public void AlterPassword()
    {
        if (netManager == null)
        {
            return;
        }
        if (newPasswordInput.text != confirmPasswordInput.text)
        {
            returnInfo = "两次输入的密码不一致";
            showTip = true;
            return;
        }
        netManager.alterPassworduser.userName = netManager.loginuser.userName;
        netManager.alterPassworduser.oldPassword = oldPasswordInput.text;
        netManager.alterPassworduser.password = newPasswordInput.text;
        netManager.alterPassworduser.confirmPassword = confirmPasswordInput.text;
        StartCoroutine(netManager.Get(Adress.updateUserByOldPwd, JsonUtility.ToJson(netManager.alterPassworduser)));
    }

    /// <summary>
    /// 修改密码返回后：显示服务器的提示，清空输入框
    /// </summary>
    public void AlterPasswordNextInvoke()
    {
        returnInfo = netManager != null ? netManager.returnInfo : returnInfo;
        showTip = true;
        oldPasswordInput.text = "";
        newPasswordInput.text = "";
        confirmPasswordInput.text = "";
    }

    /// <summary>
    /// 应付金额 = 现价 - 优惠券金额
    /// </summary>
    float GetPayPrice(int index)
    {
        if (netManager == null || index < 0 || index >= netManager.price.Count)
        {
            return 0;
        }
        float cut = index < netManager.cutPrice.Count ? netManager.cutPrice[index] : 0;
        return Mathf.Max(0, netManager.price[index] - cut);
    }
}
