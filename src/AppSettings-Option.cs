/*
 * Holds app options such as volume, frame rate, tutorials, floor count and debug overrides, saved
 * encrypted under a .dat name and read back from .dat or .jsen. A load from file fills defaults
 * for missing arrays afterwards, while Fixup(json) gives defaults to fields the stored JSON lacks.
 * A fresh setup takes the UUID from SaveData, saves, then deletes SaveData. Server data only
 * updates the current story card and the floor count.
 */
using System;
using UnityEngine;

public partial class AppSettings
{
	private static string NewUUID
	{
		get {
			// SaveData is loaded before its UUID is read; Setup reads this before setup deletes
			// SaveData.
			SaveData.Load();
			return SaveData.Access.UUID;
		}
	}
	[Serializable]
	public class Option : appSettingBase
	{
		private string file = "AppOptions.json";

		public string Uuid;									// uuid

		public long PublicId;								// プレイヤーID

		public bool AutoSignIn;								// サインイン:true/false

		public float[] Volume;								// 音量設定

		public int[] CurrentStorycard;						// プレイ中のクエスト

		public int[] FloorCount;							// 館の階数

		public long BondsRenewedTicks;						// UnixTimeStamp

		public bool PuzzleEffect;							// 消去演出ON/OFF

		public bool PowerSaving;							// 省電力モード

		public int FrameRate;								// FPS

		public bool ParallaxEffect;							// 視差効果

		public bool StaminaMaxNotify;						// スタミナ上限通知

		public int TutorialStep;							// ゲームチュートリアル
		public SpotTutorial SpotTutorial;					// スポットチュートリアル

		public int DefaultSceneId;							// デフォルト、はじめるシーン

		public bool RippleEffect;							// 波紋の演出

		public bool FpsTicker;

		public int Outline;									// ライン

		public int Paper;									// 紙

		public int TapEfx;									// タップエフェクト

		public string XDebugDate;							// デバッグ日付指定
		public ulong EnemyOverrideID;						// 敵キャラID
		public int EnemyOverrideLevel;						// 敵をレベル
		public bool DebugFreeSkill;							// スキル
		public bool DebugAllowSimpleKill;					// 必勝
		public ulong[] UnitOverrideID;						// 自キャラID
		public int[] UnitOverrideLevel;						// ユニットレベル
		public int[] UnitOverrideSkill;						// スキルレベル

		public ulong GashaOverrideID;						// ガチャID

		public bool IsExist
		{
			get {
				return Exist (file, true);
			}
		}

		public void Save()
		{
			Save( file, true );
		}

		/// <summary>
		/// With reset set, defaults are written under the given uuid and nothing is read from disk.
		/// </summary>
		public void Load(bool reset = false, string uuid = null)
		{
			if( reset ){
				setup( uuid );
				return;
			}

			Load( file, true );

			if( Volume == null ){
				Volume = new float[]{ 1.0f, 1.0f, 1.0f };
			}
			if( CurrentStorycard == null || CurrentStorycard.Length == 0 ){
				CurrentStorycard = new int[] { 1, 0 };
			}
			if( FloorCount == null ){
				FloorCount = new int[] { 1, 1 };
			}
			if( FrameRate == 0 ){
				FrameRate = 60;
			}
			if( SpotTutorial == null ){
				SpotTutorial = new SpotTutorial();
			}
		}

		public void Load(WebApiManager.ApiPlayer.Response response)
		{
			//（プレイ中の）クエスト
			WebApiManager.U_StoryCardSet set = response.u_story_card_set;
			CurrentStorycard = new int[]{ set.story_card_id, set.mission_id };			// [0]クエストID, [1]ミッションID

			// 館
			WebApiManager.U_Room[] room = response.u_room;

			//全8部屋が解放されたら">=8:3, >=16:4"を見る
			int room_count = room.Length;
			// One counter per floor, where room_no/100 - 1 maps room 203 to index 1; FloorCount
			// must already be non-null.
			int[] count = new int[3];

			for( int i=0; i < room_count; i++ ){
				if( room[i].is_release ){
					int index = room[i].room_no / 100 - 1;
					count[index]++;
					if( count[index] >= 8 ){
						//次のフロアを対象にする
						int num = index + 1 + 1;

						//値が大きい場合は更新（個人情報通知の場合は上書きしない）
						if( num > FloorCount[0] ){
							// The eighth released room on floor 1 gives num 2; the value is capped
							// at 3 floors.
							FloorCount[0] = Math.Min( num, 3 );
						}
					}
				}
			}

			//個人情報通知：常に通知の階数に上書き
			FloorCount[1] = FloorCount[0];

			Save();
		}

		protected override void Setup()
		{
			setup(NewUUID);
		}

		private void setup( string uuid )
		{
			Uuid = uuid;

			PublicId = 0;
			AutoSignIn = true;
			Volume = new float[]{ 1.0f, 1.0f, 1.0f };
			CurrentStorycard = new int[]{ 1, 0 };
			FloorCount = new int[]{ 1, 1 };
			PuzzleEffect = true;
			StaminaMaxNotify = true;
			FrameRate = 60;
			TutorialStep = 1;
			SpotTutorial = new SpotTutorial();
			DefaultSceneId = 0;
			RippleEffect = false;
			// Turned on by default only on devices with a gyroscope.
			ParallaxEffect = SystemInfo.supportsGyroscope;
			FpsTicker = false;
			Outline = 0;
			Paper = 0;
			EnemyOverrideID = 0;
			EnemyOverrideLevel = 1;
			DebugFreeSkill = false;
			DebugAllowSimpleKill = false;
			UnitOverrideID = new ulong[ 6 ];
			UnitOverrideLevel = new int[ 6 ];
			UnitOverrideSkill = new int[ 6 ];
			Save();
			SaveData.Delete();
		}

		protected override void Fixup( string json )
		{
			//加速度センサーのON：OFF有無
			if( json.IndexOf( getName(()=>ParallaxEffect) ) < 0 )
			{
				// Runs when the field name never appears in the raw JSON; JsonUtility would
				// otherwise leave the field at its unset value.
				ParallaxEffect = SystemInfo.supportsGyroscope;
			}
			if( json.IndexOf( getName(()=>UnitOverrideID) ) < 0 )
			{
				UnitOverrideID = new ulong[ 6 ];
			}
			if( json.IndexOf( getName(()=>UnitOverrideLevel) ) < 0 )
			{
				UnitOverrideLevel = new int[ 6 ];
			}
			if( json.IndexOf( getName(()=>UnitOverrideSkill) ) < 0 )
			{
				UnitOverrideSkill = new int[ 6 ];
			}
		}

		protected override void Fixup()
		{
			if( string.IsNullOrEmpty(Uuid) ){
				Uuid = NewUUID;
				Save();
				SaveData.Delete();
			}
			// A one-element array holds only the quest id, so mission 0 is appended: {5} becomes
			// {5, 0}.
			if( CurrentStorycard.Length == 1 ){
				CurrentStorycard = new int[]{ CurrentStorycard[0], 0 };	// クエストのみからミッションIDを付与
			}
		}
	}
}
