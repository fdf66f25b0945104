/*
 * Runs the present box window with two pages: page 0 lists presents still waiting to be received
 * and page 1 lists the receipt history. Each page's server list is fetched once into boxList and
 * turned into banner templates under a holder object scaled to zero. Showing a page clones those
 * templates into contentRoot. Receiving, either of all eligible boxes at once or through the
 * public ReceiveBoxList with an optional banner, calls the server, may play a unit cut scene,
 * shows the result dialogs, then drops the received boxes from the cache and rebuilds the banners.
 * The mansion is paused from Start until OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
    public class PresentBoxWindow : MonoBehaviour {
        public  Transform       baseRoot;
        public  Transform       contentRoot;
        public  GameObject      bannerObj;
        public  Button[]        buttons;
        public  Animator[]      tabAnim;
        public  Animator[]      anim;
        public  TextMeshProUGUI warningText;
        public  ScrollRect      scrollRect;
        public  TextMeshProUGUI receiveAllText;
        
        /// <summary>
        /// Caps the banners built per page; with 150 boxes, only the first 100 get banners.
        /// </summary>
        private const int   BANNER_LIMIT = 100;
        /// <summary>
        /// Depth offset passed to every result dialog this window opens.
        /// </summary>
        private const float DIALOG_OZ   = -20.0f;
        
        public bool IsReady{ get; private set; }
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Server lists indexed by page, 0 for the box and 1 for the history. A null entry means
        /// that page has not been fetched yet, which coSetPage uses to fetch on first visit.
        /// </summary>
        private WebApiManager.U_Box[][] boxList;
        /// <summary>
        /// Banner components built from boxList with the same page index; null until a page is
        /// first shown.
        /// </summary>
        private PresentBanner[][]       banners;
        /// <summary>
        /// One holder per page that parents the banner templates. It is scaled to zero so the
        /// templates never show, only their clones in contentRoot.
        /// </summary>
        private GameObject[]            bannerList;
        /// <summary>
        /// Index of the page being shown, read by coSetPage and by the final refresh in
        /// ReceiveBoxList.
        /// </summary>
        private int                     page;
        /// <summary>
        /// Running page-build coroutine, kept so a new setPage can stop it before starting another.
        /// </summary>
        private Coroutine               setPageCo;

	    /// <summary>
	    /// Set to the spawned cut scene; ReceiveBoxList waits until this compares equal to null,
	    /// which Unity reports once the cut scene object has been destroyed.
	    /// </summary>
	    private PresentBoxCutScene presentBoxCutScene;
        
        // ============================================================
        // ! Unity
        // ------------------------------------------------------------
        
        private void Start() {
            // The button index becomes its id in onClicked: 0 closes, 1 and 2 switch pages, 3
            // receives all.
            for( int i=0; i<buttons.Length; ++i ) {
                // Copy of i so each lambda captures its own value instead of the shared loop
                // variable.
                int n = i;
                buttons[i].onClick.AddListener(()=>
                    { this.onClicked( n ); }
                );
            }

            warningText.text     = ResourceManager.TextDatabase.GetCommonText( "PresentBoxWarning"    );
            receiveAllText.text  = ResourceManager.TextDatabase.GetCommonText( "PresentBoxReceiveAll" );

            // リストのキャッシュを生成.
            this.boxList    = new WebApiManager.U_Box[2][];
            // The holders are parented to the window, so they go away with it.
            this.bannerList = new GameObject[2];
            for( int i=0; i<this.bannerList.Length; ++i ) {
                this.bannerList[i] = new GameObject( "BannerList" );
                this.bannerList[i].transform.SetParent( this.transform, false );
                // Zero scale hides the templates without deactivating them.
                this.bannerList[i].transform.localScale = Vector3.zero;
            }
            this.banners = new PresentBanner[2][];
            
            // Paired with ResumeMansion in OnDestroy. IsReady is set last so that Open, which may
            // run before Start, waits until these caches exist.
            AppClient.Instance.PauseMansion();
            IsReady = true;
        } /* Start() */
        
        private void OnDestroy() {
            // Removes the shown clones and every page's templates before handing input back to the
            // mansion.
            int num = contentRoot.childCount;
            for( int i=0; i<num; ++i ) {
                Destroy( contentRoot.GetChild( i ).gameObject, 0.0f );
            }

            int num2 = this.bannerList.Length;
            for( int i=0; i<num2; ++i ) {
                Transform list = this.bannerList[i].transform;
                num = list.childCount;
                for( int j=0; j<num; ++j ) {
                    Destroy( list.GetChild( j ).gameObject );
                }
            }
            AppClient.Instance.ResumeMansion();
        } /* OnDestroy */

        
        // ============================================================
        // IEnumerator
        // ------------------------------------------------------------
        
        public IEnumerator Open() {

            HomeScene.PlaySound( SoundId.SE_0050_Open );
            // The open animation starts at once, and the page build waits for Start to have run.
            this.anim[0].Play( "IN" );
            
            // 初期化待ち.
            yield return new WaitUntil( ()=> IsReady );
            
            // 初期表示.
            this.setPage( 0 );
            this.activateTab( 0 );
        } /* Open() */
        
        /// <summary>
        /// Any page build still running is stopped first, so two coroutines never fill contentRoot
        /// at once; page is stored before starting because coSetPage reads it.
        /// </summary>
        private void setPage( int page ) {
            this.page = page;
            if( this.setPageCo != null ) { this.StopCoroutine( this.setPageCo ); }
            this.setPageCo = this.StartCoroutine( this.coSetPage() );

        } /* setPage() */

        private IEnumerator coSetPage() {

            // リストを消す.
            int len = contentRoot.childCount;
            // Destroy is deferred to the end of the frame, so the children keep their indices
            // while this loop walks them.
            for( int i=0; i<len; ++i ) {
                Destroy( contentRoot.GetChild( i ).gameObject, 0.0f );
            }
            
            // 前もって獲得.
            if( this.boxList[this.page] == null ) {
                // Runs the fetch as a nested coroutine. On failure, boxList stays null, the page
                // stays empty, and the next setPage tries again.
                yield return this.getBoxList( this.page );
                if( this.boxList[this.page] == null ) { yield break; }
            }
            
            // ジェネレート.
            if( this.banners[this.page] == null ) {
                // Templates are built once per page and reused on later visits until
                // ReceiveBoxList rebuilds them.
                this.banners[this.page] = this.setupBanner( this.boxList[this.page], this.bannerList[this.page] );
            }
            
            Transform           parent  = this.bannerList[this.page].transform;
            PresentBanner[]     _banners = this.banners[this.page];
            // Clones are added in list order, and each one waits for its template to report
            // IsReady so the copy carries the finished setup.
            for( int i=0; i<this.banners[this.page].Length; ++i ) {
                if( _banners[i].IsReady == false ) {
                    // i does not change while this wait runs, so the lambda reads the current
                    // template.
                    yield return new WaitUntil(()=>_banners[i].IsReady);
                }

                // Passing false keeps the template's local layout under contentRoot.
                Instantiate( _banners[i].gameObject, contentRoot, false );
            }
        } /* coSetPage() */
        
        /// <summary>
        /// Page 0 asks for the box list and page 1 for the history. A non-OK status returns without
        /// storing, leaving the entry null. Any other n does nothing.
        /// </summary>
        private IEnumerator getBoxList( int n ) {
            switch( n ) {
            case 0: {
                var webApi = WebApiManager.StartApiBoxList();
                yield return new WaitUntil( ()=>webApi.IsDone );
                if( webApi.StatusCode != WebApiStatus.OK ) { yield break; }
                var response = webApi.ResponseData;
                
                this.boxList[n] = response.u_box;
                
                } break;

            case 1: {
                var webApi = WebApiManager.StartApiBoxHistory();
                yield return new WaitUntil( ()=>webApi.IsDone );
                if( webApi.StatusCode != WebApiStatus.OK ) { yield break; }
                var response = webApi.ResponseData;
                
                this.boxList[n] = response.u_box_history;
                
                } break;
            }
        } /* getBoxList() */
        
        /// <summary>
        /// Destroys the holder's previous templates and builds up to BANNER_LIMIT new ones from the
        /// start of list. An instance without a PresentBanner leaves a null entry in the returned
        /// array.
        /// </summary>
        private PresentBanner[] setupBanner( WebApiManager.U_Box[] list, GameObject bannerList ) {
            
            // キャラクター用バナーの消去.
            Transform banner = bannerList.transform;
            for( int i=0; i<banner.childCount; ++i ) {
                Destroy( banner.GetChild( i ).gameObject, 0.0f );
            }

            // バナー数のリミット.
            int num = list.Length;
            if( num > BANNER_LIMIT ) { num = BANNER_LIMIT; }

            // キャラクター用バナーの生成.
            PresentBanner[] array = new PresentBanner[num];
            for( int i=0; i<num; ++i ) {
                var obj = Instantiate( this.bannerObj, banner, false );
                array[i] = obj.GetComponent<PresentBanner>();
                
                if( array[i] != null ) {
                    array[i].Setup( this, list[i] );
                }
            }
            return array;
        } /* setupBanner() */
        
        public IEnumerator Close() {
            HomeScene.PlaySound( SoundId.SE_0060_Close );
            this.anim[0].Play( "OUT" );
            
            // The first frame is skipped before checking, because Animator.Play switches state
            // only on the next update, and the state read right away would still be the old,
            // already finished one.
            while( true ) {
                yield return null;
                var state = this.anim[0].GetCurrentAnimatorStateInfo(0);
                if( state.normalizedTime >= 1.0f ) { break; }
            }
            
            // Destroying the window runs OnDestroy, which resumes the mansion.
            Destroy( this.gameObject, 0.0f );
        } /* Close() */
        
        // ============================================================
        // ! protected/private method
        // ------------------------------------------------------------
        
        private void activateTab( int idx ) {
            for( int i=0; i<tabAnim.Length; ++i ) {
                // Exactly the tab at idx plays "ON", and every other tab plays "OFF".
                tabAnim[i].Play( i == idx ? "ON" : "OFF" );
            }
        } /* activateTab() */
        
        private void onClicked( int id )
        {
            switch( id ) {
            case 0:
                HomeScene.PlaySound( SoundId.SE_0030_Cancel );
	            HomeScene.Instance.ClosePresentBox();
                break;

            case 1:
                HomeScene.PlaySound( SoundId.SE_0010_OK );
                // The second animator gets the clip for the chosen page, then the page and tab
                // follow.
                this.anim[1].Play( "box" );
                this.setPage( 0 );
                this.activateTab( 0 );
                break;

            case 2:
                HomeScene.PlaySound( SoundId.SE_0010_OK );
                this.anim[1].Play( "PresentHistory" );
                this.setPage( 1 );
                this.activateTab( 1 );
                break;

            // 一括受け取り.
            case 3: {
                List<ulong> list = new List<ulong>();
                // Gathers every box number except Unit, Item and Stamina rewards. For example,
                // boxes typed Item, A and B send two numbers. If all are of skipped types, the
                // buzzer plays and no request is made.
                for( int i=0; i<this.boxList[0].Length; ++i ) {
                    var box = this.boxList[0][i];
                    switch( box.reward_type ) {
                    case RewardTypeId.Unit:
                    case RewardTypeId.Item:
                    case RewardTypeId.Stamina:
                        break;
                    
                    default:
                        list.Add( box.box_no );
                        break;
                    }
                }
                if( list.Count > 0 ) {
                    this.StartCoroutine( ReceiveBoxList( list.ToArray(), null ) );
                } else {
                    HomeScene.PlaySound( SoundId.SE_0040_Buzzer );
                }
                } break;
            }
        } /* onClicked() */
        
        /// <summary>
        /// banner is null for a bulk receipt. Otherwise its unit_id or item_id picks the unit cut
        /// scene path or the single-item path. The dialog and the rebuild of the caches come after
        /// the server call, and the window ignores calls while one is running.
        /// </summary>
        public IEnumerator ReceiveBoxList( ulong[] box_list, PresentBanner banner ) {
	        // Read before receiving, so a rise can be detected after the dialogs.
	        var prevMansionLevel = AppClient.GetMansionLevel();
            // IsBusy is cleared again on every return path below.
            if( IsBusy ) { yield break; }
            IsBusy = true;

            HomeScene.PlaySound( SoundId.SE_0160_ReceivePresent );

	        WebApiManager.UnitGetInfo unit_get_info = null;
	        bool isNew;
	        if( banner != null && banner.unit_id > 0 ) {
		        // A unit counts as new when GetPlayerUnit returns 0. For an owned unit, the skill
		        // level and experience are saved now, so the cut scene can show before and after
		        // values.
		        isNew = (AppClient.GetPlayerUnit( banner.unit_id ) == 0UL);
		        unit_get_info = new WebApiManager.UnitGetInfo();
		        if( !isNew ) {
			        var res = ResourceManager.CharacterDatabase.GetUnitData( banner.unit_id );
			        unit_get_info.before_skill_level = res.variant.SkillLevel;
			        unit_get_info.before_skill_exp   = res.variant.SkillExp;
		        }
            } else {
		        isNew = false;
	        }

            // 受取.
            var webApi = WebApiManager.StartApiBoxGet( box_list );
            yield return new WaitUntil( ()=>webApi.IsDone );
            if( webApi.StatusCode != WebApiStatus.OK ) {
                IsBusy = false;
                yield break;
            }
            var response = webApi.ResponseData;
            // If the server confirms no box numbers, nothing was received and no dialog is shown.
            if( response.get_box_no_list == null || response.get_box_no_list.Length <= 0 ) {
                IsBusy = false;
                yield break;
            }

            // count is the number of box numbers the server confirmed, and it is used in the bulk
            // message.
            int count = response.get_box_no_list.Length;
            string desc;

            // キャラクターカットシーン表示(受け取った対象のバナーが設定されていた場合).
            if( banner != null && banner.unit_id > 0 ) {
	            // The unit data is read again after the server call to fill in the after values.
	            if( isNew == false && unit_get_info != null ) {
		            var unitData = ResourceManager.CharacterDatabase.GetUnitData( banner.unit_id );
		            unit_get_info.after_skill_level = unitData.variant.SkillLevel;
		            unit_get_info.after_skill_exp   = unitData.variant.SkillExp;
	            }
	            
		        var unit_info = new CharacterGacha.GachaUnitInfo( banner.unit_id );
		        unit_info.isNew = isNew;
		        unit_info.unit_get_info = unit_get_info;
		        
                yield return null;
                
                // Input goes back to the mansion for the cut scene, and PauseMansion further down
                // restores the pause that Start set.
                AppClient.Instance.ResumeMansion();
                
                this.anim[0].Play( "OUT" );
                
	            // The current frame animation name is saved so it can be replayed at its end pose
	            // when the window returns.
	            string frameAnimName = HomeScene.Instance.LastFrameAnimName;
	            HomeScene.Instance.PlayAnimOut();
	            
	            // 黒フェードアウト.
		        HomeScene.TransitionCtl.Out();

		        // プレハブ読み込み.
		        var res = ResourceManager.LoadAssetAsync<GameObject>( "PresentBoxCutScene" );
		        yield return new WaitUntil( ()=>res.IsDone );
		        var asset = res.GetAsset<GameObject>();
		        var obj = Instantiate( asset );
		        this.presentBoxCutScene = obj.GetComponent<PresentBoxCutScene>();

		        // 黒フェード終了待ち.
		        yield return new WaitUntil( ()=> !HomeScene.TransitionCtl.IsOut );
		        
                // HomeSceneをアプリケーションと連動非アクティブ.
                HomeScene.MansionModel.SetActive( false );
                
		        // プレゼントカットシーン前処理
		        this.presentBoxCutScene.Play( unit_info );
		        
		        // The scroll position is saved, and the window is hidden by scale, so the same
		        // list comes back where it was.
		        float vpos = this.scrollRect.verticalNormalizedPosition;
		        if( this.baseRoot != null ) { this.baseRoot.localScale = Vector3.zero; }
		        
		        // プレゼントカットシーン
		        yield return new WaitUntil( ()=>this.presentBoxCutScene == null );
		        
		        // プレゼントボックスWindowを再表示.
                this.anim[0].Play( "IN", 0, 1.0f );
                HomeScene.Instance.PlayAnim( frameAnimName, 1.0f );
		        
		        yield return null;
		        
		        // After one frame, the scale and the saved scroll position are put back.
		        if( this.baseRoot != null ) { this.baseRoot.localScale = Vector3.one; }
		        this.scrollRect.verticalNormalizedPosition = vpos;
		        
		        HomeScene.TransitionCtl.Reset();
		        
		        // HomeSceneをアプリケーションと連動アクティブ化.
				HomeScene.MansionModel.SetActive( true );
	            
	            AppClient.Instance.PauseMansion();

                desc = banner.ReceivedMessage;
                
            // アイテムの受け取り個数1のとき（受け取り所の豪邸レベル更新のため）
            } else if( banner != null && banner.item_id > 0 ) {
	            // The single-item path refreshes the header rank, and its message is filled with
	            // the item's Name and MansionExp.
	            HomeScene.Instance.uiHeader.rank.ForceUpdate();
                
	            var res = ResourceManager.ItemDatabase.GetInfo( banner.item_id );
	            desc = string.Format(  ResourceManager.TextDatabase.GetCommonText("PresentBoxSingleSuccess3"), res.Name, res.MansionExp );
	            
            // バナーにアイテムID未設定のとき（フレーム画像ボタン、TOPボタン押下時）
            } else if( banner != null ) {
                desc = banner.ReceivedMessage;
                
            // バナー設定なしの場合.
            } else {
                // Bulk message: with 5 confirmed boxes, the count argument is 5.
                desc = string.Format( ResourceManager.TextDatabase.GetCommonText( "PresentBoxMultiSuccess" ), count );
            }

            // 受け取りメッセージ
            var dialogInfo = new DialogInfo( desc, 1 );
            AppClient.Instance.OpenDialog( dialogInfo, DIALOG_OZ, false );
            // The next steps run only after the player closes the dialog.
            yield return new WaitUntil( ()=> !AppClient.Instance.IsDialogActive );
            
            // レベルアップしていれば、レベルアップメッセージ.
	        if( banner != null && banner.item_id > 0 && AppClient.GetMansionLevel() > prevMansionLevel ) {
		        desc = string.Format( ResourceManager.TextDatabase.GetCommonText( "MansionLevelUp" ), AppClient.GetMansionLevel() );
		        dialogInfo = new DialogInfo( desc, 1 );
		        AppClient.Instance.OpenDialog( dialogInfo, DIALOG_OZ, false );
		        yield return new WaitUntil( ()=> !AppClient.Instance.IsDialogActive );
	        }
	        
            // 配列から削除するためのリストを生成.
            List<WebApiManager.U_Box> list = new List<WebApiManager.U_Box>( this.boxList[0] );
            List<WebApiManager.U_Box> temp = new List<WebApiManager.U_Box>();
            for( int i=0; i<response.get_box_no_list.Length; ++i ) {
                var p = list.Find( c=>(c.box_no == response.get_box_no_list[i]) );
                if( p != null ) {
                    temp.Add( p );
                    list.Remove( p );
                }
            }
            
            // 受け取り成功したバナーを削除.
            this.boxList[0] = list.ToArray();
            // Page 0 templates are rebuilt from the shrunken list. History is fetched again only
            // if it had been loaded, because an unloaded history is fetched on its first visit
            // anyway.
            this.banners[0] = this.setupBanner( this.boxList[0], this.bannerList[0] );
            if( this.boxList[1] != null ) {
                yield return this.getBoxList( 1 );
                this.banners[1] = this.setupBanner( this.boxList[1], this.bannerList[1] );
            }
            yield return null;

            // 表示を更新.
            this.setPage( this.page );
            
            IsBusy = false;
        } /* ReceiveBoxList() */
    } /* class */
} /* namespace */
