/*
 * Runs the shop window. Opening it shows the diamond counts, builds one banner per product, and
 * sends any unverified receipts to the server. Buying a product goes through these steps in order:
 * a birthday check, parental consent when the age is under 20, a server check that returns a
 * payload token, a confirm dialog, the store purchase through PurchasingManager, server
 * verification, and finally an analytics event, the updated counts and closing the window. IsBusy
 * covers the steps from the birthday check on, and banners ignore clicks while it is set. The
 * mansion is paused from Start until OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using com.adjust.sdk;

namespace UI.Home {
    public class PurchaseWindow : MonoBehaviour {
        public Transform     root;
        public Transform     contentRoot;
        public GameObject    bannerObj;
        public GameObject    birthdayObj;
        public Text[]        diaText;
        public Button[]      buttons;
        public Animator      anim;

        private PurchaseBanner[] banners;
        
        private WebApiManager.M_Product[] products;
        
        public  bool        IsReady{ get; private set; }
        public  bool        IsBusy { get; private set; }
        
        private BirthdayWindow birthdayWindow;
        /// <summary>
        /// True while the birthday entry window exists; it turns false once Unity destroys that
        /// window.
        /// </summary>
        public  bool           IsBirthdayWindow { get { return (this.birthdayWindow != null); } }

        private const float DIALOG_OZ = -20.0f;
        
        // ============================================================
        // ! Unity
        // ------------------------------------------------------------

        private void Start() {
            // 裏画面の操作を遮断.
            AppClient.Instance.PauseMansion();

            // ウィンドウベースを自身の位置に置いたまま移動させる.
            var pos_root   = this.root.transform.position;
            // Moves the window root by the same depth offset used for the dialogs, keeping its x
            // and y.
            pos_root.z    += DIALOG_OZ;
            this.root.transform.position = pos_root;
            
            this.IsReady = true;
        } /* Start() */
        
        private void OnDestroy() {
            // 裏画面の操作遮断を解除.
            AppClient.Instance.ResumeMansion();
        } /* OnDestroy() */
        
        
        // ============================================================
        // ! IEnumerator
        // ------------------------------------------------------------
  
        public IEnumerator Open() {
            HomeScene.PlaySound( SoundId.SE_0050_Open );
            this.anim.Play( "IN" );
            
            // 初期化待ち.
            yield return new WaitUntil( ()=> this.IsReady );
            
            // 数字セット.
            var playerData = ResourceManager.PlayerData;
            // Slot 0 shows the total, slot 1 the paid count, and slot 2 the Diamonds value.
            this.diaText[ 0].text = $"{playerData.TotalDiamonds}";
            this.diaText[ 1].text = $"{playerData.PaidDiamonds}"; // 有償ダイヤ.
            this.diaText[ 2].text = $"{playerData.Diamonds    }";
            
            // ボタン周り.
            for( int i=0; i<this.buttons.Length; ++i ) {
                int n = i;
                this.buttons[i].onClick.AddListener(()=>
                    { this.onClicked( n ); }
                );
            }

            // 名前からバナー生成.
            this.products = ResourceManager.ProductDatabase.GetProductAll();
            if( this.products == null ) {
                // A null product list becomes empty, so the banner build runs with zero banners.
                this.products = new WebApiManager.M_Product[]{};
            }
            this.banners = this.setupBanner( this.products );
            
            // 未検証の領収書がないか確認
	        var receipt = PurchasingManager.CheckUnverifiedReceipt();
	        if( receipt != null ) {
			    // Banner clicks are blocked while pending receipts are sent. Each receipt is
			    // verified with no product, and the result does not change anything here.
			    this.IsBusy = true;
		        for( int i=0; i<receipt.Length; ++i ) {
			        // 検証
			        yield return this.ShopVerify( null, receipt[i], ret => {
				        if( ret == false ) { return; }
			        });
		        }
	            this.IsBusy = false;
	        }
        } /* Open() */
        
        private PurchaseBanner[] setupBanner( WebApiManager.M_Product[] list ) {
            // Old banners are removed. Destroy is deferred, so the indices stay valid during the
            // loop.
            for( int i=0; i<this.contentRoot.childCount; ++i ) {
                Destroy( this.contentRoot.GetChild( i ).gameObject, 0.0f );
            }
            
            int num = list.Length;
            PurchaseBanner[] array = new PurchaseBanner[num];
            for( int i=0; i<num; ++i ) {
                var obj = Instantiate( this.bannerObj, this.contentRoot, false );
                array[i] = obj.GetComponent<PurchaseBanner>();
                
                if( array[i] != null ) {
                    array[i].Setup( this, list[i] );
                }
            }
            return array;
        } /* setupBanner() */
        
        public IEnumerator Close() {
            HomeScene.PlaySound( SoundId.SE_0060_Close );
            this.anim.Play( "OUT" );
            
            yield return null;
            // Skips one frame so the state being read is the out animation rather than the
            // previous clip.
            yield return new WaitUntil( ()=> this.anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f );
            
            Destroy( this.gameObject, 0.0f );
        } /* Close() */
        
        private void onClicked( int id ) {
            // WebView展開中は無効.
            if( HomeScene.Instance.IsWebViewOpened ) { return; }

            switch( id ) {
            case 0:
                HomeScene.PlaySound( SoundId.SE_0030_Cancel );
                HomeScene.Instance.ClosePurchase();
                break;

            case 1: {
                HomeScene.PlaySound( SoundId.SE_0010_OK );
                string url = Other.PaymentServicesActURL;
                HomeScene.Instance.OpenWebViewWindow( url, ResourceManager.TextDatabase.GetCommonText("OptionalMenuButtonSettlementLaw") );
                } break;
            }
        } /* onClicked() */
     
        
        // ============================================================
        // ! Button
        // ------------------------------------------------------------

        public void Buy( WebApiManager.M_Product product ) {
            this.StartCoroutine( this.buy( product ) );
        } /* Buy() */
        
        /// <summary>
        /// If any step fails or is declined, ok becomes false, every later step is skipped, and
        /// IsBusy is cleared at the end.
        /// </summary>
        private IEnumerator buy( WebApiManager.M_Product product ) {
            var textDb = ResourceManager.TextDatabase;
            
            // 誕生日未登録かどうか(ショップで誕生日を登録していない人がアプリから飛んでくることがある).
            string birthday = ResourceManager.PlayerData.Birthday;
            // With no birthday on record, the birthday window is opened, and the purchase waits
            // until that window is destroyed.
            if( string.IsNullOrEmpty( birthday ) ) {
                var window = Instantiate( this.birthdayObj, this.transform, false );
                this.birthdayWindow = window.GetComponent<BirthdayWindow>();
                yield return this.birthdayWindow.Open( this );
                yield return new WaitUntil( ()=> this.birthdayWindow == null );
            }
            
            // それでも未登録なら処理終了.
            birthday = ResourceManager.PlayerData.Birthday;  // 再確認.
            // Leaves before IsBusy is set, so an unregistered player can try again.
            if( string.IsNullOrEmpty( birthday ) ) { yield break; }

            this.IsBusy = true;

            // 誕生日を日付型に整形.
            string temp = birthday.Substring(0,4)+"/"+birthday.Substring(4,2)+"/"+birthday.Substring(6,2);
            var ok = System.DateTime.TryParse( temp, out var date );

            string payload = null;
            if( ok ) {
                yield return this.ShopCheck( product.product_key, date, (ret,token)=>{
                    ok        = ret;
                    payload   = token;
                } );
            }

            // 購入確認.
	        if( ok ) {
		        string desc = string.Format(
			        textDb.GetCommonText( "WindowMessageConfirmPurchase" ),
			        product.product_name,
			        product.product_description,
			        string.Format( textDb.GetCommonText( "PurchaseBannerPrice" ), product.price )
		        );
		        var dialogInfo = new DialogInfo( desc, 2 );
		        AppClient.Instance.OpenDialog( dialogInfo, DIALOG_OZ );
		        yield return new WaitUntil( ()=> !AppClient.Instance.IsDialogActive );
		        // Only button 1 of the two-button confirm dialog continues the purchase.
		        ok = (AppClient.Instance.DialogResult == 1);
	        }

            // 購入ダイアログ.
            if( ok ) {
                // A null result means the store purchase never started, and it is treated as
                // failure without a dialog.
                var _product = PurchasingManager.Purchase( product.product_key, payload );
                PurchasingManager.Receipt _receipt = null;
                
                // 購入実行.
                if( _product != null ) {
                    yield return new WaitUntil( ()=> PurchasingManager.IsDone );
              
                    ok = !PurchasingManager.IsError;
                    if( ok ) {
                        // The newest receipt is the one for this purchase and is passed to
                        // verification.
                        _receipt = PurchasingManager.PurchasingReceipt.Last();
                    } else {
                        string desc = textDb.GetCommonText( "WindowMessagePurchaseFailed" );
                        
                        string path = PurchasingManager.FailureReason.ToString();
                        if( path != null ) {
                            // The failure reason's enum name selects an extra explanation text
                            // that is appended below the message.
                            desc += "\n\n"+textDb.GetCommonText( $"PurchaseFailureReason{path}" );
                        }
                        
                        var dialogInfo = new DialogInfo( desc, 1 );
                        AppClient.Instance.OpenDialog( dialogInfo, DIALOG_OZ, false );
                        yield return new WaitUntil( ()=> !AppClient.Instance.IsDialogActive );
                    }
                } else {
                    ok = false;
                }

                if( ok ) {
                    // 検証.
                    yield return this.ShopVerify( product, _receipt, success=>{
                        ok = success;
                    } );

                    // 成功時の処理
                    if( ok ) {
                                   
                        // アナリティクスタグ調整
                        var adjustPurchase = new AdjustEvent("ADJUST_EVENT_TOKEN");
						adjustPurchase.addCallbackParameter("app_user_id", AppClient.AppOptions.PublicId.ToString());
						// Revenue is reported as the product price in JPY.
						adjustPurchase.setRevenue(product.price, "JPY");
						Adjust.trackEvent(adjustPurchase);
                        
                        // ダイヤ表示の部分だけ更新 (結果はIBを経由していないのでここ).
                        var playerData = ResourceManager.PlayerData;
                        this.diaText[ 0].text = $"{playerData.TotalDiamonds}";
                        // Only the total and paid counts are refreshed here.
                        this.diaText[ 1].text = $"{playerData.PaidDiamonds}";

                        // ウィンドウを閉じる.
                        StartCoroutine( this.Close() );
                    }
                }
            }
            this.IsBusy = false;
        } /* buy() */
        
        // ショップ用の購入前チェック.
        public IEnumerator ShopCheck( string product_key, System.DateTime date, System.Action<bool,string> callback ) {
            // The callback runs exactly once at the end. The token is null whenever consent is
            // refused or the server call fails.
            var textDb = ResourceManager.TextDatabase;
            bool  ok   = true;
            
            // 保護者の同意判定（２０歳未満）
            string token = null;
            var timespan = WebApiManager.LastServerTime - date; // year/365.2425 = 年齢.
            // Age is whole years from the last server time. For example, 7300 days / 365.2425 =
            // 19.98, which truncates to 19, and 19 is under 20, so the consent dialog is shown.
            int  age     = (int)( timespan.Days / 365.2425 );
            if( age < 20 ) {
                string desc = textDb.GetCommonText( "WindowMessageAgePurchaseParent" );
                var dialogInfo = new DialogInfo( desc, 2 );
				dialogInfo.SetButton( 0, textDb.GetCommonText("ButtonAgePurchaseParentCancel") );
				dialogInfo.SetButton( 1, textDb.GetCommonText("ButtonAgePurchaseParentConfirm") );
                AppClient.Instance.OpenDialog( dialogInfo, DIALOG_OZ );
                yield return new WaitUntil( ()=> !AppClient.Instance.IsDialogActive );
                
                // 保護者の同意にNO
		        ok = (AppClient.Instance.DialogResult == 1);
            }

            // ペイロード取得.
            if( ok ) {
                var webApi = WebApiManager.StartApiShopCheck( product_key );
                yield return new WaitUntil( ()=>webApi.IsDone );
                if( webApi.StatusCode != WebApiStatus.OK ) {
                    ok = false;
                } else {
                    token = webApi.ResponseData.token;
                }
            }
            callback( ok, token );
        } /* ShopCheck() */
        
        // ショップ用の購入後の検証.
        public IEnumerator ShopVerify( WebApiManager.M_Product product, PurchasingManager.Receipt receipt, System.Action<bool> callback ) {
            // product is null when re-checking pending receipts at open, so a null key is sent.
            var webApi = WebApiManager.StartApiShopVerify( product?.product_key, receipt );
            yield return new WaitUntil( ()=>webApi.IsDone );

            bool ok;                // 結果.
            if( webApi.StatusCode != WebApiStatus.OK ) {
                ok = false;
                // invalid subscription なら継続しない
                if (webApi.StatusCode == WebApiStatus.ProductException && webApi.ErrorCode == 11) { //invalid subscription
                    AppClient.Instance.ResumeMansion();
                }
            } else {
                ok = true;          // 成功.
            }
            
            callback( ok );
        } /* ShopVerify() */

        public IEnumerator CloseBirthdayWindow() {
            yield return this.birthdayWindow.Close();
        }
    } /* class */
} /* namespace */
