/*
 * Manages one room of the mansion scene: it loads the owner and guest character models plus the
 * room's wallpaper, furniture and special items through MansionScene, and tracks which item ids
 * are placed. SetupModels records the starting owner and guest, waits for master and item data,
 * and runs setupModels before setting IsReady. The change and restore coroutines tear down and
 * rebuild characters and furniture. orgItems, curItems and orgOwner hold the last saved state, so
 * IsFurnitureChanged and IsOwnerChanged can compare against it before SaveFurnitures or SaveOwner
 * write through AppClient and WebApiManager. Update drives idle walking and random actions through
 * coAction, which ActivateComponents, OnEnable and OnDisable pause and resume.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace Mansion3d
{
	// 屋敷１部屋データ
	public class MansionRoom : MonoBehaviour
	{
		public Transform[] trs = null;
		/// <summary>
		/// Owner and Guest read slots 0 and 1, while loadModel writes the slot given by
		/// E_TRANS.OWNER or E_TRANS.GUEST, so the two indexings have to agree for Owner and Guest
		/// to see the loaded models.
		/// </summary>
		public Character[] chr = null;		// 0:オーナー、1:ゲスト

		public bool IsLock { get { return state == RoomState.Lock; } }
		public bool IsUnlock { get { return state == RoomState.Unlock; } }
		public bool IsReady { get; private set; }

		/// <summary>
		/// Cooldown in seconds after an action. setAction sets it to 2–3 and Update counts it down
		/// to 0; a random action can only start while it is 0.
		/// </summary>
		float wait;

        private Renderer roomRenderer;
        /// <summary>
        /// Behaviours that were enabled when ActivateComponents(false) ran.
        /// ActivateComponents(true) re-enables exactly these.
        /// </summary>
        private Behaviour[] components;
        private MansionScene mansionScene;
        private GameObject rootObj;         // Room1、Room2・・・

		public int Id { get; set; }
		public RoomState state;
		/// <summary>
		/// One indicator object per RoomState, indexed by the enum value. It is allocated in Start
		/// with four slots, one for each state.
		/// </summary>
		private GameObject[] stateObj;

		// オーナー関連
		public ulong OwnerId { get; set; }
		/// <summary>
		/// Owner id captured when setup begins and updated by SaveOwner. IsOwnerChanged and
		/// RestoreOwner compare against it.
		/// </summary>
		private ulong orgOwner;
		public Character Owner { get { return chr[0]; } }

		// ゲスト関連
		public ulong GuestId { get; set; }
		private ulong orgGuest;
		public Character Guest { get { return chr[1]; } }

		// オーナー管理のルーム情報
		public ulong OrgOwnerId { get { return orgOwner; } }

		// 家具管理用クラス
		public class ObjInfo
		{
			public int id;			// ITEM_ID
			public GameObject obj;
			public ObjInfo( int id, GameObject obj )
			{
				this.id = id;
				this.obj = obj;
			}
		}
		public List<ObjInfo> furnitureList { get; private set; }
		/// <summary>
		/// orgItems holds the item ids of the last loaded or saved layout. curItems holds the ids
		/// currently placed and is kept in step with furnitureList.
		/// </summary>
		private List<int> orgItems;
		private List<int> curItems;

		// 状態
		public enum RoomState
		{
			None,
			Lock,
			Unlock,
			Event
		}

		// アクションコルーチン
		private System.Collections.IEnumerator coAction;
		// 状態遷移
		public bool IsAction { get; private set; }
		private int stateQueue;
		public bool IsCutIn { get; private set; }
		public bool IsAutoActivate { get; set; }
		private UI.Home.UITutorial tutorial;

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            // 家具管理
            furnitureList = new List<ObjInfo>();
        }

        /// <summary>
        /// 開始
        /// </summary>
        /// <returns></returns>
        private IEnumerator Start()
        {
            roomRenderer = GetComponentInChildren<Renderer>();
			// Start finishes only after this wait spans frames, so stateObj can still be null when
			// other calls arrive; CoSetState waits for it.
			yield return new WaitUntil( () => ResourceManager.IsMasterDataReady && ResourceManager.ItemDatabase.IsItemReady ); 
            roomRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

            state = RoomState.None;
			stateObj = new GameObject[4];

			IsAutoActivate = true;
			IsActiveComponents = true;
			tutorial = HomeScene.Instance.Tutorial;
		}

		// 初期セットアップ処理
		public void SetupModels( MansionScene scene )
		{
			mansionScene = scene;
			// The parent object is what IsActive, SetActive and ActivateComponents act on.
			rootObj = transform.parent.gameObject;
			StartCoroutine( setupModels_() );
		}

        private IEnumerator setupModels_()
        {
            // Snapshot taken before loading, so RestoreOwner returns to the ids held when setup
            // began.
            orgOwner = OwnerId;
            orgGuest = GuestId;

            yield return new WaitUntil( () => ResourceManager.IsMasterDataReady && ResourceManager.ItemDatabase.IsItemReady );

            yield return setupModels();

            IsReady = true;
        }

		private IEnumerator setupModels()
		{
			orgItems = new List<int>();
			curItems = new List<int>();
			// With no owner the room gets only the blank wallpaper. With an owner, its stored
			// items are used, and the blank wallpaper is added when the data is missing, empty or
			// holds no wallpaper, so orgItems always carries a wallpaper entry.
			if( OwnerId == 0 ){
				orgItems.Add( ItemId.BLANK_ROOM_WALLPAPER );		// デフォルト（デフォルト・無地壁紙）
			}else {
				CharacterItem charaItem = AppClient.GetCharacterItem( OwnerId );
				if( charaItem != null ){
					if( charaItem.Items.Length > 0 ){
						orgItems.AddRange( charaItem.Items );
						// 壁紙無ければ最初の壁が無地壁紙扱い
						if( orgItems.FindIndex( c => ResourceManager.ItemDatabase.GetCategory(c) == ItemCategory.Wallpaper ) < 0 ){
							orgItems.Add( ItemId.BLANK_ROOM_WALLPAPER );
						}
					}else{
						orgItems.Add( ItemId.BLANK_ROOM_WALLPAPER );
					}
				}else{
					orgItems.Add( ItemId.BLANK_ROOM_WALLPAPER );
				}
			}

            List<Coroutine> coLoad = new List<Coroutine>();
			int len = orgItems.Count;
			for( int i=0; i<len; i++ ){
				coLoad.Add( StartCoroutine( ChangeFurniture( orgItems[i] ) ) );
			}
			// A guest is only loaded when there is an owner.
			if( OwnerId > 0 ){
				coLoad.Add( StartCoroutine( loadModel( OwnerId ) ) );
				if( GuestId > 0 ){
					coLoad.Add( StartCoroutine( loadModel( GuestId ) ) );
				}
			}

			// 全員完了を待つ
			len = coLoad.Count;
			// Yielding on each Coroutine in turn waits until all loads are done, whatever order
			// they finish in.
			for( int i=0; i<len; i++ ){
				yield return coLoad[i];
			}
		}

		// キャラクターのみ入れ替え
		public IEnumerator ChangeCharacter( ulong unit_id, ulong guest_id )
		{
			// Passing the current owner id clears the owner. For example, with OwnerId 5, unit_id
			// 5 gives 0 and unit_id 7 gives 7. With an owner of 0 no guest model is loaded.
			OwnerId = (unit_id != OwnerId)? unit_id: 0;		// 同じ物が来たら解除
			GuestId = guest_id;

			// アクション終了
			if( coAction != null ){
				// Stops the running action before the characters it drives are destroyed below.
				StopCoroutine( coAction );
				coAction = null;
			}
			if( IsAction ) IsAction = false;

			destroyCharacters();

            List<Coroutine> coLoad = new List<Coroutine>();
			if( OwnerId > 0 ){
				coLoad.Add( StartCoroutine( loadModel( OwnerId ) ) );
				if( GuestId > 0 ){
					coLoad.Add( StartCoroutine( loadModel( GuestId ) ) );
				}
			}

			// 全員完了を待つ
			int len = coLoad.Count;
			for( int i=0; i<len; i++ ){
				yield return coLoad[i];
			}
		}

		// キャラクター削除
		private void destroyCharacters()
		{
			for( int i=0; i<chr.Length; i++ ){
				if( chr[i] != null ){
					Destroy( chr[i].gameObject );
					chr[i] = null;
				}
			}
		}

		// オーナー指定でのロード
		public IEnumerator ChangeOwner( ulong unit_id, ulong guest_id=0, bool save=true, System.Action callback=null )
		{
			// アクション終了
			StopAllCoroutines();
			coAction = null;
			if( IsAction ) IsAction = false;

			destroyCharacters();

			// 家具削除
			yield return ResetFurnitures();

			// オーナー、ゲスト
			OwnerId = (unit_id != OwnerId)? unit_id: 0;		// 同じ物が来たら解除
			GuestId = guest_id;

			// 家具反映
			yield return setupModels();

			// Saving writes the new owner for this room id and drops the state indicator.
			if( save ){
				AppClient.SaveCharacterRoom( Id, OwnerId );
                SetState(RoomState.None);
			}

			if( callback != null ) callback();
		}

		// ゲスト指定でのロード（会話中に１体しかいない状態を正常化する用途）
		public IEnumerator ChangeGuest( ulong unit_id, System.Action callback=null )
		{
			// アクション終了
			StopAllCoroutines();
			coAction = null;
			if( IsAction ) IsAction = false;

			// ゲストのみ変更する
			GuestId = unit_id;

			yield return loadModel( GuestId );

			// オーナーいるなら停止
			if( Owner != null ){
				// Once the guest model has loaded, the owner is reset from whatever it was doing.
				Owner.Reset();
			}
		}

        // 家具変更
        public IEnumerator ChangeFurniture( int id, bool reset=false )
        {
			// With reset, every placed item is cleared first, so only the given id is placed
			// afterward.
			if( reset ){
				yield return ResetFurnitures();
				curItems.Clear();
			}
            ItemInfo data = ResourceManager.ItemDatabase.GetInfo(id);
			if( data == null ) yield break;
			// Wallpaper toggles: choosing the one already placed reverts to the blank wallpaper,
			// and any other wallpaper replaces the current one through updateFurnitureList.
			if( data.IsWallpaper ){
				// 壁紙
				// 現在リストから検索（見付かったら解除）
				ObjInfo info = furnitureList.Find( c => c.id == id );
				if( info != null ) yield return changeWallpaper( ItemId.BLANK_ROOM_WALLPAPER );
				else yield return changeWallpaper( data.Id );
			}else {
				// 現在リストから検索（見付かったら解除）
				ObjInfo info = furnitureList.Find( c => c.id == id );
				// Other items toggle too. An id already placed is destroyed and removed from both
				// lists; otherwise it is loaded and instantiated.
				if( info != null ){
					Destroy( info.obj );
					furnitureList.RemoveAll( c => c.id == id );
					curItems.RemoveAll( c => c == id );
				}else {
					// インスタンス化
					if( data.IsFurniture ) yield return changeFurniture( data.Id );
					else if( data.IsSpecial ) yield return changeSpecial( data.Id );
				}
			}

			yield break;
        }

        // 壁紙変更
        private IEnumerator changeWallpaper( int id )
        {
            // Before SetupModels supplies mansionScene, this does nothing.
            if (mansionScene != null)
            {
				yield return mansionScene.LoadRoomWallpaper( id );
				roomRenderer.material = mansionScene.GetRoomWallpaper( id );
                // The wallpaper entry has no object, because the material lives on the room
                // renderer.
                updateFurnitureList( id, null );
			}
		}

        // 家具変更
        private IEnumerator changeFurniture( int id )
        {
            if (mansionScene != null)
            {
				yield return mansionScene.LoadRoomFurniture( id );
                GameObject obj = Instantiate( mansionScene.GetRoomFurniture(id), transform, false );
                Renderer renderer = obj.GetComponent<Renderer>();
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                renderer.receiveShadows = false;
                updateFurnitureList( id, obj );
            }
        }

        // スペシャル変更
        private IEnumerator changeSpecial( int id )
        {
            if( mansionScene != null ){
				yield return mansionScene.LoadRoomSpecial( id );
                // Special items are parented under the SPECIAL anchor rather than the room itself.
                GameObject obj = Instantiate( mansionScene.GetRoomSpecial(id), trs[(int)E_TRANS.SPECIAL], false );
                updateFurnitureList( id, obj );
			}
		}

        // 家具リスト更新
        private void updateFurnitureList( int id, GameObject obj )
        {
			// 削除リスト作成
			List<int> index = new List<int>();
            ItemInfo inf = ResourceManager.ItemDatabase.GetInfo(id);
            // place is a bit mask of the positions the item occupies.
            uint place = inf.Place;
			int len = furnitureList.Count;
			for( int i=0; i<len; i++ ){
                ItemInfo inf2 = ResourceManager.ItemDatabase.GetInfo(furnitureList[i].id);
                if ( inf.IsWallpaper ){
					if( inf2.IsWallpaper ) index.Add( i );
				}else if ( inf.IsFurniture ){
					// Furniture conflicts when the Place masks share a bit. For example, 0x1 and
					// 0x3 overlap, so the old item is evicted, while 0x1 and 0x2 do not. Without
					// overlap, two wall items or two IsFloorS items still evict each other.
					if( inf2.IsFurniture && (place & inf2.Place) != 0x00000000) index.Add( i );
                    else if ( inf.IsWall ){
                        if (inf2.IsWall) index.Add( i );
                    }else if( inf.IsFloorS ){
                        if (inf2.IsFloorS) index.Add( i );
                    }
                }else if( inf.IsSpecial && inf2.IsSpecial ){
					index.Add( i );
				}
			}
			// 削除実施
			len = index.Count;
			// index was built in ascending order, so removing from the end keeps the earlier
			// indices valid.
			for( int i=len-1; i>=0; i-- ){
				int idx = index[i];
                int cid = furnitureList[idx].id;
				Destroy( furnitureList[idx].obj );
				furnitureList.RemoveAt( idx );
				curItems.RemoveAll( c => c == cid );
			}

			// 追加
			furnitureList.Add( new ObjInfo( id, obj ) );
			// Wallpaper ids, including the blank one, are recorded in curItems as well.
			curItems.Add( id );
		}

		// アイテムリスト取得
		public int[] GetFurnitureList()
		{
			// Returns a copy, which includes the blank wallpaper id when it is placed.
			return curItems.ToArray();
		}

		// 家具編集判定保存API
		public void SaveFurnitures()
		{
			// 家具変更あるなら保存
			if( IsFurnitureChanged() ){
				StartCoroutine( saveFurnitures() );
			}
		}

		private IEnumerator saveFurnitures()
		{
			AppClient.SaveCharacterItem( OwnerId, furnitureList );

			// 保存成功後は保存済みと判定
			orgItems = new List<int>( curItems );

			// リモートでも保存
			var webApi = WebApiManager.StartApiRoomItem( OwnerId, curItems.FindAll( c => c != ItemId.BLANK_ROOM_WALLPAPER ).ToArray() );
			yield return new WaitUntil( () => webApi.IsDone );

			if( webApi.StatusCode != WebApiStatus.OK ){
				yield break;
			}
		}

		// 家具編集判定
		public bool IsFurnitureChanged()
		{
			// Order is ignored: orgItems [3,5] and curItems [5,3] count as unchanged, but any size
			// difference counts as a change.
			if( curItems.Count != orgItems.Count ){
				return true;
			}
			int len = curItems.Count;
			for( int i=0; i<len; i++ ){
				if( orgItems.FindIndex( c => c == curItems[i] ) < 0 ){
					return true;
				}
			}
			return false;
		}

		// 家具初期化
		public IEnumerator ResetFurnitures()
		{
			// changeWallpaper registers the blank wallpaper, and the loop below then clears it
			// from furnitureList along with everything else. curItems is left alone here; callers
			// clear or replace it.
			yield return changeWallpaper( ItemId.BLANK_ROOM_WALLPAPER );
			int len = furnitureList.Count;
			for( int i=0; i<len; i++ ){
				Destroy( furnitureList[i].obj );
			}
			furnitureList.Clear();
		}

		// 家具リストア
		public IEnumerator RestoreFurnitures()
		{
			// Reloads from the owner's stored items through setupModels, not from orgItems.
			yield return ResetFurnitures();
			yield return setupModels();
			yield return null;
		}

		// オーナー編集判定保存API
		public void SaveOwner()
		{
			if( IsOwnerChanged() ){
				AppClient.SaveCharacterRoom( Id, OwnerId );
				orgOwner = OwnerId;
			}
		}

		// オーナー編集判定
		public bool IsOwnerChanged()
		{
			return OwnerId != orgOwner;
		}

		// オーナー編集リストア
		public IEnumerator RestoreOwner( bool save=true )
		{
			// Passes save through, so a restore can skip writing the owner.
			yield return ChangeOwner( orgOwner, orgGuest, save );
		}

		public IEnumerator CoSetState( RoomState _state )
		{
			// Waits until SetupModels has set mansionScene and Start has allocated stateObj.
			yield return new WaitUntil( () => mansionScene != null && stateObj != null );
			SetState( _state );
		}
		public void SetState( RoomState _state )
		{
			if( state != _state ){
				// The old state's indicator is destroyed before the state changes, so at most one
				// indicator exists.
				if( stateObj[(int)state] != null ){
					Destroy( stateObj[(int)state] );
					stateObj[(int)state] = null;
				}

				state = _state;

				// A null prefab entry means that state shows no indicator. An instance is raised
				// one unit and doubled in size under the SPECIAL anchor.
				if( mansionScene.roomStatePrefab[(int)state] != null ){
					stateObj[(int)state] = Instantiate( mansionScene.roomStatePrefab[(int)state], trs[(int)E_TRANS.SPECIAL], false );
					stateObj[(int)state].transform.localPosition += new Vector3( 0f, 1f, 0f );
					stateObj[(int)state].transform.localScale *= 2f;
				}
			}
		}

		// アクティブ状態操作
		public bool IsActive
		{
			get { return rootObj.activeSelf; }
		}
		// アクティブ状態操作
		public void SetActive( bool activate )
		{
			rootObj.gameObject.SetActive( activate );
		}
		// アクティブ状態操作（Behaviour制御）
		public bool IsActiveComponents { get; private set; }
		public bool IgnoreActivateControll { get; set; }
		public void ActivateComponents( bool active )
		{
			// This is a no-op before SetupModels sets rootObj, or while external control is
			// flagged.
			if( IgnoreActivateControll || rootObj == null ) return;	// 外部からの明示制御時は常に制御抑止
			if( !active ){
				// On deactivation only the currently enabled Behaviours, including those on
				// inactive children, are recorded. Reactivation therefore leaves alone the ones
				// that were already disabled.
				components = System.Array.FindAll( rootObj.GetComponentsInChildren<Behaviour>(true), (Behaviour com) => com.enabled );
			}
			if( components != null ){
				int len = components.Length;
				for( int i=0; i<len; i ++ ){
					components[i].enabled = active;
				}
			}
			IsActiveComponents = active;

			// アクティブならコルーチン起動/停止
			if( IsActive && coAction != null ){
				if( active ) StartCoroutine( coAction );
				else StopCoroutine( coAction );
			}
		}

		private void Update()
        {
            if( MansionScene.Instance != null && MansionScene.Instance.IsReady )
            {
                // 自発歩行
                if ( Owner != null &&
                     !IsCutIn && tutorial == null && Owner.IsWait && !IsAction )
                {
                    // r runs from 0 to 99. r == 0 (1%) starts a walk when there is no guest. r ==
                    // 1 (1%) starts an action when the owner faces right, the cooldown is 0 and
                    // there is no guest.
                    int r = Random.Range( 0, 100 );
                    if( r == 0 ){
                        if ( Guest == null ){
                            SetWalk();
                        }
                    }else if( r <= 1 && chr[0].IsRight && wait == 0f && !IsAction && Guest == null ){
                        SetAction();
                    }
                }
                // アクションインターバル
                if( wait > 0f ){
                    // Clamped so the wait == 0f test in the action check can match.
                    wait -= Time.deltaTime;
                    if( wait < 0f ) wait = 0f;
                }
            }
        }

        private void SetWalk()
        {
            Owner.SetWalk(Guest);
        }

        // 有効状態
        private void OnEnable()
        {
            // The same IEnumerator is restarted, so a paused action continues from where it
            // stopped.
            if( coAction != null ) StartCoroutine( coAction );
        }

        // 無効状態
        private void OnDisable()
        {
            if( coAction != null ) StopCoroutine( coAction );
        }

        private IEnumerator loadModel( ulong unit_id )
        {
            // The slot is chosen by comparing with OwnerId, so a guest id equal to the owner id
            // would load into the owner slot.
            bool isOwner = (unit_id == OwnerId);

            string modelName;
            string standName;
            if (unit_id != 0)
            {
                modelName = ResourceManager.CharacterDatabase.GetCharaModelName(unit_id);
                UnitInfo unit = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
                if (unit != null && unit.HasStand) standName = ResourceManager.CharacterDatabase.GetStandModelName(unit_id); else standName = null;
            }else{
                modelName = null;
                standName = null;
            }

			// With no model name nothing is loaded and the slot is left as it was.
			if( modelName != null ){
				int tidx = (isOwner)? (int)E_TRANS.OWNER: (int)E_TRANS.GUEST;
				yield return mansionScene.LoadRoomCharacter( modelName );
                GameObject obj = Instantiate( mansionScene.GetRoomCharacter(modelName), trs[tidx], false );
				// ゲストは向きをオーナーに向ける
				if( !isOwner ) obj.transform.localRotation = Quaternion.AngleAxis( 180f, Vector3.up );
				// 管理登録
				chr[tidx] = obj.AddComponent<Character>();
				chr[tidx].Setup( unit_id, isOwner, trs );

				// HasStand ends up true only when the unit has a stand and its prefab resolves.
				if( standName != null ){
					yield return mansionScene.LoadRoomCharacter( standName );
                    GameObject res = mansionScene.GetRoomCharacter(standName);
					if( res != null ){
						chr[tidx].SetStand( res );
						chr[tidx].HasStand = true;
					}else{
						chr[tidx].HasStand = false;
					}
				}else{
					chr[tidx].HasStand = false;
				}
			}
		}

		// アクションセット
		private void SetAction()
		{
			if( !Owner.IsActive() ) return;
			// An existing coAction is reused, so a paused action resumes instead of starting over.
			if( coAction == null ) coAction = setAction();
			StartCoroutine( coAction );
		}

		// アクション
		private IEnumerator setAction()
		{
			IsAction = true;

			Owner.SetAction();
			if( Guest != null && Guest.HasStand ){
				Guest.SetAction();

				// The guest is only waited on when it has a stand and was told to act.
				yield return new WaitUntil( () => !Owner.IsAction && !Guest.IsAction );
			}else{
				yield return new WaitUntil( () => !Owner.IsAction );
			}

			wait = Random.Range( 2f, 3f );
			IsAction = false;
			// Clearing coAction lets the next SetAction create a fresh action.
			coAction = null;

			yield break;
		}

		// キャラのアクティブ状態操作
		public void ActivateCharacter( bool active )
		{
			int len = chr.Length;
			for( int i=0; i<len; i++)
            {
				if( chr[i] != null ) chr[i].Activate( active );
			}
		}

		// カットイン状態
		public void CutIn( bool cutin )
		{
			// While cut-in is set, Update starts no walks or actions.
			IsCutIn = cutin;
		}
	}
}
