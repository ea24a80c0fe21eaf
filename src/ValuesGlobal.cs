/*
 * Holds game-wide constants: ad game ids, PlayerPrefs keys, achievement and level-reward
 * definitions packed as ';'-separated strings, spawn and brewing durations, cheese prices, and
 * tuning numbers for movement, effects and screen shake.
 */
using UnityEngine;

public class ValuesGlobal : MonoBehaviour {
	//ads game ids
	public const string AppleGameID = "YOUR_APPLE_GAME_ID";
	public const string AndroidGameID = "YOUR_ANDROID_GAME_ID";

	//player prefs
	public const string prefAchievementProgress = "ap";


	/// <summary>
	/// Entries split on ';' into 7 to 22 fields, with a name and a description first.
	/// CollectableCheese reads entry 3, whose 22 fields let four of its five tier checks pass. It
	/// stores progress under keys built from the same "ap" text as prefAchievementProgress, such as
	/// "ap3-0".
	/// </summary>
	public static readonly string[] achievements = 
		new string[]{
		//mastermind
		"Mastermind;Clear % level(s);1;10;350;-1;-1;10;10;550;-1;-1;25;10;700;-1;-1;50;10;2500;-1;-1",
		//star player
		"Starplayer;Earn % stars;5;10;400;-1;-1;25;10;600;-1;-1;50;10;800;-1;-1;100;10;1200;-1;-1",
		//bait specialist
		"Reinforcements;Lure % rats;5;5;2;10;200;20;5;5;10;500;50;6;5;10;500;100;6;10;1;5",
		//special delivery
		"Mad Scientist;Create % Special cheese(s);1;10;500;-1;-1;5;10;1000;-1;-1;20;10;2000;-1;-1;50;10;5000;-1;-1",
		//rat bomber
		"Bomber Rat;Destroy % objects with the bomb rat;10;8;1;6;2;25;8;3;6;5;50;3;5;8;5",
		//no losses
		"One shot;Clear % levels without a rat dying;5;0;5;-1;-1;10;2;3;0;5;25;4;5;10;5000",
		//rip in pepperonis
		"Rip in pepperonis;Lose % rats;10;10;500;-1;-1;25;5;5;-1;-1;50;0;10;-1;-1",
		//all the rats
		"Ace;Have 5 different rats in your party;1;10;3000;-1;-1",
		//empty handed
		"Calculated;Clear a level without gathering a single snack;1;0;10;5;10",
		//space rats only
		"No problems here;Clear a level with only space rats;1;9;10;10;2500"
	};

	public const int screenWidth = 1280;
	public const int screenHeight = 800;
	public const float defaultTimeScale = 0.875f;


	//rat types
	public const int ratTypeCount = 5;
	/// <summary>
	/// Rat types run 0 to 4, as many as ratTypeCount. The second field of the first five
	/// levelRewards entries holds these same values, in the order the entry comments name the rats.
	/// </summary>
	public const int pinkRat = 0;
	public const int orangeRat = 1;
	public const int helmetRat = 2;
	public const int bombRat = 3;
	public const int cosmoRat = 4;


	//level gathers
	public static readonly string[] levelRewards = new string[]{
		"5;0",//challenge 1: pink rat
		"11;1",//challenge 2: orange rat
		"16;2",//challenge 3: helmet rat
		"23;3",//challenge 4: bomb rat
		"3;4",//challenge 5: cosmo rat
		"19;5",//special cheese 1
	};

	//player prefs
	public const string prefDust = "dust";
	/// <summary>
	/// These are short PlayerPrefs keys; changing one means values saved under the old key are no
	/// longer read.
	/// </summary>
	public const string prefRatHoleTime = "rht";
	public const string prefRatHoleBrewingType = "rhbt";
	public const string prefRatHoleRatCount = "rhrc";
	public const string prefRatHoleReduceTime = "rhc";
	public const string prefFactoryStartTime = "fst";
	public const string prefFactoryCheeseType = "fct";
	public const string prefCheeseStorage = "cs";
	public const string prefRatStorage = "rs";
	public const string prefMainQuestAt = "mqa";
	public const string prefTimeStampSpeedUp = "tssu";
	public const string prefSpeedUpLength = "sul";
	public const string prefLevelToBeLoaded = "ltbl";
	public const string prefStarsGottenInLevel = "sgl";
	public const string prefCheeseTypeUnlocked = "ctu";
	public const string prefTutorialDone = "td";
	public const string prefFiestaStartTime = "fiest";
	public const string prefLevelRewardsCollected = "lrc";
	public const string prefExtraBoosterType = "ebt";
	public const string prefNormalExtraUnlocked = "neu";
	public const string prefDoubleExtraUnlocked = "deu";
	public const string prefPlayerIcon = "pi";

	//spawning
	public const int maxRatLoad = 10;
	public const int chosenRatDistance = 38;

	/// <summary>
	/// Written as minutes*60 plus seconds, giving 600, 800, 900, 1200 and 2000. The array has five
	/// entries, as many as ratTypeCount.
	/// </summary>
	public static readonly int[] spawnTimes = new int[]{
		10*60,
		13*60+20,
		15*60,
		20*60,
		33*60+20,
	};
		


	public const float boostRelationSpawn = 0.49f;
	public const float boosterOne = 14.5f;
	public const float boosterTwo = 10.5f;

	/// <summary>
	/// Five prices, in the same cheese order as the five cheeseTimes entries according to the entry
	/// comments.
	/// </summary>
	public static readonly int[] cheesePrices = new int[]{
		450,//feta
		900,//swiss
		500,//ricotta
		1100,//cheddar
		1200//parmeson
	};

	/// <summary>
	/// Written as minutes*60 plus seconds, giving 300, 450, 400, 500 and 550.
	/// </summary>
	public static readonly int[] cheeseTimes = new int[]{
		5*60,//feta
		7*60+30,//swiss
		6*60+40,//ricotta
		8*60+20,//cheddar
		9*60+10//parmeson
	};

	//grid
	public const int gridUpdateInterval = 10;//update grid for objects every 10 frames

	//effects
	public const float playerHitAnimationLength = 0.33f;

	public const float spawnVelocity = 11.5f;
	public const float squeezeSpeed = 5.25f;
	public const float squeezeCooldown = 0.4f;
	public const float speedTresholdForSqueeze = 8.8f;
	public const float disableRatTreshold = 26f;

	public const float spawnVelocityTreshold = 4.5f;
	public const int splatterOrder = 210; //--static objects

	//ingame objects
	public const float liftBlockFromMouse = 0f;
	public const float hitBoxDistance = 0.85f;
	public const float objectMoveSpeed = 11f;
	public const float boosterCooldown = 0.59f;
	public const float explosionRadius = 3.55f;

	//game mechanics extra
	public const float canFlyTreshold = 8f;//higher == easier

	public const float goalTargetLift = -0.52f;

	//vignette
	public const float defaultVignette = 0.16f;

	public const float winEffectStartDistance = 2.2f;
	public const float winVignette = 0.21f;
	public const float winVibrateSpeed = 0.31f;

	//achievements
	public const float achievementIncrementInterval = 1.31f;
	public const float achievementWaitBeforeTransition = 1.5f;
	//screen shake
	public const float screenShakeAmountDecrease = 2f;
	public const float screenShakeSpeed = 8f;
}
