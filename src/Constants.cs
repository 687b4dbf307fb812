/*
 * Shared names and numbers: the prefab names that GameManager loads from Resources, the
 * PlayerPrefs keys for the audio volumes, and the level size used for the tablet reference
 * resolution and for game-view scaling.
 */
using UnityEngine;
public class Constants
{
	public  const string AudioObject = "AudioObject";
	public  const string LoadingPanel = "LoadingPanel";
	public  const string GamePanel = "GamePanel";
	public  const string GamePanelX = "GamePanelX";
	public  const string LevelPanel = "LevelPanel";
	public  const string SettingPanel = "SettingPanel";
	public  const string ThemePanel = "ThemePanel";
	public  const string SubscribePanel = "SubscribePanel";
	public  const string PausePanel = "PausePanel";
	public  const string CompletePanel = "CompletePanel";
	public  const string NotificationPanel = "NotificationPanel";
	public  const string RateUsPanel = "RateUsPanel";
    public  const string AdsLoading = "AdsLoading";
    public  const string FirebasePanel = "FirebasePanel";

	public const int tileMinSize = 100;
	public const int levelWidth = 2048;
	public const int levelHeight = 1536;
    
    public const string str_not_click = "str_not_click";
	/// <summary>
	/// Android-style URL into the assets folder inside the application package, built from
	/// Application.dataPath.
	/// </summary>
	public static readonly string PathURLSync = "jar:file://" + Application.dataPath + "!/" + "assets/";
	public static readonly string PlatFormDirName = "Android";

	public const string MusicVolume = "MusicVolume";
	public const string SoundVolume= "SoundVolume";

	/// <summary>
	/// These two are not constant; GameManager's constructor copies the chosen canvas reference
	/// resolution into them.
	/// </summary>
	public static float designWidth;
	public static float designHeight;

}
