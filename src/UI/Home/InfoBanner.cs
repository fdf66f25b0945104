/*
 * Shows one notice banner. InfoWindow creates it and calls Setup, which picks the background
 * sprite by the notice type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Home {
    public class InfoBanner : MonoBehaviour {
        public Image bg;
        public TextMeshProUGUI text;

        private InfoWindow infoWindow;
        private void Start() {
        }

        public void Setup(InfoWindow infoWindow, InfoInfo info) {
            this.infoWindow = infoWindow;

            bg.sprite = infoWindow.bannerTextures[info.type];
            // A null desc keeps the prefab's own text.
            if (info.desc != null) {
                text.text = info.desc;
            }
        }
    }
}
