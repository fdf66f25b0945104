/*
 * Builds a scrollable list of scene buttons from sceneNames entries shaped "scene/label",
 * highlights the saved default and records the player's pick. Start creates the buttons and
 * squashes the panel to zero width. Update waits until its second frame, scrolls the saved entry
 * to the middle of the viewport and restores full scale. A click saves the new index to the
 * AppClient options and raises IsSelected, and SelectedSceneName reads back the part before the
 * slash.
 */
using UnityEngine;
using UnityEngine.UI;


public class SceneSelect : MonoBehaviour
{
    [SerializeField]
    private GameObject btnPrefab = null;


    [SerializeField]
    private string[] sceneNames = null;

    private int sceneId = 0;

    private Transform scrollContent = null;
    private ScrollRect scrollRect = null;

    private Image[] btnImage = null;

    private int frameCount = 0;

    private Color cLight = Color.white;
    private Color cDark = new Color(1.0f, 1.0f, 1.0f, 0.5f);

    public bool IsActive { get; private set; } = false;
    public bool IsSelected { get; private set; } = false;

    /// <summary>
    /// Text before the first '/' of the chosen entry; the part after it is the button label set in
    /// Start. Throws if the saved index is outside sceneNames.
    /// </summary>
    public string SelectedSceneName => sceneNames[sceneId].Split('/')[0];

    private bool isReady => frameCount > 1;

    // Start is called before the first frame update
    void Start()
    {
        sceneId = AppClient.AppOptions.DefaultSceneId;
        scrollContent = transform.Find("Viewport/Content");
        scrollRect = GetComponent<ScrollRect>();

        btnImage = new Image[sceneNames.Length];
        for (int i = 0; i < sceneNames.Length; i++)
        {
            // プレハブからインスタンスを生成
            GameObject btn = Instantiate(btnPrefab);

            // 親オブジェクトを設定
            btn.transform.SetParent(scrollContent, false);

            // Every entry needs a '/', or index [1] throws here.
            btn.transform.GetComponentInChildren<Text>().text = sceneNames[i].Split('/')[1];

            // Copies the loop index because the lambda would otherwise capture the shared loop
            // variable and see its final value.
            int id = i;

            btn.transform.GetComponent<Button>().onClick.AddListener(() =>
            {
                onClicked(id);

            });

            btnImage[i] = btn.GetComponent<Image>();
            btnImage[i].color = (i == sceneId) ? cLight : cDark;
        }

        gameObject.SetActive(true);
        // Zero X scale hides the list until Update has positioned the scroll and SetActive
        // restores the scale.
        transform.localScale = new Vector3(0f, 1f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isReady)
        {
            // The first Update only raises frameCount to 1. The second scrolls and shows the list
            // and leaves frameCount at 2, so isReady then skips this block. The one-frame delay
            // gives layout time to size the content before adjustScroll reads its height.
            if (frameCount++ > 0)
            {
                adjustScroll(sceneId);
                SetActive(true);
            }
        }
    }

    public void SetActive(bool active)
    {
        IsActive = true;
        transform.localScale = Vector3.one;
    }

    public void onClicked(int id)
    {
        sceneId = id;

        for (int i = 0; i < sceneNames.Length; i++)
        {
            btnImage[i].color = (i == sceneId) ? cLight : cDark;
        }

        AppClient.AppOptions.DefaultSceneId = sceneId;
        AppClient.SaveOptions();

        IsSelected = true;
    }

    private void adjustScroll(int id)
    {
        float height = (transform as RectTransform).rect.size.y;
        float innerHeight = (scrollContent.transform as RectTransform).rect.size.y;

        // There is nothing to scroll when the content fits. This return also keeps the divisor
        // below from reaching zero when both heights match.
        if (innerHeight <= height)
        {
            return;
        }

        // 子要素の数
        int count = (scrollContent.transform as RectTransform).childCount;

        // 選択要素の位置
        float itemPos = (id + 0.5f) / count;

        // 選択要素の下端座標
        float itemBottom = itemPos - 0.5f * height / innerHeight;

        // 下スクロールの場合は補正係数を反転
        float correctPos = itemBottom / (1 - height / innerHeight);

        // Centers the item in the viewport, treating the children as equal slices. Example:
        // viewport 400, content 1000, 10 children, id 7 gives itemPos 0.75, itemBottom 0.55 and
        // correctPos 0.55/0.6≈0.917, so the position is ≈0.083, near the bottom. Positions past
        // either end clamp to 0 or 1.
        scrollRect.verticalNormalizedPosition = Mathf.Clamp(1.0f - correctPos, 0.0f, 1.0f);
    }
}
