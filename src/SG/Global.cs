/*
 * Serves as the game's shared static hub: build switches, device and network facts, service URLs,
 * and access to three INI configs, scene objects and registered managers. Each config file under
 * Config/ is read and parsed once, on first property access, and BuildConfig feeds Channel and the
 * three SDK flags. Scene getters either search by name or tag on every call and throw when nothing
 * is found, or cache the found object in a static field. Manager getters resolve through the
 * ManagerCollect singleton by string key. GetDefaultServer, WhetherPublicServer and
 * StatisticalInfo combine these into a server choice and a statistics string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SG
{
  public static class Global 
  {
    public enum LgVersionType
    {
      CN,EN
    }

    /// <summary>
    /// Compile-time constant, so every branch that tests it is fixed when the code is built.
    /// </summary>
    public const bool IsUpdateMode = false;

    #region public variables

    /// <summary>
    /// Backing fields for the config properties; null means not yet loaded, and only the getters
    /// below assign them, so a loaded file stays parsed for the rest of the process.
    /// </summary>
    private static ConfigFile _ServerConfig;
    private static ConfigFile _ResConfig;
    private static ConfigFile _BuildConfig;
    public static GameObject sceneRoot;
    public static Transform panelWindow;
    /// <summary>
    /// Caches for the camera getters; Unity's overloaded null check also treats a destroyed object
    /// as null, so a getter searches again once its object is gone.
    /// </summary>
    private static GameObject modelCamera;
    private static GameObject mapCamera;
    private static GameObject mapCameraRoot;
    private static GameObject uiCamera;
    
    #endregion

    #region private variables

    #endregion

    #region unpublic varibales

    /// <summary>
    /// 渠道名称
    /// </summary>
    private static string _Channel = null;

    private static string _key = null;

    #endregion

    #region properties

    /// <summary>
    /// 是否沙盒服务器
    /// </summary>
    public static bool IsSandboxMode = true;

    public static string lid = string.Empty;

    /// <summary>
    /// 是否Debug模式
    /// </summary>
    public static bool IsDebugMode = true;

    /// <summary>
    /// 是否在Editor下模拟手机游戏
    /// </summary>
    public static bool MobileSimulateEditor = false;

    public static LgVersionType lgVersion = LgVersionType.CN;

    private static bool _IsLoginSDK = false;
    private static bool _IsNotificationSDK = false;
    private static bool _IsDataSDK = false;

    /// <summary>
    /// 是否需要产生PDB数据
    /// </summary>
    public static bool IsNeedPDB = true;

    /// <summary>
    /// 连接服务器URL
    /// </summary>
    public static string ConnectServerURL = string.Empty;
    /// <summary>
    /// 连接列表服务器URL
    /// </summary>
    public static string ConnectListServerURL = string.Empty;

    /// <summary>
    /// 反馈URL
    /// </summary>
    public static string FeedbackURL = "http://203.0.113.10:8080";

    /// <summary>
    /// 获取app版本
    /// </summary>
    public static string AppVersion = Application.version;

    /// <summary>
    /// IMEI信息
    /// </summary>
    public static string DeviceID = SystemInfo.deviceUniqueIdentifier;

    /// <summary>
    /// SKD版本
    /// </summary>
    public static string SKDVersion = "unknown";

    /// <summary>
    /// 客户端IP，静态为本机IP
    /// </summary>
    public static string ClientIp = Network.player.ipAddress;

    /// <summary>
    /// 设备厂商
    /// </summary>
    public static string Manufacturer = "unknown";
    /// <summary>
    /// 设备运营商
    /// </summary>
    public static string NetworkOperator = "unknown";

    /// <summary>
    /// 渠道账号
    /// </summary>
    public static string channel_uid = string.Empty;

    /// <summary>
    /// 游戏帧数
    /// 取值为-1表示默认的频率取决于平台
    /// </summary>
	public static int FrameRate = -1;

    /// <summary>
    /// 垂直同步计数
    /// 0：不同步；1：每垂直刷新一帧用一个同步信号；2：每两个垂直刷新一帧用一个同步信号
    /// </summary>
    public static int vSyncCount = 0;

	public static bool HeroCollegeState = false;

	public static bool HeroRaidState = false;
	//是否完成新手指引阶段
	public static bool OpenGuideNovice = true;
	/// <summary>
	/// 是否是test版本
	/// </summary>
	public static bool isTestEdition = false;
	//LG-新手动画
	public static bool SkiipLoginMovie = false;

  //mage 联运
  public static bool SurveyState = false;
    public static bool closeRecharge = true;
    public static bool isNewActivityModel=true;

    #endregion

    #region template config info

    /// <summary>
    /// 资源目录，以及文件扩展名
    /// </summary>
    public static string AssetDirName = "StreamingAssets";
    public static string BundleExtName = "pak";

    /// <summary>
    /// 外网更新URL
    /// </summary>
    public static string PackageUpdateURL = "http://res-update.example/ResUpdate/";


  /// <summary>
  /// 外网服务器版本URL
  /// </summary>
  public static string ServerPackageVersionURL = PackageUpdateURL + "Package_Android/version.txt";
    
    /// <summary>
    /// 服务器更新列表URL
    /// </summary>
    public static string ServerPackageCheckListURL = PackageUpdateURL + "Package_Android/checklist.txt";

    /// <summary>
    /// 游戏显示统一固定的分辨率
    /// </summary>
    public static Vector2 ReferenceResolution = new Vector2(720, 1280);

    public static int GetChangeBg {
      get {
        int ix = PlayerPrefs.HasKey("bg_ix") ? PlayerPrefs.GetInt("bg_ix") : 0;
        // The stored value is reduced here, not when saved: setting 7 stores 7, and this getter
        // returns 7 % 3 = 1; an absent bg_ix key reads as 0.
        return ix % 3;
      }
      set {
       PlayerPrefs.SetInt("bg_ix", value);
      }
    }

    #endregion

    #region custom properties

    /// <summary>
    /// 角色ID
    /// </summary>
    public static string UserId = string.Empty;
    public static string AppName = "slg";
    /// <summary>
    /// Evaluated once at type initialization, giving slg_; assigning AppName later leaves this
    /// prefix unchanged.
    /// </summary>
    public static string AppPrefix = AppName + "_";

    #region static properties

    public static string Channel
    {
      // Loaded from build.ini on the first read only, so a value assigned through the setter is kept.
      get
      {
          if (_Channel == null)
            _Channel = BuildConfig.GetString("BuildConfig", "Channel", string.Empty);
          return _Channel;
      }
      set
      {
        _Channel = value;
      }
    }

    public static string Key { get; set; }

    /// <summary>
    /// Reads only the MobileSimulateEditor flag, not Application.isEditor, so it stays false inside
    /// the Unity editor unless that flag is set.
    /// </summary>
    public static bool IsEditor {
      get { return Global.MobileSimulateEditor; }
    }
    /// <summary>
    /// Only a true value is cached: while the field is false each read asks the already parsed
    /// BuildConfig again, so a missing IsLoginSDK key keeps returning false.
    /// </summary>
    public static bool IsLoginSDK
    {
      get 
      {
        if (_IsLoginSDK == false)
        {
          _IsLoginSDK = BuildConfig.GetBool("BuildConfig", "IsLoginSDK", false);
        }
        return _IsLoginSDK;
      }
    }

    /// <summary>
    /// Same caching rule as IsLoginSDK, reading the IsNotificationSDK key.
    /// </summary>
    public static bool IsNotificationSDK
    {
      get 
      {
        if(_IsNotificationSDK == false)
        {
          _IsNotificationSDK = BuildConfig.GetBool("BuildConfig", "IsNotificationSDK", false);
        }
        return _IsNotificationSDK;
      }
    }

    /// <summary>
    /// Same caching rule as IsLoginSDK, reading the IsDataSDK key.
    /// </summary>
    public static bool IsDataSDK
    {
      get 
      {
        if (_IsDataSDK == false)
        {
          _IsDataSDK = BuildConfig.GetBool("BuildConfig", "IsDataSDK", false);
        }
        return _IsDataSDK;
      }
    }

    /// <summary>
    /// 获取当前平台(1—Android 2—IOS 3—Windows 4—WebGL 5—其他)
    /// </summary>
    public static string Platform
    {
      // The Unity editor reports an editor platform rather than a player, so it falls through to
      // 5, as do macOS and Linux standalone players.
      get 
      {
        if(Application.platform == RuntimePlatform.Android)
        {
          return "1";
        }
        else if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
          return "2";
        }
        else if(Application.platform == RuntimePlatform.WindowsPlayer)
        {
          return "3";
        }
        else if(Application.platform == RuntimePlatform.WebGLPlayer)
        {
          return "4";
        }
        else
        {
          return "5";
        }
      }
    }

    /// <summary>
    /// 设备型号
    /// </summary>
    public static string Brand
    {
      get { return UnityEngine.SystemInfo.deviceModel; }
    }

    /// <summary>
    /// 网络类型
    /// </summary>
    public static string NetworkType
    {
      get 
      {
        // Wi-Fi or wired LAN gives WifiNetwork; NotReachable gives unknown.
        if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
          return "WifiNetwork";
        }
        else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
          return "MobileNetwork";
        }
        else
        {
          return "unknown";
        }
      }
    }

    /// <summary>
    /// 隐私数据经纬度信息
    /// </summary>
    public static string LongitudeLatitude
    {
      // Joins the last reported location as longitude,latitude, for example 120.5,30.25; the float
      // text follows the current culture's number formatting.
      get { return "" + UnityEngine.Input.location.lastData.longitude + "," + UnityEngine.Input.location.lastData.latitude; }
    }

    /// <summary>
    /// 获取数据表的路径
    /// </summary>
    public static string DataTablePath
    {
      get { return "Bindata/"; }
    }

    /// <summary>
    /// 获取服务器列表配置信息(数据表中的server.ini)
    /// </summary>
    public static ConfigFile ServerConfig
    {
      get
      {
        // Parsed on the first read only; every later read returns the same instance.
        if (_ServerConfig == null)
        {
          _ServerConfig = new ConfigFile();
          byte[] bytes = FileUtil.ReadFileWithByte("Config/server.ini");//如果使用ResourcesFileh会由于全数据依赖协程读取导致赋值读取失败
          _ServerConfig.Load(bytes);
        }
        return _ServerConfig;
      }
    }

    /// <summary>
    /// 获取资源版本信息(数据表中的res.ini)
    /// </summary>
    public static ConfigFile ResConfig
    {
      get
      {
        // Same one-time load as ServerConfig, from Config/res.ini.
        if (_ResConfig == null)
        {
					_ResConfig = new ConfigFile ();
          byte[] bytes = FileUtil.ReadFileWithByte("Config/res.ini");
          _ResConfig.Load(bytes);
        }
        return _ResConfig;
      }
    }

    /// <summary>
    /// 获取构建信息(数据表中的build.ini)
    /// </summary>
    public static ConfigFile BuildConfig
    {
      get
      {
        // Same one-time load as ServerConfig; this file is the source of Channel and the three SDK
        // flags.
        if (_BuildConfig == null)
        {
          _BuildConfig = new ConfigFile();
          byte[] bytes = FileUtil.ReadFileWithByte("Config/build.ini");
          _BuildConfig.Load(bytes);
        }
        return _BuildConfig;
      }
    }

    #endregion

    #endregion

    #region manager

    /// <summary>
    /// 获取网络管理器
    /// </summary>
    public static NetworkManager NetworkManager
    {
      get 
      {
        // Looks the manager up by string key on every access rather than caching it; the key must
        // match the name the manager was registered under.
        return TSingleton<ManagerCollect>.Instance.GetManager<NetworkManager>("NetworkManager");
      }
    }

    public static TimerManager TimerManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<TimerManager>("TimerManager");
      }
    }

    /// <summary>
    /// 获取声音管理器
    /// </summary>
    public static SoundManager SoundManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<SoundManager>("SoundManager");
      }
    }

    /// <summary>
    /// 获取窗口管理器
    /// </summary>
    public static PanelManager PanelManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<PanelManager>("PanelManager");
      }
    }

    /// <summary>
    /// 获取弹出框
    /// </summary>
    public static PopupsManager PopupsManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<PopupsManager>("PopupsManager");
      }
    }

    /// <summary>
    /// 获取资源管理器
    /// </summary>
    public static AssetLoadManager AssetLoadManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<AssetLoadManager>("AssetLoadManager");
      }
    }

    /// <summary>
    /// 协同管理器(目前包含战斗任务管理|场景模型加载任务管理)
    /// </summary>
    public static TaskManager TaskManager
    {
      get 
      {
        // Uses the key CroutineManager, not the type name, so this string must stay in step with
        // the registration.
        return TSingleton<ManagerCollect>.Instance.GetManager<TaskManager>("CroutineManager");
      }
    }

    /// <summary>
    /// 获取手势管理器
    /// </summary>
    public static GestureManager GestureManager
    {
      get 
      {
        return TSingleton<ManagerCollect>.Instance.GetManager<GestureManager>("GestureManager");
      }
    }

    #endregion

    #region object

    /// <summary>
    /// 游戏控制器
    /// </summary>
    public static GameController GameController
    {
      get 
      {
        // Searches by object name on every access and throws NullReferenceException when no
        // GameController object exists; an object without the component yields null.
        GameObject gameObject = GameObject.Find("GameController");
        if (gameObject != null)
          return gameObject.GetComponent<GameController>();
        else
          throw new NullReferenceException("Not find GameController");
      }
    }

    public static GameObject UIRoot
    {
      get
      {
        // Name search on every call; unlike SceneRoot, the result is never cached.
        GameObject go = GameObject.Find("UIRoot");
        if (go == null)
        {
          throw new NullReferenceException("Not find UIRoot");
        }
        return go;
      }
    }

		public static GameObject SceneRoot
		{
			get
			{
				// A missing tag leaves the cache null and returns null rather than throwing, so
				// the next call searches again.
				if(sceneRoot == null)
				{
					sceneRoot = GameObject.FindWithTag("SceneRoot");
				}
				return sceneRoot;
			}
		}

		public static Transform PanelWindow
    {
      get
      {
				// The public panelWindow field can also be assigned directly, which skips this
				// name search.
				if(panelWindow == null)
				{
					panelWindow = GameObject.Find("PanelWindow").transform;
				}

        return panelWindow;
      }
    }

		public static Transform WorldCanvas
		{
			get
			{
				// Tag lookup on every access, throwing when no object carries the WorldCanvas tag.
				GameObject gameObject = GameObject.FindWithTag("WorldCanvas");
				if (gameObject == null)
				{
					throw new NullReferenceException("Not find WorldCanvas");
				}
				return gameObject.transform;
			}
		}

    /// <summary>
    /// 消息提示区域
    /// </summary>
    public static Transform MessageCanvas
    {
      get
      {
        // Same uncached tag lookup and exception rule as WorldCanvas.
        GameObject gameObject = GameObject.FindWithTag("MessageCanvas");
        if (gameObject == null)
        {
          throw new NullReferenceException("Not find MessageCanvas");
        }
        return gameObject.transform;
      }
    }

    /// <summary>
    /// 弹出区域
    /// </summary>
    public static Transform PopupsWindow
    {
      get
      {
        // Same uncached tag lookup and exception rule as WorldCanvas.
        GameObject gameObject = GameObject.FindWithTag("PopupsWindow");
        if (gameObject == null)
        {
          throw new NullReferenceException("Not find PopupsWindow");
        }
        return gameObject.transform;
      }
    }

    /// <summary>
    /// 获取华丽的模型摄像机
    /// </summary>
    public static GameObject ModelCamera
    {
			get 
			{
				if(modelCamera == null)
				{
					// Hierarchical path: matches ModelCamera only beneath MapCamera beneath a root
					// object named MapCameraRoot; if the path is absent it returns null and later
					// calls search again.
					modelCamera = GameObject.Find("MapCameraRoot/MapCamera/ModelCamera");
				}
				return modelCamera;
			}
    }

		/// <summary>
		/// 获取场景地图摄像机
		/// </summary>
		public static GameObject MapCamera
		{
			get 
			{
				if(mapCamera == null)
				{
					// Finds by name alone, so any active object named MapCamera matches, not only
					// the child of MapCameraRoot.
					mapCamera = GameObject.Find("MapCamera");
				}
				return mapCamera;
			}
		}

		/// <summary>
		/// 获取场景地图摄像机父节点
		/// </summary>
		public static GameObject MapCameraRoot
		{
			get 
			{
				if(mapCameraRoot == null)
				{
					mapCameraRoot = GameObject.Find("MapCameraRoot");
				}
				return mapCameraRoot;
			}
		}


		/// <summary>
		/// 竞技场英雄栏位
		/// </summary>
		public static GameObject herosRaid
		{
			get
			{
				// Goes through the MapCamera getter, so the search runs beneath whichever object
				// that getter has cached.
				GameObject go = MapCamera.transform.FindChild("HerosRaid").gameObject;
				if (go == null)
				{
					throw new NullReferenceException("Not findHerosRaid");
				}

				return go;
			}
		}

		/// <summary>
		/// 获取UI更新模型摄像机
		/// </summary>
		public static GameObject UICamera
		{
			get 
			{
				if(uiCamera == null)
				{
					uiCamera = GameObject.Find("UICamera");
				}
				return uiCamera;
			}
		}

		#endregion

		#region function

		/// <summary>
		/// 获取默认选中的服务器
		/// </summary>
		public static string GetDefaultServer()
    {
        // Returns the first section, in the order the parsed section list enumerates, whose
        // default value parses to 1, or an empty string when none does.
        string result = string.Empty;
        Dictionary<string, Dictionary<string, string>> list = ServerConfig.GetSectionList();
        foreach (KeyValuePair<string , Dictionary<string , string>> variable in list)
        {
          // The key is checked on the section's own dictionary but the value is read through
          // GetString; a non-numeric value such as yes makes int.Parse throw FormatException and
          // ends the search.
          if (variable.Value.ContainsKey("default") && int.Parse(ServerConfig.GetString(variable.Key, "default", string.Empty)) == 1)
          {
            result = variable.Key;
            break;
          }
        }
        return result;
    }

    /// <summary>
    /// 是否是公测版
    /// </summary>
    public static bool WhetherPublicServer()
    {
        // True only when the default server's own section has public set to 1; for example
        // sections a(default=1, public=1) and b(public=1) give true through a, while b fails the
        // name match.
        bool b = false;
        Dictionary<string, Dictionary<string, string>> list = ServerConfig.GetSectionList();
        foreach (KeyValuePair<string, Dictionary<string, string>> variable in list)
        {
          // GetDefaultServer runs again for each section that has a public key, rescanning the
          // whole list each time; a non-numeric public value makes int.Parse throw.
          if (variable.Value.ContainsKey("public") && variable.Key.Equals(GetDefaultServer()) && int.Parse(ServerConfig.GetString(variable.Key, "public", string.Empty)) == 1)
          {
            b = true;
            break;
          }
        }
        return b;
    }

    /// <summary>
    /// 获取统计信息
    /// </summary>
    public static string StatisticalInfo()
    {
      // Sixteen fields in fixed order: Channel fills positions two and three, positions thirteen,
      // fourteen and sixteen are the literal unknown, and the location string sits fifteenth.
      string[] array = new string[16] {Platform, Channel, Channel, AppVersion, SKDVersion,
         ClientIp, DeviceID, Manufacturer, Brand, NetworkType
         , NetworkOperator, Util.GetCounTry(), "unknown", "unknown", LongitudeLatitude, "unknown"};
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      // Appends an underscore after every element except the last, so sixteen values give fifteen
      // separators, as in 1_ch_ch_... with no trailing underscore.
      for (int i=0;i<array.Length;i++)
      {
        if (i < array.Length - 1)
        {
          stringBuilder.Append(array[i] + "_");
        }
        else
        {
          stringBuilder.Append(array[i]);
        }
      }
      DebugConsole.Log("StatisticalInfo : " + stringBuilder.ToString());
      return stringBuilder.ToString();
    }

    #endregion
  }
}
