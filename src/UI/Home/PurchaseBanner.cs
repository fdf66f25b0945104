/*
 * Fills one product row in the shop with the product's name, description and formatted price, and
 * shows the present icon when the product has a reward management id. A click asks the owning
 * PurchaseWindow to buy the product, unless a web view is open or that window is busy.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
    public class PurchaseBanner : MonoBehaviour {
        public Image    icon;
        public Image    presentIcon;
        public TextMeshProUGUI name;
        public TextMeshProUGUI desc;
        public TextMeshProUGUI  price;
        public Button   button;

        private PurchaseWindow purchaseWindow;
        private WebApiManager.M_Product product;

        private void Start() {
            
        }

        public void Setup( PurchaseWindow purchaseWindow, WebApiManager.M_Product product ) {
            this.purchaseWindow = purchaseWindow;
            this.product        = product;

            this.name.text  = product.product_name;
            this.desc.text  = product.product_description;
            this.price.text = string.Format(
                ResourceManager.TextDatabase.GetCommonText( "PurchaseBannerPrice" ),
                product.price
            );
            
            // プレゼント有りのアイコンを表示.
            if( this.presentIcon != null ) {
                // Any non-zero reward_management_id shows the icon, and 0 hides it.
                this.presentIcon.gameObject.SetActive( (product.reward_management_id != 0u) );
            }

            // Each call to Setup adds one more listener to the button.
            this.button.onClick.AddListener( ()=>{ this.onClicked(); } );
        }

        // ２度押し防止はPurchaseWindow.IsBusyでしてる.
        private void onClicked() {
            if( HomeScene.Instance.IsWebViewOpened || this.purchaseWindow.IsBusy ) { return; }
            HomeScene.PlaySound( SoundId.SE_0010_OK );
            this.purchaseWindow.Buy( this.product );
        } /* onClicked() */
    } /* class */
} /* namespace */
