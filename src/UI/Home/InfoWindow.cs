/*
 * Runs the notice window. Start wires the buttons by index, builds placeholder maintenance and
 * update entries, pauses the app's menu window and sets IsReady. Open plays the entry animation
 * and, once ready, fills contentRoot with banners for the maintenance entries; two buttons switch
 * pages by rebuilding the banners from the other array. Close plays the exit animation, waits for
 * it to end and destroys the window, and OnDestroy then resumes the menu window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class InfoInfo {
    public int id;
    public int type;
    public string desc;
}

namespace UI.Home {
    public class InfoWindow : MonoBehaviour {
        public Transform contentRoot;
        public GameObject bannerObj;
        public Sprite[] bannerTextures;
        public Button[] buttons;
        public Animator anim;

        public bool IsReady { get; private set; }
        /// <summary>
        /// Index 0 holds the maintenance page's banners, index 1 the update page's.
        /// </summary>
        private InfoBanner[][] banners;    // 詳細／お知らせ ページ
        private InfoInfo[] maintenance;
        private InfoInfo[] update;

        private void Start() {
            for (int i = 0; i < buttons.Length; i++) {
                // Copying i gives each listener its own index; a lambda capturing the for variable
                // would see its final value, buttons.Length, on every click.
                int id = i;
                buttons[i].onClick.AddListener(() => { onClicked(id); });
            }

            banners = new InfoBanner[2][];
            maintenance = setMaintenanceInfo();
            update = setUpdateInfo();

            EngineSingleton<AppClient>.Instance.PauseMenuWindow(null);

            IsReady = true;
        }

        private void OnDestroy() {
            EngineSingleton<AppClient>.Instance.ResumeMenuWindow();
        }

        private InfoInfo[] setMaintenanceInfo() {
            return setBox(3, 0);    // typeは0、データ数は 3 となる
        }
        private InfoInfo[] setUpdateInfo() {
            return setBox(5, 1);    // typeは1、データ数は 5 となる
        }

        /// <summary>
        /// Entries get ids 0 to len-1, the given type and a null desc, so each banner keeps its
        /// prefab text; setBox(3, 0) yields three type-0 entries.
        /// </summary>
        private InfoInfo[] setBox(int len, int type) {
            InfoInfo[] info = new InfoInfo[len];
            for (int i = 0; i < len; i++) {
                info[i] = new InfoInfo();
                info[i].id = i;
                info[i].type = type;
                info[i].desc = null;
            }
            return info;
        }

        public IEnumerator Open() {
            anim.Play("IN");
            // Waits for Start, which creates the page arrays, before building banners.
            yield return new WaitUntil(() => IsReady);
            banners[0] = setupBanner(maintenance);
        }

        private InfoBanner[] setupBanner(InfoInfo[] info) {
            // Destroy takes effect at the end of the frame, so childCount stays fixed while the
            // old banners are removed.
            for (int i = 0; i < contentRoot.childCount; i++) {
                Destroy(contentRoot.GetChild(i).gameObject);
            }

            int len = info.Length;
            InfoBanner[] banners = new InfoBanner[len];
            for (int i = 0; i < len; i++) {
                GameObject obj = Instantiate(bannerObj, contentRoot, false);
                banners[i] = obj.GetComponent<InfoBanner>();
                if (banners[i] != null) {
                    banners[i].Setup(this, info[i]);
                }
            }
            return banners;
        }

        public IEnumerator Close() {
            HomeScene.PlaySound(SoundId.SE_0060_Close);

            anim.Play("OUT");
            // Polls layer 0 each frame until the exit animation reaches its end, normalizedTime 1.
            while (true) {
                yield return null;
                AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(0);
                if (state.normalizedTime >= 1f) {
                    break;
                }
            }
            Destroy(gameObject);
        }

        private void onClicked(int id) {
            switch (id) {
                case 0: // 茶封筒を閉じる
                    HomeScene.Instance.CloseInfoWindow();
                    break;
                case 1: // 表
                    banners[0] = setupBanner(maintenance);
                    break;
                case 2: // 裏
                    banners[1] = setupBanner(update);
                    break;

                case 4:
                    break;
            }
        }
    }
}
