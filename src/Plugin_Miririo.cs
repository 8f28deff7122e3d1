/*
 * Connects the Unity game to a Java Android activity for purchases, ads, analytics and a signature
 * check, keeping all shared state in static fields. Awake fetches the Java activity instance into
 * _plugin and then calls Function. Function raises three busy flags and asks the Java side to
 * invoke the Umeng, SetSignedKey and SetKey callbacks, and each callback clears its own flag.
 * Umeng picks a channel label and config key names from a channel id, starts Umeng analytics, then
 * replaces those key names with the remote config values that later gate show_cp, show_wt, show_ts
 * and Exit. Buy stores the chosen product and picks a product id by SimKey before calling the Java
 * purchase; BuySuccess later reads that stored product to unlock content in PlayerPrefs. Every
 * static call goes through _plugin, so Awake must have run first.
 */
using System;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Must sit on a GameObject so Awake runs. The strings passed in Function match the names of the
/// private callbacks Umeng, SetSignedKey and SetKey, so renaming one of these methods means
/// changing its string too.
/// </summary>
public class Plugin_Miririo : MonoBehaviour
{
    /// <summary>
    /// Java activity instance, set once in Awake. Every static method below calls through it, so
    /// calling any of them before Awake throws a NullReferenceException.
    /// </summary>
    public static AndroidJavaObject _plugin;
    /// <summary>
    /// Channel label sent to Umeng analytics. An id that is not in the switch in Umeng leaves the
    /// earlier value, which starts as "0".
    /// </summary>
    public static string channel = "0";
    /// <summary>
    /// spread and startstate are filled in Umeng from the online config keys of the same names.
    /// </summary>
    public static string spread = "0";
    public static string startstate = "0";
    public static string ad = "0";
    /// <summary>
    /// Each of these four first holds a config key name chosen by channel in Umeng, and is then
    /// overwritten with that key's config value. Until Umeng finishes they are not values.
    /// show_cp_value must parse as an integer percent for show_cp. show_tt_value == "1" makes Exit
    /// call show_tt. show_wt_value == "1" triggers show_wt, and show_ts_value decides the flag
    /// passed to show_ts.
    /// </summary>
    public static string show_cp_value = string.Empty;
    public static string show_tt_value = string.Empty;
    public static string show_wt_value = string.Empty;
    public static string show_ts_value = string.Empty;
    static public string PidKey = string.Empty;
    /// <summary>
    /// Carrier code stored by SetKey. Buy maps "0" or "1", "2", "3" and "6" to ydpid, ltpid, dxpid
    /// and xmpid. It stays empty until that callback has run.
    /// </summary>
    static public string SimKey = string.Empty;
    /// <summary>
    /// Config value; duiHM opens the redeem-code dialog only when it is exactly "1".
    /// </summary>
    public static string show_ktplay_duihuan = string.Empty;
    /// <summary>
    /// Product id actually sent to Java, copied by Buy from one of the per-carrier id fields below.
    /// </summary>
    static public string strProductId = string.Empty;
    /// <summary>
    /// Per-carrier ids of the latest product, written by the switch in Buy and never reset between
    /// calls.
    /// </summary>
    static public string ydpid = string.Empty;
    /// <summary>
    /// Product name of the latest Buy. BuySuccess switches on this field rather than on its own
    /// argument.
    /// </summary>
    static public string SuccessPid = string.Empty;
    static public string ltpid = string.Empty;
    static public string dxpid = string.Empty;
    static public string xmpid = string.Empty;
    /// <summary>
    /// desc, price and pricefloat describe the latest product picked in Buy; only desc and
    /// pricefloat are passed to Java.
    /// </summary>
    static public string desc = string.Empty;
    static public string price = string.Empty;
    /// <summary>
    /// Set to "1" in Umeng and mirrored into PlayerPrefs keys of the same names.
    /// </summary>
    static public string showV2 = string.Empty;
    static public string showV3 = string.Empty;
    static public string showV4 = string.Empty;
    static public string showV5 = string.Empty;
    static public string showV6 = string.Empty;
    static public string showV7 = string.Empty;
    /// <summary>
    /// hideshare and hideshare1 are set to "0" in Umeng, and hideemail comes from config. All three
    /// are mirrored into PlayerPrefs as 1 or 0.
    /// </summary>
    static public string hideshare = string.Empty;
    static public string hideshare1 = string.Empty;
    static public string hideemail = string.Empty;

    public string Sign = string.Empty;                              // 签名值
    public static float pricefloat = 0.0f;                          // 价格
    public static bool isSigned = false;                            // 是否是正版程序
    public static bool isFunctionU = false;                         // 调用java的Umeng初始化方法是否未完毕
    public static bool isFunctionS = false;                         // 调用java的签名方法是否未完毕
    public static bool isFunctionK = false;                         // 调用java的支付配置参数方法是否未完毕
    public static ProductInfo infos;                                // 产品的info类
    /// <summary>
    /// Item key saved by Buy. BuySuccess uses it as the PlayerPrefs key when infos is null, and
    /// always for decorations.
    /// </summary>
    public static string packname;

    public static string filepath = string.Empty;                   // 文件路径
    public static string Sharemessage = string.Empty;               // 分享文本

    private void OnGUI()
    {
    }

    /// <summary>
    /// Unity calls Awake before any Start in the scene, so _plugin is ready before other scripts
    /// start. The using block disposes only the Java class handle; the instance returned by
    /// getInstance is kept in _plugin.
    /// </summary>
    void Awake()
    {
        print("getInstance1");
        //创建AndroidJavaClass对象
        using (AndroidJavaClass jc = new AndroidJavaClass("com.dalbetra.game.MainActivity"))
        {
            //通过调用静态方法getInstance()来获取java中MainActivity的实例
            _plugin = jc.CallStatic<AndroidJavaObject>("getInstance");
        }

        print("getInstance2");

        // Must come after the assignment above, because Function calls into _plugin.
        Function();
    }

    void Start()
    {
    }
    /// <summary>
    /// Paying users (PaidUser == 1) exit at once. Other users exit directly only when show_tt_value
    /// is not "1". When it is "1", show_tt is called instead and this method does not call ExitGame
    /// itself.
    /// </summary>
    public static void Exit()
    {
        if (PlayerPrefs.GetInt("PaidUser") == 1)
        {
            _plugin.Call("ExitGame");
        }
        else 
        {
            if (show_tt_value == "1")
            {
                show_tt();
            }
            else
            {
                _plugin.Call("ExitGame");
            }
        }
    }
    void Update()
    {

    }

     void KTPlay()
     {
     }

    //调用java的 通用充值
    public static void Buy(string savepid, ProductInfo info, string packnm)
    {
        // Records info, packnm and savepid in statics before anything else so BuySuccess can find
        // them later. None of these fields are reset, so an unknown savepid falls to default and
        // the ids, desc and pricefloat of the previous Buy are reused.
        Debug.Log("到这里ileal");

        infos = info;
        packname = packnm;
        SuccessPid = savepid;
        // Maps each product name to its per-carrier ids and price. For example, "颜料" gives ydpid
        // and ltpid "001", dxpid "TOOL1", xmpid "a01" and pricefloat 6.
        switch (savepid)
        {
            case "模型套装":
                ydpid = "009";
                ltpid = "009";
                dxpid = "TOOL9";
                xmpid = "a09";
                desc = "购买模型套装";
                price = "30";

                pricefloat = 30.0f;

                break;
            case "颜料":
                ydpid = "001";
                ltpid = "001";
                dxpid = "TOOL1";
                xmpid = "a01";
                desc = "购买颜料";
                price = "6";

                pricefloat = 6.0f;
                break;
            case "精美贴纸":
                ydpid = "002";
                ltpid = "002";
                dxpid = "TOOL2";
                xmpid = "a02";
                desc = "购买精美贴纸";
                price = "12";

                pricefloat = 12.0f;
                break;
            case "豪华贴纸":
                ydpid = "003";
                ltpid = "003";
                dxpid = "TOOL3";
                xmpid = "a03";
                desc = "购买豪华贴纸";
                price = "18";

                pricefloat = 18.0f;
                break;
            case "标准模型":
                ydpid = "004";
                ltpid = "004";
                dxpid = "TOOL4";
                xmpid = "a04";
                desc = "购买标准模型";
                price = "6";

                pricefloat = 6.0f;
                break;
            case "中型模型":
                ydpid = "005";
                ltpid = "005";
                dxpid = "TOOL5";
                xmpid = "a05";
                desc = "购买中型模型";
                price = "12";

                pricefloat = 12.0f;
                break;
            case "大型模型":
                ydpid = "006";
                ltpid = "006";
                dxpid = "TOOL6";
                xmpid = "a06";
                desc = "购买大型模型";
                price = "18";

                pricefloat = 18.0f;
                break;
            case "旗舰型模型":
                ydpid = "007";
                ltpid = "007";
                dxpid = "TOOL7";
                xmpid = "a007";
                desc = "购买旗舰型模型";
                price = "30";

                pricefloat = 30.0f;
                break;
            case "装饰":
                ydpid = "008";
                ltpid = "008";
                dxpid = "TOOL8";
                xmpid = "a008";
                desc = "购买装饰";
                price = "2";

                pricefloat = 2.0f;
                break;

            default: break;
        }
        //平台

        print("SimKey = " + SimKey);


        // Chooses the id for the carrier in SimKey. With SimKey "3" and product "颜料", strProductId
        // becomes "TOOL1". Any other SimKey value, including the initial one before SetKey has
        // run, leaves strProductId as it was after the last call.
        if (SimKey == "0" || SimKey == "1")
        {

            print("Print 1 ");
            strProductId = ydpid;
        }
        if (SimKey == "2")
        {

            print("Print 2 ");
            strProductId = ltpid;
        }
        if (SimKey == "3")
        {

            print("Print 3 ");
            strProductId = dxpid;
        }
        if (SimKey == "6")
        {

            print("Print 6 ");
            strProductId = xmpid;
        }

        // The float price is boxed into the object array alongside the id and description. Nothing
        // is returned here; BuySuccess relies on SuccessPid, infos and packname set above.
        _plugin.Call("purchaseProduct", new object[] { strProductId, desc, pricefloat }); //调用java中包含三个参数的方法
    }

    /// <summary>
    /// Callback named in Function. It stores the carrier code and clears isFunctionK to mark that
    /// request as answered.
    /// </summary>
    private void SetKey(string msg_string)
    {
        SimKey = msg_string;
        isFunctionK = false;
    }



    /// <summary>
    /// Callback named in Function, receiving a channel id. Each case sets a channel label and four
    /// config key names. Five ids set empty key names, and an id not listed keeps the earlier
    /// values. After the switch, analytics is started and the online config refreshed before any
    /// key is read. The key names are then replaced by their values in place, so a second run would
    /// look those values up as key names.
    /// </summary>
    private void Umeng(string id)
    {
        switch (id)
        {
            case "80011049":
                channel = "腾讯应用宝";
                show_cp_value = "ad_tx_cp";
                show_tt_value = "ad_tx_tt";
                show_wt_value = "ad_tx_wt";
                show_ts_value = "ad_tx_ts";
                break;
            case "80011148":
                channel = "腾讯游戏中心";
                show_cp_value = "ad_tx_cp";
                show_tt_value = "ad_tx_tt";
                show_wt_value = "ad_tx_wt";
                show_ts_value = "ad_tx_ts";
                break;
            case "80020230":
                channel = "腾讯游戏中心";
                show_cp_value = "ad_tx_cp";
                show_tt_value = "ad_tx_tt";
                show_wt_value = "ad_tx_wt";
                show_ts_value = "ad_tx_ts";
                break;
            case "80010082":
                channel = "百度手机助手"; show_cp_value = "ad_bd_cp"; show_tt_value = "ad_bd_tt"; show_wt_value = "ad_bd_wt";
                show_ts_value = "ad_bd_ts";
                break;
            case "80001006":
                channel = "百度多酷"; show_cp_value = "ad_bd_cp"; show_tt_value = "ad_bd_tt"; show_wt_value = "ad_bd_wt";
                show_ts_value = "ad_bd_ts";
                break;
            case "80010142":
                channel = "百度91"; show_cp_value = "ad_bd_cp"; show_tt_value = "ad_bd_tt"; show_wt_value = "ad_bd_wt";
                show_ts_value = "ad_bd_ts";
                break;
            case "80010251":
                channel = "百度贴吧"; show_cp_value = "ad_bd_cp"; show_tt_value = "ad_bd_tt"; show_wt_value = "ad_bd_wt";
                show_ts_value = "ad_bd_ts";
                break;
            case "80011046":
                channel = "360"; show_cp_value = "ad_360_cp"; show_tt_value = "ad_360_tt"; show_wt_value = "ad_360_wt";
                show_ts_value = "ad_360_ts";
                break;
            case "80001013":
                channel = "豌豆荚"; show_cp_value = "ad_wdj_cp"; show_tt_value = "ad_wdj_tt"; show_wt_value = "ad_wdj_wt";
                show_ts_value = "ad_wdj_ts";
                break;
            case "80001021":
                channel = "小米"; show_cp_value = "ad_xm_cp"; show_tt_value = "ad_xm_tt"; show_wt_value = "ad_xm_wt";
                show_ts_value = "ad_xm_ts";
                break;
            case "80020136":
                channel = "VIVO"; show_cp_value = "ad_vivo_cp"; show_tt_value = "ad_vivo_tt"; show_wt_value = "ad_vivo_wt";
                show_ts_value = "ad_vivo_ts";
                break;
            case "80010333":
                channel = "优酷"; show_cp_value = "ad_yk_cp"; show_tt_value = "ad_yk_tt"; show_wt_value = "ad_yk_wt";
                show_ts_value = "ad_yk_ts";
                break;
            case "80020320":
                channel = "魅族"; show_cp_value = "ad_mz_cp"; show_tt_value = "ad_mz_tt"; show_wt_value = "ad_mz_wt";
                show_ts_value = "ad_mz_ts";
                break;
            case "80001002":
                channel = "华为"; show_cp_value = "ad_hw_cp"; show_tt_value = "ad_hw_tt"; show_wt_value = "ad_hw_wt";
                show_ts_value = "ad_hw_ts";
                break;
            case "80010272":
                channel = "酷我"; show_cp_value = "ad_kw_cp"; show_tt_value = "ad_kw_tt"; show_wt_value = "ad_kw_wt";
                show_ts_value = "ad_kw_ts";
                break;
            case "80010122":
                channel = "联想游戏"; show_cp_value = "ad_ll_cp"; show_tt_value = "ad_ll_tt"; show_wt_value = "ad_ll_wt";
                show_ts_value = "ad_ll_ts";
                break;
            case "80010141":
                channel = "oppo"; show_cp_value = "ad_oppo_cp"; show_tt_value = "ad_oppo_tt"; show_wt_value = "ad_oppo_wt";
                show_ts_value = "ad_oppo_ts";
                break;
            case "80020285":
                channel = "暴风"; show_cp_value = "ad_bf_cp"; show_tt_value = "ad_bf_tt"; show_wt_value = "ad_bf_wt";
                show_ts_value = "ad_bf_ts";
                break;
            case "80010328":
                channel = "乐视"; show_cp_value = "ad_ls_cp"; show_tt_value = "ad_ls_tt"; show_wt_value = "ad_ls_wt";
                show_ts_value = "ad_ls_ts";
                break;
            case "80011044":
                channel = "UC"; show_cp_value = "ad_uc_cp"; show_tt_value = "ad_uc_tt"; show_wt_value = "ad_uc_wt";
                show_ts_value = "ad_uc_ts";
                break;
            case "80001024":
                channel = "联想乐商店"; show_cp_value = "ad_ll_cp"; show_tt_value = "ad_ll_tt"; show_wt_value = "ad_ll_wt";
                show_ts_value = "ad_ll_ts";
                break;
            case "80001005":
                channel = "安智"; show_cp_value = "ad_az_cp"; show_tt_value = "ad_az_tt"; show_wt_value = "ad_az_wt";
                show_ts_value = "ad_az_ts";
                break;
            case "80010160":
                channel = "当乐"; show_cp_value = "ad_dl_cp"; show_tt_value = "ad_dl_tt"; show_wt_value = "ad_dl_wt";
                show_ts_value = "ad_dl_ts";
                break;
            case "80010281":
                channel = "金立"; show_cp_value = "ad_jl_cp"; show_tt_value = "ad_jl_tt"; show_wt_value = "ad_jl_wt";
                show_ts_value = "ad_jl_ts";
                break;
            case "80011045":
                channel = "搜狗"; show_cp_value = "ad_sgou_cp"; show_tt_value = "ad_sgou_tt"; show_wt_value = "ad_sgou_wt";
                show_ts_value = "ad_sgou_ts";
                break;
            case "80010088":
                channel = "4399"; show_cp_value = "ad_4399_cp"; show_tt_value = "ad_4399_tt"; show_wt_value = "ad_4399_wt";
                show_ts_value = "ad_4399_ts";
                break;
            case "80010078":
                channel = "爱奇艺"; show_cp_value = "ad_aqy_cp"; show_tt_value = "ad_aqy_tt"; show_wt_value = "ad_aqy_wt";
                show_ts_value = "ad_aqy_ts";
                break;
            case "80001017":
                channel = "酷派"; show_cp_value = "ad_kp_cp"; show_tt_value = "ad_kp_tt"; show_wt_value = "ad_kp_wt";
                show_ts_value = "ad_kp_ts";
                break;
            case "80010376":
                channel = "机锋"; show_cp_value = "ad_jf_cp"; show_tt_value = "ad_jf_tt"; show_wt_value = "ad_jf_wt";
                show_ts_value = "ad_jf_ts";
                break;
            case "80001027":
                channel = "N多"; show_cp_value = "ad_nd_cp"; show_tt_value = "ad_nd_tt"; show_wt_value = "ad_nd_wt";
                show_ts_value = "ad_nd_ts";
                break;
            case "80011040":
                channel = "优亿"; show_cp_value = "ad_yy_cp"; show_tt_value = "ad_yy_tt"; show_wt_value = "ad_yy_wt";
                show_ts_value = "ad_yy_ts";
                break;
            case "80001020":
                channel = "应用汇"; show_cp_value = "ad_yyh_cp"; show_tt_value = "ad_yyh_tt"; show_wt_value = "ad_yyh_wt";
                show_ts_value = "ad_yyh_ts";
                break;
            case "80010110":
                channel = "美图秀秀"; show_cp_value = string.Empty; show_tt_value = string.Empty; show_wt_value = string.Empty;
                show_ts_value = string.Empty;
                break;
            case "10000001":
                channel = "移动"; show_cp_value = string.Empty; show_tt_value = string.Empty; show_wt_value = string.Empty;
                show_ts_value = string.Empty;
                break;
            case "10000000":
                channel = "电信"; show_cp_value = string.Empty; show_tt_value = string.Empty; show_wt_value = string.Empty;
                show_ts_value = string.Empty;
                break;
            case "10000002":
                channel = "联通"; show_cp_value = string.Empty; show_tt_value = string.Empty; show_wt_value = string.Empty;
                show_ts_value = string.Empty;
                break;
            case "10000003":
                channel = "Smartisan"; show_cp_value = string.Empty; show_tt_value = string.Empty; show_wt_value = string.Empty;
                show_ts_value = string.Empty;
                break;
            case "0":
                channel = "0"; show_cp_value = "ad_tx_cp"; show_tt_value = "ad_tx_tt"; show_wt_value = "ad_tx_wt"; show_ts_value = "ad_tx_ts";
                break;
        }

        global::Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", channel);
        global::Umeng.Analytics.UpdateOnlineConfig();
        spread = global::Umeng.Analytics.GetConfigParamForKey("spread");
        startstate = global::Umeng.Analytics.GetConfigParamForKey("startstate");
        // Stores today's day of the month (1 to 31) under "tuisong".
        PlayerPrefs.SetInt("tuisong", System.DateTime.Now.Day);

        // Each field now changes from a key name into the config value for that key, so the
        // channel-specific key names are lost after this.
        show_cp_value = global::Umeng.Analytics.GetConfigParamForKey(show_cp_value);
        show_tt_value = global::Umeng.Analytics.GetConfigParamForKey(show_tt_value);
        show_wt_value = global::Umeng.Analytics.GetConfigParamForKey(show_wt_value);
        show_ts_value = global::Umeng.Analytics.GetConfigParamForKey(show_ts_value);
        show_ktplay_duihuan = global::Umeng.Analytics.GetConfigParamForKey("show_ktplay_duihuan");

        // Set here, so the if/else blocks below always store 1 for showV2 to showV7 and 0 for
        // hideshare and hideshare1. Only hideemail depends on config.
        showV2 = "1";
        showV3 = "1";
        showV4 = "1";
        showV5 = "1";
        showV6 = "1";
        showV7 = "1";
        hideshare = "0";
        hideshare1 = "0";

        hideemail = global::Umeng.Analytics.GetConfigParamForKey("hideemail");
        if (showV2 == "1")
        {
            PlayerPrefs.SetInt("showV2", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV2", 0);
        }
        if (showV3 == "1")
        {
            PlayerPrefs.SetInt("showV3", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV3", 0);
        }
        if (showV4 == "1")
        {
            PlayerPrefs.SetInt("showV4", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV4", 0);
        }
        if (showV5 == "1")
        {
            PlayerPrefs.SetInt("showV5", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV5", 0);
        }
        if (showV6 == "1")
        {
            PlayerPrefs.SetInt("showV6", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV6", 0);
        }
        if (showV7 == "1")
        {
            PlayerPrefs.SetInt("showV7", 1);
        }
        else
        {
            PlayerPrefs.SetInt("showV7", 0);
        }

        if (hideshare == "1")
        {
            PlayerPrefs.SetInt("hideshare", 1);
        }
        else
        {
            PlayerPrefs.SetInt("hideshare", 0);
        }
        if (hideshare1 == "1")
        {
            PlayerPrefs.SetInt("hideshare1", 1);
        }
        else
        {
            PlayerPrefs.SetInt("hideshare1", 0);
        }
        if (hideemail == "1")
        {
            PlayerPrefs.SetInt("hideemail", 1);
        }
        else
        {
            PlayerPrefs.SetInt("hideemail", 0);
        }


        // An empty value and "0" both mean off; any other value, such as "1", passes true to
        // show_ts.
        if (show_ts_value == "0" || show_ts_value == string.Empty)
        {
            show_ts(false);
        }
        else
        {
            show_ts(true);
        }

        // Only exactly "1" runs show_wt, and show_wt itself still skips paying users.
        if (show_wt_value == "1")
        {
            show_wt();
        }
        // Cleared last, so the flag stays raised until every config value above has been read and
        // stored.
        isFunctionU = false;
    }

    /// <summary>
    /// Called with a purchase result, but the argument is replaced by SuccessPid, so the case taken
    /// is the product of the most recent Buy. The bundle, paint and sticker cases set
    /// m_Price.TextID to 8038, and the model cases set 4002.
    /// </summary>
    void BuySuccess(string savepid)
    {
        savepid = SuccessPid;
        switch (savepid)
        {
            case "模型套装":
                // Closes the bundle price view before any keys are unlocked.
                taozhuangannv.tzgn.closeTGprice();

                // Each known bundle unlocks its own key plus every model key it contains, sets
                // ispay and reports a payment to Umeng with a per-bundle item id. For example,
                // "bargain_Guns01" sets bargain_Guns01, Colt1911, M4A1 and SW_53 to 1 and reports
                // item "38".
                if (infos.PackageName.Equals("bargain_DaVinci01"))
                {
                    PlayerPrefs.SetInt("bargain_DaVinci01", 1);
                    PlayerPrefs.SetInt("PaddleBoat", 1);
                    PlayerPrefs.SetInt("WaterSaw", 1);
                    PlayerPrefs.SetInt("AlternateRotation", 1);
                    PlayerPrefs.SetInt("CatapultL1", 1);
                    PlayerPrefs.SetInt("PillarLifter", 1);
                    PlayerPrefs.SetInt("Drill", 1);
                    PlayerPrefs.SetInt("Hammer", 1);
                    PlayerPrefs.SetInt("LanternSystem", 1);
                    PlayerPrefs.SetInt("MirrorGrinding", 1);
                    PlayerPrefs.SetInt("MirrorPolishingMachine", 1);
                    PlayerPrefs.SetInt("ReciprocatingMotion", 1);
                    PlayerPrefs.SetInt("Stirling", 1);
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    // Each bundle report uses PaySource.短信 with amount 30; only the item id string
                    // differs between bundles.
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "40", 1, 0);

                }
                else if (infos.PackageName.Equals("bargain_Kids01"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_Kids01", 1);
                    PlayerPrefs.SetInt("ScaniaFire", 1);
                    PlayerPrefs.SetInt("Camel_airplane", 1);
                    PlayerPrefs.SetInt("Garbage_truck", 1);
                    PlayerPrefs.SetInt("Excavator", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "41", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_Prehistoric01"))
                {
                    PlayerPrefs.SetInt("bargain_Prehistoric01", 1);
                    PlayerPrefs.SetInt("DinoStegosaurus", 1);
                    PlayerPrefs.SetInt("DinoTriceratops", 1);
                    PlayerPrefs.SetInt("DinoTyranosaurus2", 1);
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "37", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_BornToRide"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_BornToRide", 1);
                    PlayerPrefs.SetInt("Chopper", 1);
                    PlayerPrefs.SetInt("Chopper2", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "39", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_Engines01"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_Engines01", 1);
                    PlayerPrefs.SetInt("BeamEngine", 1);
                    PlayerPrefs.SetInt("Camel_airplane", 1);
                    PlayerPrefs.SetInt("Stirling", 1);
                    PlayerPrefs.SetInt("Trevithick", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "42", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_Guns01"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_Guns01", 1);
                    PlayerPrefs.SetInt("Colt1911", 1);
                    PlayerPrefs.SetInt("M4A1", 1);
                    PlayerPrefs.SetInt("SW_53", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "38", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_DaVinci02"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_DaVinci02", 1);
                    PlayerPrefs.SetInt("Curiosity", 1);
                    PlayerPrefs.SetInt("SpaceStationMir", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "43", 1, 0);
                }
                else if (infos.PackageName.Equals("bargain_DaVinci03"))
                {
                    GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                    PlayerPrefs.SetInt("bargain_DaVinci03", 1);
                    PlayerPrefs.SetInt("Bismarck", 1);
                    PlayerPrefs.SetInt("Titanic", 1);
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "44", 1, 0);
                }
                else
                {
                    // A package name not listed above only changes the price label. No key is set,
                    // ispay is left unchanged and no payment is reported.
                    GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 8038; ;
                }

                break;

            case "颜料":
                // When Buy was given no ProductInfo, the saved packname is the key, and the buy
                // state and paint view are refreshed here. Otherwise only infos.PackageName is
                // set, without those refreshes.
                if (infos == null)
                {
                    PlayerPrefs.SetInt(packname, 1);
                    Debug.Log("3131313131313");
                    clearbuy.clear.clearBuy();

                    GuiPaintCategories.gpc.RefreshView();
                }
                else
                {
                    PlayerPrefs.SetInt(infos.PackageName, 1);
                }
                // Set in both branches, after the key is stored.
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 8038; ;
                break;
            case "精美贴纸":
                // Same split as paint: packname plus a sticker view refresh when infos is null,
                // otherwise infos.PackageName alone.
                if (infos == null)
                {
                    PlayerPrefs.SetInt(packname, 1);
                    clearbuy.clear.clearBuy();

                    GuiStickerCategories.gsc.RefreshSticker();
                }
                else
                {
                    PlayerPrefs.SetInt(infos.PackageName, 1);
                }
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 8038;
                break;
            case "豪华贴纸":
                if (infos == null)
                {
                    PlayerPrefs.SetInt(packname, 1);
                    clearbuy.clear.clearBuy();
                    GuiStickerCategories.gsc.RefreshSticker();
                }
                else
                {
                    PlayerPrefs.SetInt(infos.PackageName, 1);
                }
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 8038;
                break;

            case "标准模型":

                // Model cases unlock infos.PackageName, then report to Umeng only for the names
                // listed. Any other name is unlocked without a report.
                PlayerPrefs.SetInt(infos.PackageName, 1);
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 4002;
                if (infos.PackageName.Equals("MirrorPolishingMachine"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "8", 1, 0);
                }
                else if (infos.PackageName.Equals("DinoTriceratops"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "14", 1, 0);
                }
                else if (infos.PackageName.Equals("Camel_airplane"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "16", 1, 0);
                }
                else if (infos.PackageName.Equals("Excavator"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "17", 1, 0);
                }
                else if (infos.PackageName.Equals("ReciprocatingMotion"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "11", 1, 0);
                }
                else if (infos.PackageName.Equals("ScaniaCrane"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "19", 1, 0);
                }
                else if (infos.PackageName.Equals("LanternSystem"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "6", 1, 0);
                }
                else if (infos.PackageName.Equals("Hammer"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "5", 1, 0);
                }
                else if (infos.PackageName.Equals("MirrorGrinding"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "7", 1, 0);
                }
                else if (infos.PackageName.Equals("Stirling"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "45", 1, 0);
                }
                break;

            case "中型模型":

                // Same pattern as the standard models, with its own list of names and item ids.
                PlayerPrefs.SetInt(infos.PackageName, 1);
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 4002;

                if (infos.PackageName.Equals("Ballista"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "31", 1, 0);
                }
                else if (infos.PackageName.Equals("Colt1911"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "33", 1, 0);
                }
                else if (infos.PackageName.Equals("Garbage_truck"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "18", 1, 0);
                }
                else if (infos.PackageName.Equals("FordT"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "30", 1, 0);
                }
                else if (infos.PackageName.Equals("ScaniaFire"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "20", 1, 0);
                }
                else if (infos.PackageName.Equals("Trevithick"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "22", 1, 0);
                }
                else if (infos.PackageName.Equals("Turtle"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "36", 1, 0);
                }
                else if (infos.PackageName.Equals("DinoStegosaurus"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "13", 1, 0);
                }
                else if (infos.PackageName.Equals("Drill"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "4", 1, 0);
                }
                else if (infos.PackageName.Equals("PaddleBoat"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "9", 1, 0);
                }
                else if (infos.PackageName.Equals("CatapultL1"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "3", 1, 0);
                }

                break;

            case "大型模型":


                // Same unlock-then-report pattern for the large models.
                PlayerPrefs.SetInt(infos.PackageName, 1);
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 4002;

                if (infos.PackageName.Equals("PillarLifter"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "10", 1, 0);
                }
                else if (infos.PackageName.Equals("M4A1"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "34", 1, 0);
                }
                else if (infos.PackageName.Equals("SW_53"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "35", 1, 0);
                }
                else if (infos.PackageName.Equals("Chopper"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "27", 1, 0);
                }
                else if (infos.PackageName.Equals("WaterSaw"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "28", 1, 0);
                }
                else if (infos.PackageName.Equals("Catapult"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "32", 1, 0);
                }
                else if (infos.PackageName.Equals("Curiosity"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "25", 1, 0);
                }
                break;

            case "旗舰型模型":

                // Same unlock-then-report pattern for the flagship models.
                PlayerPrefs.SetInt(infos.PackageName, 1);
                GuiViewPopupProductBase<GuiProductModelRenderer>.ispay = true;
                GuiViewPopupProductBase<GuiProductModelRenderer>.m_Price.TextID = 4002;
                if (infos.PackageName.Equals("Fokker"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "1", 1, 0);
                }
                else if (infos.PackageName.Equals("BeamEngine"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "21", 1, 0);
                }
                else if (infos.PackageName.Equals("Bismarck"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "23", 1, 0);
                }
                else if (infos.PackageName.Equals("SpaceStationMir"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "26", 1, 0);
                }
                else if (infos.PackageName.Equals("Titanic"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "24", 1, 0);
                }
                else if (infos.PackageName.Equals("ClassicCar"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "29", 1, 0);
                }
                else if (infos.PackageName.Equals("Chopper2"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "28", 1, 0);
                }
                else if (infos.PackageName.Equals("DinoTyranosaurus2"))
                {
                    global::Umeng.GA.Pay(30, global::Umeng.GA.PaySource.短信, "15", 1, 0);
                }
                break;

            case "装饰":
                // Decorations always use packname as the key, whatever infos holds, then show the
                // tishi2 prompt.
                PlayerPrefs.SetInt(packname, 1);
                tishi.ti.tishi2();
                break;
            default: break;


        }

    }

    void exchangeSuccess(string savepid)
    {
    }

    /// <summary>
    /// Does nothing, so SuccessPid, infos and packname keep the last Buy values until the next Buy.
    /// </summary>
    void BuyFail(string savepid)
    {
    }

    public static void show_cp()
    {
        // Paying users return before any ad call.
        if (PlayerPrefs.GetInt("PaidUser") == 1)
        {
            return;
        }
        // Random.Range(0, 100) yields 0 to 99. With a value of "30", the ad shows on 31 rolls in
        // 100; "0" shows it on 1 in 100, and 99 or more always shows it. An empty value skips the
        // check, and a non-numeric value makes int.Parse throw.
        if (show_cp_value != string.Empty && UnityEngine.Random.Range(0, 100) <= int.Parse(show_cp_value))
        {
            _plugin.Call("show_cp");
        }
    }
    /// <summary>
    /// Unlike show_cp and show_wt, this has no PaidUser check; Exit makes that check before calling
    /// here.
    /// </summary>
    public static void show_tt()
    {
        _plugin.Call("show_tt");
    }

    public static void show_wt()
    {
        // Same PaidUser gate as show_cp, but no random roll.
        if (PlayerPrefs.GetInt("PaidUser") == 1)
        {
            return;
        }
        _plugin.Call("show_wt");
    }

    /// <summary>
    /// Passes the flag straight through; Umeng computes it from show_ts_value.
    /// </summary>
    public static void show_ts(bool isopen)
    {

        _plugin.Call("show_ts", isopen);
    }

	public static void ShowTest()
	{
		_plugin.Call ("ShowTest");
	}
	//-----------------微信分享--开始------------------
	public static void Share (int share)
	{
			// filepath and Sharemessage must be set before calling, since both are read here along
			// with share.
			_plugin.Call ("Share", filepath, share, Sharemessage);
	}
	//-----------------微信分享--结束------------------

	//进入游戏弹出兑换下载码的对话框
	public static void duiHM()
	{
		// Only exactly "1" selects the redeem dialog; an empty value or any other value calls
		// NoDuiHuanMa.
		if(show_ktplay_duihuan == "1")
		{
			_plugin.Call("DuiHuanMa");
		}else{
			_plugin.Call("NoDuiHuanMa");
		}
	}

    /// <summary>
    /// Callback named in Function, receiving a key from Java. When Sign is "1", isSigned is true
    /// only if the key equals the constant below. For any other Sign value, including its initial
    /// one, the key is ignored and isSigned is true. Sign is a public instance field, so Unity
    /// serialises it and it can be set per component in the Inspector.
    /// </summary>
    private void SetSignedKey(string key)
    {
        if (Sign == "1")
        {
            if (key == "SIGNING_CERTIFICATE_HEX") {
                isSigned = true;
            }
            else {
                isSigned = false;
            }
        }
        else {
            isSigned = true;
        }
        // Cleared only after isSigned has been decided.
        isFunctionS = false;
    }

    /// <summary>
    /// Raises all three flags before making the calls, so a callback that runs while its call is
    /// still in progress leaves its flag cleared rather than being overwritten. Each call passes
    /// the name of its matching callback: FunctionU passes Umeng, FunctionS passes SetSignedKey and
    /// FunctionK passes SetKey.
    /// </summary>
    public static void Function()
    {
        //设定标志
        isFunctionU = true;
        isFunctionS = true;
        isFunctionK = true;

        //调用java方法
        _plugin.Call("FunctionU", new object[] { "Umeng" });
        _plugin.Call("FunctionS", new object[] { "SetSignedKey" });
        _plugin.Call("FunctionK", new object[] { "SetKey" });
    }


}
