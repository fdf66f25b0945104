/*
 * Builds and holds the game's data: the built-in text table, the master data tables and the player
 * data. It also resolves assets, trying asset bundles before Resources. CoSetupTextTable must run,
 * since CoSetupMasterData waits for its ready flag. CoSetupMasterData retries the master API until
 * it succeeds, then points the asset bundle system at the returned URL and version. It then starts
 * one SetupMasterDataAsync coroutine per table; each fills a fresh local database from the stored
 * response or, failing that, from a TextAsset. Once all have finished, the databases are published
 * to the fields behind the static properties, the talk and text tables are loaded, and, outside
 * the title scene, the player data is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

//-----------------------------------------------------------------
//-----------------------------------------------------------------
//-----------------------------------------------------------------
public class ResourceManager : EngineSingleton<ResourceManager> {
	//-------------------------------------------------------------
	public enum ETextLanguage {
		Japanese,
	}
	/// <summary>
	/// Indexed by the ETextLanguage value, so entries must stay in the enum's order; Japanese (0)
	/// maps to "JPN", which LangSuffix appends to text table file names.
	/// </summary>
	private static string[] languages = new string[] {
		"JPN",
	};

	//-------------------------------------------------------------
	private bool isBuiltInAssetReady = false;
	/// <summary>
	/// Each loading/ready pair works the same way: a second caller spins on the loading flag until
	/// the first call finishes, then returns early if ready is already set and force is false.
	/// </summary>
	private bool isBuiltInAssetLoading = false;

	private bool isTextTableReady = false;
	private bool isTextTableLoading = false;

	private bool isMasterDataReady = false;
	private bool isMasterDataLoading = false;
	/// <summary>
	/// Cleared at the start of CoSetupMasterData and by OnLogout; only the end of CoSetupPlayerData
	/// sets it.
	/// </summary>
	private bool isPlayerDataReady = false;

	public static bool IsBuiltInAssetReady { get { return Instance.isBuiltInAssetReady; } }
	public static bool IsMasterDataReady { get { return Instance.isMasterDataReady; } }
	public static bool IsPlayerDataReady { get { return Instance.isPlayerDataReady; } }
	/// <summary>
	/// Gate for the master API call: CoSetupMasterData sets it true itself outside TitleScene or
	/// when forced; otherwise it spins each frame until other code sets it.
	/// </summary>
	public static bool IsReadyToSetupMaster { get; set; }

	/// <summary>
	/// Response from the last successful master API call; SetupMasterDataAsync offers it to each
	/// table's setup2 before falling back to a file.
	/// </summary>
	private WebApiManager.ApiMaster.Response masterResponse = null;

	private string assetbundleUrl = string.Empty;

	private string assetbundleVersion = string.Empty;

	private ETextLanguage lang = ETextLanguage.Japanese;
	/// <summary>
	/// Yields the file suffix for the current language, e.g. "JPN", making "TextBuiltInJPN" and
	/// "TextCommonJPN".
	/// </summary>
	private string LangSuffix { get { return languages[(int)lang]; } }

	//-------------------------------------------------------------
	private PlayerData playerData;
	/// <summary>
	/// These fields are set to null while CoSetupMasterData rebuilds and are only replaced once
	/// every table coroutine has finished, so the static accessors return null in between.
	/// </summary>
	private CharacterDatabase characterDatabase;
	private StoryCardDatabase storycardDatabase;
	private ChallengeDatabase challengeDatabase;
	private ItemDatabase itemDatabase;
	private ProductDatabase productDatabase;
	private GachaDatabase gachaDatabase;
	private RewardDatabase rewardDatabase;
	private MansionDatabase mansionDatabase;
	private TextDatabase textDatabase;
	private ShapeDatabase shapeDatabase;
	private BattleDatabase battleDatabase;
	private GlobalDatabase globalDatabase;

	//-------------------------------------------------------------
	public static T LoadResource<T>(string resource) where T : UnityEngine.Object {
		// Thin wrapper over Resources.Load; it does not consult asset bundles.
		return Resources.Load<T>(resource);
	}

	public static ResourceRequest LoadResourceAsync<T>(string resource) where T : UnityEngine.Object {
		return Resources.LoadAsync<T>(resource);
	}

	//-------------------------------------------------------------
	public static T LoadAsset<T>(string resource, bool builtinOnly = false) where T : UnityEngine.Object {
		// An empty or null name returns null without touching either source.
		if(string.IsNullOrEmpty(resource)) {
			return null;
		}
		// Bundles are searched first only when AssetBundleManager reports ready and builtinOnly is
		// false; a bundle miss (null) falls through to Resources, so a bundled asset overrides a
		// built-in one with the same name.
		if(AssetBundleManager.IsReady && builtinOnly == false) {
			T asset = AssetBundleManager.GetAsset<T>(resource);
			if(asset != null) {
				return asset;
			}
		}
		return LoadResource<T>(resource);
	}

	public static ResourceWrapper LoadAssetAsync<T>(string resource, bool builtinOnly = false) where T : UnityEngine.Object {
		// Same lookup order as LoadAsset, but each source's request is wrapped in a
		// ResourceWrapper; it returns null for an empty name or when Resources.LoadAsync gives no
		// request.
		if(string.IsNullOrEmpty(resource)) {
			return null;
		}
		if(AssetBundleManager.IsReady && builtinOnly == false) {
			AssetBundleRequest asset = AssetBundleManager.GetAssetAsync<T>(resource);
			if(asset != null) {
				return new ResourceWrapper(asset);
			}
		}

		ResourceRequest request = LoadResourceAsync<T>(resource);
		if(request != null) {
			return new ResourceWrapper(request);
		}
		return null;
	}

	//-------------------------------------------------------------
	private void Start() {
		// アセットバンドルを設定
		AssetBundleManager.Initialize(OnWebRequestError);
	}

	//-------------------------------------------------------------
	private IEnumerator SetupMasterDataAsync(MasterData masterData, string suffix, System.Action<object> setup, Func<WebApiManager.ApiMaster.Response, bool> setup2, System.Action<MasterData> finished, WaitUntil waitUntil = null) {
		// 他のデータの処理を待つ
		if(waitUntil != null) {
			// The optional gate lets a table wait for others it depends on; CoSetupMasterData
			// builds these gates from its hasSetupList flags.
			yield return waitUntil;
		}

		// 2はResopnseからセットアップする前提
		if(setup2 != null && this.masterResponse != null && setup2(this.masterResponse)) {
			// If setup2 is non-null, a response is stored and setup2 returns true, the table is
			// built from the response and no file is loaded. If setup2 is null, no response
			// exists, or it returns false, the table falls back to a TextAsset named by the enum
			// name plus the suffix, e.g. TextCommon with "JPN" gives "TextCommonJPN".
			finished(masterData);
			yield break;
		}
		
		// ファイル名を作成
		string filename = masterData.ToString() + suffix;

		// 仕事をセットアップ
		ResourceWrapper ret = ResourceManager.LoadAssetAsync<TextAsset>(filename);

		// 終わるまで待つ
		yield return new WaitUntil(() => { return ret.IsDone; });
	
		// テキストを取得
		TextAsset textAsset = ret.GetAsset<TextAsset>();

		// DB構築
		setup(textAsset.text);

		// Called on both paths; in CoSetupMasterData this marks the table done in hasSetupList,
		// which releases tables whose WaitUntil depends on it.
		finished(masterData);
	}

	//-------------------------------------------------------------
	public IEnumerator CoSetupBuiltIn(bool force) {
		// No loading happens between these flag writes, so once no other call is running the
		// routine finishes in the same frame.
		while(isBuiltInAssetLoading) { yield return null; }
		if(this.isBuiltInAssetReady && force == false) { yield break; }

		this.isBuiltInAssetLoading = true;
		this.isBuiltInAssetReady = false;

		Utils.CheckCoroutineReturnTimingSetup();

		this.isBuiltInAssetLoading = false;
		this.isBuiltInAssetReady = true;
	}

	/// <summary>
	/// Resets master and player readiness and closes the setup gate, so the next CoSetupMasterData
	/// rebuilds everything and, in TitleScene, waits again for IsReadyToSetupMaster. The text table
	/// and built-in flags are left as they are, so the text table is not reloaded.
	/// </summary>
	public void OnLogout() {
		this.isMasterDataLoading = false;
		this.isMasterDataReady = false;
		this.isPlayerDataReady = false;
		IsReadyToSetupMaster = false;
		StoryCardDatabase.ResetMissionProgress(false);
		AppClient.ReqWebApiDate = AppClient.ReqWebApiDateState.None;
	}
	//-------------------------------------------------------------
	public IEnumerator CoSetupTextTable(bool force = false) {
		// Guarded like CoSetupBuiltIn: it waits out a running call, then skips the work if already
		// ready unless force is set.
		while(isTextTableLoading) { yield return null; }
		if(this.isTextTableReady && force == false) { yield break; }

		this.isTextTableLoading = true;
		this.isTextTableReady = false;

		Utils.CheckCoroutineReturnTimingSetup();

		// テキストを構築
		TextDatabase db = new TextDatabase();

		{
			// Loaded through LoadAssetAsync, so once asset bundles are ready a bundled
			// "TextBuiltInJPN" takes priority over the Resources copy.
			ResourceWrapper builtInTextResWrapper = LoadAssetAsync<TextAsset>("TextBuiltIn" + LangSuffix);
			yield return new WaitUntil(() => { return builtInTextResWrapper.IsDone; });

			TextAsset textAsset = builtInTextResWrapper.GetAsset<TextAsset>();
			db.SetupBuiltIn(textAsset.text);
		}

		// The new database is assigned only after it is fully built, so TextDatabase keeps
		// returning the previous one, or null, until this point.
		this.textDatabase = db;
		this.isTextTableLoading = false;
		this.isTextTableReady = true;
	}

	public IEnumerator CoUpdateTextTable() {
		// Every row uses the constructor without setup2, so these tables always come from files.
		// Their delegates write into this.textDatabase and this.characterDatabase, which must
		// already be set. CoSetupMasterData calls this only after publishing the new databases.
		MasterDataSetupInfo[] setupTable = {
			new MasterDataSetupInfo(
				MasterData.TextCommon
				, LangSuffix
				, delegate(object data) { this.textDatabase.SetupCommon(data as string); }
			),
		
			// キャラ用
			new MasterDataSetupInfo(
				MasterData.CharaTalkPattern
				, string.Empty
				, delegate (object data) { this.characterDatabase.SetupTalkPattern(data as string); }
			),
			new MasterDataSetupInfo(
				MasterData.CharaBondsTalk
				, string.Empty
				, delegate (object data) { this.characterDatabase.SetupBondsTalk(data as string); }
			),
			new MasterDataSetupInfo(
				MasterData.CharacterBattleTalk
				, string.Empty
				, delegate (object data) { this.characterDatabase.SetupBattleTalk(data as string); }
			),
			new MasterDataSetupInfo(
				MasterData.EnemyBattleTalk
				, string.Empty
				, delegate (object data) { this.characterDatabase.SetupEnemyBattleTalk(data as string); }
			),
		};
		List<Coroutine> coSetup = new List<Coroutine>();
		for(int i=0; i < setupTable.Length; ++i) {
			MasterDataSetupInfo info = setupTable[i];
			// All rows start at once and run side by side; the empty finished callback means no
			// dependency flags are tracked here.
			coSetup.Add(StartCoroutine(
				this.SetupMasterDataAsync(info.Master, info.Suffix, info.Setup, info.Setup2, delegate (MasterData master) { })
			));
		}

		// 終わるまで待つ
		int len = coSetup.Count;
		// Yielding each coroutine in turn returns only after every one of them has completed,
		// whatever order they end in.
		for(int i = 0; i < len; ++i) {
			yield return coSetup[i];
		}
	}

	public IEnumerator CoSetupMasterData(bool force = false) {
		while(isMasterDataLoading) { yield return null; }
		if(this.isMasterDataReady && force == false) { yield break; }

		this.isMasterDataLoading = true;
		this.isMasterDataReady = false;
		// Player data is marked not ready because it is reloaded at the end of this routine,
		// outside the title scene.
		this.isPlayerDataReady = false;

		Utils.CheckCoroutineReturnTimingSetup();

		// データベース用

		yield return new WaitUntil(() => {
			// This only waits for the text table and never starts it; CoSetupTextTable has to be
			// run elsewhere or this routine stalls here.
			return isTextTableReady;
		});


		// The old databases are dropped before the network wait, so for the whole rebuild the
		// static accessors return null.
		this.playerData = null;
		this.characterDatabase = null;
		this.shapeDatabase = null;
		this.battleDatabase = null;
		this.storycardDatabase = null;
		this.challengeDatabase = null;
		this.itemDatabase = null;
		this.productDatabase = null;
		this.gachaDatabase = null;
		this.rewardDatabase = null;
		this.mansionDatabase = null;
		this.globalDatabase = null;

		// データベース用 Masterデータはここにセットアップ
		PlayerData playerData = new PlayerData();
		CharacterDatabase characterDatabase = new CharacterDatabase();
		PlayerDatabase playerDatabase = new PlayerDatabase();
		ShapeDatabase shapeDatabase = new ShapeDatabase();
		BattleDatabase battleDatabase = new BattleDatabase();
		StoryCardDatabase storycardDatabase = new StoryCardDatabase();
		ChallengeDatabase challengeDatabase = new ChallengeDatabase();
		ItemDatabase itemDatabase = new ItemDatabase();
		ProductDatabase productDatabase = new ProductDatabase();
		GachaDatabase gachaDatabase = new GachaDatabase();
		RewardDatabase rewardDatabase = new RewardDatabase();
		MansionDatabase mansionDatabase = new MansionDatabase();

		GlobalDatabase globalDatabase = new GlobalDatabase();


		// One done-flag per MasterData value, indexed by its ordinal. Values with no row in
		// setupTable never become true, so no WaitUntil may depend on them.
		int numMasterData = Utils.EnumLength<MasterData>();
		bool[] hasSetupList = new bool[numMasterData];

		// 予めキャッシュを反映させておく
		AssetBundleManager.LoadFromCache();

		// ここで通信待ち
		IsReadyToSetupMaster = SceneManager.GetActiveScene().name != "TitleScene" || force;
		// In TitleScene without force this spins each frame until other code sets the gate;
		// elsewhere, or when forced, the gate was just set true and the loop is skipped.
		while(IsReadyToSetupMaster == false) {
			yield return null;
		}

		// マスタデータのAPI叩く
		WebApiManager.ApiMaster webApiMaster = null;
		// Retries without limit: each failed call drops the request, clears the URL and waits one
		// frame before trying again, so this loop ends only on an OK status.
		while (webApiMaster == null) {
            webApiMaster = WebApiManager.StartApiMaster();
            yield return new WaitUntil(() => { return webApiMaster.IsDone; });

			// Cleared on every attempt so a failed call cannot leave the previous attempt's
			// version behind.
			this.assetbundleVersion = string.Empty;

            if (webApiMaster.StatusCode != WebApiStatus.OK) {
				webApiMaster = null;
				this.assetbundleUrl = string.Empty;
				yield return null;
            } else {
				// Stored for SetupMasterDataAsync, where each table's setup2 reads it first.
				this.masterResponse = webApiMaster.ResponseData;
				this.assetbundleUrl = this.masterResponse.base_url_assetbundle;
				this.assetbundleVersion = this.masterResponse.asset_bundle_version;
            }
        }

		// アセットバンドルを設定
		string subUrl;
		// With no version the path is "AssetBundles/<platform>/"; with version "abc" it becomes
		// "AssetBundles/abc/<platform>/".
		if (string.IsNullOrEmpty(assetbundleVersion))
		{
			subUrl = string.Format("AssetBundles/{0}/", AssetBundleManager.PlatformFolderForAssetBundles);
		}
		else
		{
			subUrl = string.Format("AssetBundles/{0}/{1}/", assetbundleVersion, AssetBundleManager.PlatformFolderForAssetBundles);
		}
		AssetBundleManager.SetURL(this.assetbundleUrl, subUrl, 1);

		// セットアップテーブル
		// Response2を参照して構築する場合は、残りのデータはすべて、
		// Responseが構築された後でないとセットアップできないためWaitUntilを挟む
		// 一応、Response2が不正だった場合のことも考慮し、Response1=アセットバンドルからのセットアップ情報も必ず渡す
		MasterDataSetupInfo[] setupTable = {
			// キャラ用
			new MasterDataSetupInfo(
				MasterData.CharacterDatabase
				, string.Empty
				, new Action<object>(
					delegate(object data) { characterDatabase.SetupUnit(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					// 通信用
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupUnit(data); }
				)
				, new WaitUntil(delegate () {
					// The unit table is built only after the exp, skill set, leader skill and
					// skill exp tables have finished, because this gate polls their done-flags.
					return hasSetupList[(int)MasterData.CharaExpTable]
						&& hasSetupList[(int)MasterData.SkillSetDatabase]
						&& hasSetupList[(int)MasterData.LeaderSkillSetDatabase]
						&& hasSetupList[(int)MasterData.SkillExpTable]
						;
				})
			),
			new MasterDataSetupInfo(
				MasterData.CharaNameTable
				, string.Empty
				, new Action<object>(
					delegate(object data) { characterDatabase.SetupName(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupName(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.CharaAttrTable
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupAttr(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupAttr(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.CharaExpTable
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupExp(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupExp(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.SkillSetDatabase
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupSkills(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupSkills(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.LeaderSkillSetDatabase
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupLeaderSkills(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupLeaderSkills(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.SkillExpTable
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupSkillExp(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupSkillExp(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.PieceTypeDatabase
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupPieces(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupPieces(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.EnemyDatabase
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupEnemy(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupEnemy(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.EnemyLvToHPTable
				, string.Empty
				, new Action<object>(
					delegate (object data) { characterDatabase.SetupEnemyHP(data as string); }
				)
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return characterDatabase.SetupEnemyHP(data); }
				)
			),

			// 形状用
			new MasterDataSetupInfo(
				MasterData.ShapeDatabase
				, string.Empty
				, delegate(object data) { shapeDatabase.SetupList(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return shapeDatabase.SetupList(data); }
				)
			),

			// バトル用
			new MasterDataSetupInfo(
				MasterData.ScoreCoefficients
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.ScoreMatchNumBonusTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.ScoreSameSizeBonusTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.ScoreSizeBonusTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.CoinChainTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.CoinShapeBonusTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, "ShapeCoinBonus"); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.ComboBonusTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, "ComboBonusTable"); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.OverKillTimeTable
				, string.Empty
				, delegate (object data) { battleDatabase.SetupScore(data as string, string.Empty); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return battleDatabase.SetupScore(data); }
				)
			),

			// カード＋ミッション用
			new MasterDataSetupInfo(
				MasterData.MissionDatabase
				, string.Empty
				, delegate(object data) { storycardDatabase.SetupMission(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return storycardDatabase.SetupMission(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.StoryCardDatabase
				, string.Empty
				, delegate(object data) { storycardDatabase.SetupStoryCard(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return storycardDatabase.SetupStoryCard(data); }
				)
				, new WaitUntil(delegate () { return hasSetupList[(int)MasterData.MissionDatabase]; })
			),

			// アイテム用
			new MasterDataSetupInfo(
				MasterData.ItemDatabase
				, string.Empty
				, delegate(object data) { itemDatabase.SetupItems(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return itemDatabase.SetupItems(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.TicketDatabase
				, string.Empty
				, delegate(object data) { itemDatabase.SetupTicket(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return itemDatabase.SetupTicket(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.ProductDatabase
				, string.Empty
				, delegate(object data) { productDatabase.SetupProduct(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return productDatabase.SetupProduct(data); }
				)
			),
			new MasterDataSetupInfo(
				MasterData.RewardDatabase
				, string.Empty
				, delegate(object data) { rewardDatabase.SetupReward(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return rewardDatabase.SetupReward(data); }
				)
			),
		
			// 屋敷用
			new MasterDataSetupInfo(
				MasterData.MansionExpTable
				, string.Empty
				, delegate (object data) { mansionDatabase.SetupExp(data as string); }
				, new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return mansionDatabase.SetupExp(data); }
				)
			),

            // 全体設定
            new MasterDataSetupInfo(
                MasterData.GlobalSettings
				, string.Empty
                , delegate(object data) { globalDatabase.SetupList(data as string); }
                , new Func<WebApiManager.ApiMaster.Response, bool>(
					delegate (WebApiManager.ApiMaster.Response data) { return globalDatabase.SetupList(data); }
				)
            ),
		};

		// Shared by every row; setting a table's flag releases the gates above, e.g.
		// StoryCardDatabase starts only once MissionDatabase is marked.
		Action<MasterData> finishCallback = delegate (MasterData master) {
			hasSetupList[(int)master] = true;
		};
		
		List<Coroutine> coSetup = new List<Coroutine>();

		// Every row's coroutine starts in this same frame; rows without a gate begin loading at
		// once, and gated rows wait inside SetupMasterDataAsync.
		for(int i=0; i < setupTable.Length; ++i) {
			MasterDataSetupInfo info = setupTable[i];
			coSetup.Add(StartCoroutine(
				this.SetupMasterDataAsync(info.Master, info.Suffix, info.Setup, info.Setup2, finishCallback, info.WaitUntil)
			));
		}
		int len = coSetup.Count;
		// Waiting on each in list order still returns only after all have finished, so the publish
		// below sees fully built databases.
		for(int i = 0; i < len; ++i) {
			yield return coSetup[i];
		}

		// The locals are published together. challengeDatabase and gachaDatabase are published as
		// newly constructed objects that no row in setupTable fills.
		this.playerData = playerData;
		this.characterDatabase = characterDatabase;
		this.shapeDatabase = shapeDatabase;
		this.battleDatabase = battleDatabase;
		this.storycardDatabase = storycardDatabase;
		this.challengeDatabase = challengeDatabase;
		this.itemDatabase = itemDatabase;
		this.productDatabase = productDatabase;
		this.gachaDatabase = gachaDatabase;
		this.rewardDatabase = rewardDatabase;
		this.mansionDatabase = mansionDatabase;
		this.globalDatabase = globalDatabase;

		// テキスト用
		yield return StartCoroutine(CoUpdateTextTable());

		// Ready is set only after the talk and text tables have been loaded into the newly
		// published databases.
		this.isMasterDataLoading = false;
		this.isMasterDataReady = true;

		CharacterDatabase.AssignSkills();//カード取得画面とかでスキルを表示することがあるのでとりあえず最初に設定しておく

		// タイトルでは行わない
		if (SceneManager.GetActiveScene().name != "TitleScene") {
			// Player data is loaded only outside TitleScene, so isPlayerDataReady stays false
			// there after this routine.
			yield return CoSetupPlayerData();
		}
		Utils.CheckCoroutineReturnTiming();
	}

	public IEnumerator CoSetupPlayerData() {
		// Local user data is loaded first with no server data, so the stored Uuid can be read
		// before any API call.
		AppClient.LoadUserData(null);

		if(string.IsNullOrEmpty(AppClient.AppOptions.Uuid) == false) {
			// Authentication runs only when a Uuid is stored; without one, the player call below
			// depends on WebApiManager.IsAuthorized alone.
			WebApiManager.ApiBase webApi = WebApiManager.StartApiAuth();
			yield return new WaitUntil(() => { return webApi.IsDone; });
		}

        // UUID登録後に、プレイヤー情報を取得していれば行き渡る
        if (WebApiManager.IsAuthorized) {
			WebApiManager.ApiPlayer webApiPlayer = WebApiManager.StartApiPlayer();
			yield return new WaitUntil(() => { return webApiPlayer.IsDone; });
			if(webApiPlayer.StatusCode == WebApiStatus.OK) {
				AppClient.LoadUserData(webApiPlayer.ResponseData);
				// On a successful player fetch, the date request state moves from None to Start; a
				// state other than None is left unchanged.
				if(AppClient.ReqWebApiDate == AppClient.ReqWebApiDateState.None) {
					AppClient.ReqWebApiDate = AppClient.ReqWebApiDateState.Start;
				}
			}
		}
        // Runs whether or not the API calls succeeded, copying whatever AppClient holds into the
        // databases.
        UpdateUserData();

        this.isPlayerDataReady = true;
	}

	public static void UpdateUserData() {
        // Reads through the static accessors, so master data must already be published; during a
        // rebuild these return null.
        AppClient.LoadPlayerData(PlayerData);
		AppClient.LoadCharacterData(CharacterDatabase);
       
        // ミッション
        StoryCardDatabase.SetupMissions();
    }

    /// <summary>
    /// Registered with AssetBundleManager in Start. It shows the built-in "ConnectionError" text
    /// followed by the error, and finishes only when the dialog closes. The text lookup needs the
    /// text table to be set up.
    /// </summary>
    IEnumerator OnWebRequestError(string error) {
        string desc = TextDatabase.GetBuiltInText("ConnectionError") + "\n\n" + error;
        UI.DialogInfo dialogInfo = new UI.DialogInfo(desc);
        AppClient.Instance.OpenDialog(dialogInfo, -20f);
        yield return new WaitUntil(() => !AppClient.Instance.IsDialogActive);
    }

	//-------------------------------------------------------------
	private class MasterDataSetupInfo {
		/// <summary>
		/// Its enum name plus Suffix forms the fallback file name.
		/// </summary>
		public MasterData Master;
		public string Suffix;
		public Action<object> Setup;
		/// <summary>
		/// Builds the table from the stored API response and returns whether it succeeded; it stays
		/// null for rows made with the second constructor.
		/// </summary>
		public Func<WebApiManager.ApiMaster.Response, bool> Setup2;
		public WaitUntil WaitUntil;

		public MasterDataSetupInfo(MasterData master, string suffix, Action<object> setup, Func<WebApiManager.ApiMaster.Response, bool> setup2, WaitUntil waitUntil = null) {
			Master = master;
			Suffix = suffix;
			Setup = setup;
			Setup2 = setup2;
			WaitUntil = waitUntil;
		}

		/// <summary>
		/// Leaves Setup2 null, so SetupMasterDataAsync always loads these rows from their file.
		/// </summary>
		public MasterDataSetupInfo(MasterData master, string suffix, Action<object> setup, WaitUntil waitUntil = null) {
			Master = master;
			Suffix = suffix;
			Setup = setup;
			WaitUntil = waitUntil;
		}
	}

	//-------------------------------------------------------------
	public enum MasterData {
		/// <summary>
		/// Names double as file names via ToString, and ordinals index hasSetupList, so renaming a
		/// value changes the file it loads and adding values resizes the flag array.
		/// </summary>
		CharacterDatabase,
		CharaNameTable,
		CharaAttrTable,
		CharaExpTable,
		CharaTalkPattern,
		CharaBondsTalk,
		CharacterBattleTalk,
		EnemyBattleTalk,
		SkillSetDatabase,
		LeaderSkillSetDatabase,
		SkillExpTable,
		PieceTypeDatabase,
		EnemyDatabase,
		EnemyLvToHPTable,
		ScoreCoefficients,
		ScoreMatchNumBonusTable,
		ScoreSameSizeBonusTable,
		ScoreSizeBonusTable,
		CoinChainTable,
		CoinShapeBonusTable,
		ComboBonusTable,
		OverKillTimeTable,
		ShapeDatabase,
		MissionDatabase,
		StoryCardDatabase,
		ChallengeDatabase,
		ChallengeEvent,
		ItemDatabase,
		TicketDatabase,
		ProductDatabase,
		GachaDatabase,
		PrizeDatabase,
		RewardDatabase,
		MansionExpTable,
		TextCommon,
        GlobalSettings,
	}

	/// <summary>
	/// Each accessor reads the singleton instance; during CoSetupMasterData it returns null until
	/// the new databases are published.
	/// </summary>
	public static PlayerData PlayerData { get { return Instance.playerData; } }
	public static CharacterDatabase CharacterDatabase { get { return Instance.characterDatabase; } }
	public static StoryCardDatabase StoryCardDatabase { get { return Instance.storycardDatabase; } }
	public static ChallengeDatabase ChallengeDatabase { get { return Instance.challengeDatabase; } }
	public static ItemDatabase ItemDatabase { get { return Instance.itemDatabase; } }
	public static ProductDatabase ProductDatabase { get { return Instance.productDatabase; } }
	public static GachaDatabase GachaDatabase { get { return Instance.gachaDatabase; } }
	public static RewardDatabase RewardDatabase { get { return Instance.rewardDatabase; } }
	public static MansionDatabase MansionDatabase { get { return Instance.mansionDatabase; } }
	public static TextDatabase TextDatabase { get { return Instance.textDatabase; } }
	public static ShapeDatabase ShapeDatabase { get { return Instance.shapeDatabase; } }
	public static BattleDatabase BattleDatabase { get { return Instance.battleDatabase; } }
	public static GlobalDatabase GlobalDatabase { get { return Instance.globalDatabase; } }

	#region PerformanceCheck
	/// <summary>
	/// The scene timer is the common base: the major, minor and etc end calls measure elapsed time
	/// both from their own start and from the last StartSceneTimer.
	/// </summary>
	private static DateTime sceneTimer;
	private static DateTime majorTimer;
	private static string majorName;
	private static DateTime minorTimer;
	private static DateTime etcTimer;

	public static void StartMajorTimer(string text) {
		majorName = text;
		majorTimer = System.DateTime.Now;
	}

	/// <summary>
	/// Measures the seconds since StartMajorTimer and since StartSceneTimer, and reads the current
	/// scene name when a scene base exists.
	/// </summary>
	public static void EndMajorTimer() {
		System.DateTime endTimer = System.DateTime.Now;
		double currentTime = (endTimer - majorTimer).TotalSeconds;

		string sceneName = string.Empty;
		double fromSceneChange = (endTimer - sceneTimer).TotalSeconds;
		if(Engine.SceneBase != null) {
			sceneName = Engine.SceneBase.SceneName;
		}
	}

	public static void StartMinorTimer() {
		minorTimer = System.DateTime.Now;
	}

	/// <summary>
	/// Uses the minor start time and the scene start time; text is taken but not read here.
	/// </summary>
	public static void EndMinorTimer(string text) {
		System.DateTime endTimer = System.DateTime.Now;
		double currentTime = (endTimer - minorTimer).TotalSeconds;

		double fromSceneChange = (endTimer - sceneTimer).TotalSeconds;
	}

	public static void StartSceneTimer() {
		sceneTimer = System.DateTime.Now;
	}

	/// <summary>
	/// Measures from the last StartSceneTimer call, which is also the base that the other end calls
	/// measure from.
	/// </summary>
	public static void EndSceneTimer() {
		System.DateTime endTimer = System.DateTime.Now;
		double currentTime = (endTimer - sceneTimer).TotalSeconds;

		string sceneName = string.Empty;
		if(Engine.SceneBase != null) {
			sceneName = Engine.SceneBase.SceneName;
		}
	}

	public static void StartEtcTimer() {
		etcTimer = System.DateTime.Now;
	}

	/// <summary>
	/// Like EndMinorTimer, but measures from StartEtcTimer, so the etc and minor intervals can
	/// overlap independently.
	/// </summary>
	public static void EndEtcTimer(string text) {
		System.DateTime endTimer = System.DateTime.Now;
		double currentTime = (endTimer - etcTimer).TotalSeconds;

		double fromSceneChange = (endTimer - sceneTimer).TotalSeconds;
	}
	#endregion
}
