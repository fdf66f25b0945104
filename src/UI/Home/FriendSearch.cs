/*
 * Looks up another player by a numeric public id and opens that player's profile. The input
 * accepts digits only, and a search needs at least twelve of them. The id is parsed and sent to
 * the search API, and a found player opens a profile window under the friend list. FriendList
 * calls Open after instantiating the panel and Close to dismiss it.
 */
using Mansion3d;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace UI.Home
{
    /// <summary>
    /// フレンド検索.
    /// </summary>
    public class FriendSearch : MonoBehaviour
    {
        [SerializeField] public Button button;
        [SerializeField] public TextMeshProUGUI textPublicId;
        [SerializeField] public TMP_InputField inputField;

        /// <summary>
        /// Set by Open; it supplies the profile prefab and parent, and the profile window uses it
        /// for the follower check.
        /// </summary>
        public FriendList friendList { get; private set; }

        /// <summary>
        /// Non-null from an accepted search until the running lookup ends, so further clicks are
        /// ignored.
        /// </summary>
        IEnumerator coOpenProfileWindow;

        //================================================================

        /// <summary>
        /// 始.
        /// </summary>
        void Start()
        {
            button.onClick.AddListener(() => onClickedSearch());
            // Shows the user's own id padded to twelve digits, e.g. 42 becomes 000000000042.
            textPublicId.text = WebApiManager.PublicId.ToString("000000000000");
            inputField.text = string.Empty;
            inputField.onValidateInput += (input, charIndex, addedChar) => onValidateText(addedChar);
            inputField.ActivateInputField();
        }

        public void Open(FriendList friendList)
        {
            this.friendList = friendList;
            HomeScene.Instance.PlayAnimIn("FriendSeach", true);
        }

        public void Close()
        {
            HomeScene.Instance.PlayAnimIn("FriendList", true);
            Destroy(gameObject);
        }

        /// <summary>
        /// Returning the zero character rejects the input, so '7' is kept and 'a' is dropped.
        /// </summary>
        char onValidateText(char charToValidate)
        {
            if (charToValidate < '0' || charToValidate > '9')
                charToValidate = (char)0;
            return charToValidate;
        }

        void onClickedSearch()
        {
            if (coOpenProfileWindow != null) { return; }

            HomeScene.PlaySound(SoundId.SE_0010_OK, false);

            // Shorter input shows a one-button error dialog without searching; e.g. eleven digits
            // are refused.
            if(inputField.text.Length < 12)
            {
                var textDb = ResourceManager.TextDatabase;
                var text = textDb.GetCommonText("FriendSearchBadInput");
                var dialogInfo = new DialogInfo(text,(int)DialogInfo.DialogType.OneButton);
                EngineSingleton<AppClient>.Instance.OpenDialog(dialogInfo);
                return;
            }

            // Digits-only input of twelve or more characters parses to a non-negative long; a
            // value above long.MaxValue would make Parse throw.
            long num = long.Parse(inputField.text);
            coOpenProfileWindow = openProfileWindow(num);
            // The started coroutine clears coOpenProfileWindow when it ends, which releases the
            // guard.
            StartCoroutine(openProfileWindow(num));
        }

        IEnumerator openProfileWindow(long public_id)
        {
            WebApiManager.VisitPlayer friend = null;

            // フレンドルーム情報取得.
            var webApi = WebApiManager.StartApiFriendSearch(public_id);
            yield return new WaitUntil(() => webApi.IsDone);
            if (webApi.StatusCode != WebApiStatus.OK)
            {
            }
            else
            {
                var res = webApi.ResponseData;
                friend = res.search_player;
            }
            // Nothing opens when the request fails or returns no player, and the guard is still
            // cleared.
            if (friend != null)
            {
                var obj = Instantiate(friendList.friendProfilePrefab, friendList.transform, false);
                var friendProfileWindow = obj.GetComponent<FriendProfileWindow>();
                friendProfileWindow.Open(this, friend);
                yield return new WaitUntil(() => friendProfileWindow == null);
            }
            coOpenProfileWindow = null;
        }
    }
}
