/*
 * Drives one character portrait tile on the home screen: the portrait spins until a Setup
 * coroutine loads the unit's data and sprite, then the tile shows level text, rarity, panel
 * background and status tags. Whichever Setup overload runs first stores the owning screen
 * (select, table, folder, simple, detail or change), and pointer, click and drag events are
 * forwarded to the first owner found in a fixed order. A drag moves the icon under one static drag
 * root shared by every icon so it floats above the lists, and Update eases it toward the pointer.
 * On drop it goes back to its saved parent and position. Setup waits on the started flag, so Start
 * must finish before the sprite is placed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;

namespace UI.Home
{
    /// <summary>
    /// The PointerEventData handlers serve the event-system drag interfaces, while the
    /// BaseEventData overloads are wired through EventTrigger entries in Start.
    /// </summary>
    public class CharacterIcon : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// One instance for every icon, created by the first table Setup under the table's parent.
        /// An icon parented here counts as moving, and Update, OnBeginDrag, OnDrag and swapmove all
        /// test for that.
        /// </summary>
        static GameObject dragRoot;
        /// <summary>
        /// Parent captured in Start; both the drag end and swapmove return the icon here.
        /// </summary>
        Transform orgRoot;

        /// <summary>
        /// Each Setup overload fills an owner only while that owner is still null, so the first
        /// owner given sticks and later calls cannot replace it.
        /// </summary>
        CharacterSelect chrSelect;
        CharacterTable chrTable;
        CharacterFolder chrFolder;
        CharacterSimple chrSimple;
        CharacterDetail chrDetail;
        CharacterChange chrChange;

        UnitInfo unitInfo;

        /// <summary>
        /// Starts at 0; setId changes it only when a different id arrives. Integer division by
        /// 10000 groups ids into folders, e.g. 20003 and 20017 both give 2.
        /// </summary>
        public ulong Id;
        public Image image;
        public Image imageBg;
        public GameObject xmark;
        public TextMeshProUGUI levelText;
        public TextMeshProUGUI numText;
        public CommonGauge bondsGauge; // 絆ゲージ.
        public Image rarityIcon; // レアリティアイコンイメージ.
        public Sprite[] raritySprite; // レアリティスプライト.

        public bool RaycastTarget { get { return image.raycastTarget; } set { image.raycastTarget = value; } }
        /// <summary>
        /// Written at the end of Setup. When true, leader and sub tags match on the folder part of
        /// the id, and a click opens the folder instead of selecting.
        /// </summary>
        bool isFolder { get; set; }

        /// <summary>
        /// Drop-back position, taken in Start and taken again at each real drag start.
        /// </summary>
        Vector3 orgPos;
        /// <summary>
        /// Drag target written by OnDrag and approached by Update.
        /// </summary>
        Vector3 dstPos;
        /// <summary>
        /// Base scale that the wobble in Update oscillates around.
        /// </summary>
        Vector3 orgSca;
        /// <summary>
        /// Viewport point of the last pointer-down; OnDrag measures the drag angle from it.
        /// </summary>
        Vector3 org = Vector2.zero;

        /// <summary>
        /// Format string shared by every icon and loaded once by the first Start; Setup waits until
        /// it exists.
        /// </summary>
        static string levelPrefix;

        /// <summary>
        /// Slots used by index: 0 leader, 1 sub, 2 folder, 3 room, 4 guest, 5 level cap. Start
        /// reads indexes 0 to 3 whenever the array is non-empty, so a non-empty array needs at
        /// least four entries.
        /// </summary>
        public GameObject[] tag;
        public TextMeshProUGUI[] tagText;

        /// <summary>
        /// dragStat is 0 while a drag is undecided, 1 while dragging and -1 when a gesture was
        /// turned down, until OnEndDrag resets it.
        /// </summary>
        public bool IsDragging { get { return dragStat > 0; } }

        public bool IsSelected { get { return chrSimple != null; } }

        public bool IsLeader { get { return chrSimple != null && chrSimple.IsLeader; } }

        public bool IsSub { get { return chrSimple != null && chrSimple.IsSub; } }

        void Start()
        {
            orgRoot = transform.parent;
            orgPos = transform.position;
            orgSca = transform.localScale;

            // Only the first icon to start looks up the text; the others reuse the static value.
            if (levelPrefix == null)
            {
                levelPrefix = ResourceManager.TextDatabase.GetCommonText("LevelPrefix");
            }

            // Every tag starts hidden. The folder tag's Button is disabled, so the badge does not
            // take clicks.
            if (tag.Length > 0)
            {
                if (tag[0] != null) tag[0].SetActive(false);
                if (tag[1] != null) tag[1].SetActive(false);
                if (tag[2] != null)
                {
                    tag[2].SetActive(false);
                    var button = tag[2].GetComponent<Button>();
                    button.enabled = false;
                }
                if (tag[3] != null) tag[3].SetActive(false);
                if (tag.Length >= 5 && tag[4] != null) tag[4].SetActive(false);
                if (tag.Length >= 6 && tag[5] != null) tag[5].SetActive(false);
            }

            if (rarityIcon != null)
            {
                rarityIcon.gameObject.SetActive(false);
            }

            // Reuses an existing EventTrigger or adds one, then appends entries for click, down,
            // up and begin-drag.
            EventTrigger trigger = GetComponent<EventTrigger>();
            if (trigger == null) trigger = gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry clk = new EventTrigger.Entry();
            clk.eventID = EventTriggerType.PointerClick;
            clk.callback.AddListener(OnPointerClick);
            trigger.triggers.Add(clk);

            EventTrigger.Entry dwn = new EventTrigger.Entry();
            dwn.eventID = EventTriggerType.PointerDown;
            dwn.callback.AddListener(OnPointerDown);
            trigger.triggers.Add(dwn);

            EventTrigger.Entry up = new EventTrigger.Entry();
            up.eventID = EventTriggerType.PointerUp;
            up.callback.AddListener(OnPointerUp);
            trigger.triggers.Add(up);

            EventTrigger.Entry drg = new EventTrigger.Entry();
            drg.eventID = EventTriggerType.BeginDrag;
            drg.callback.AddListener(OnBeginDrag);
            trigger.triggers.Add(drg);

            // The spinner keeps running until setId stops it. started is set last so Setup's wait
            // passes only after this handle exists.
            coRot = StartCoroutine(rot());
            started = true;
        }

        /// <summary>
        /// The angle starts random so neighbouring placeholders are out of step, then turns 300
        /// degrees per second, about 5 degrees per frame at 60 fps. The loop has no exit; only
        /// StopCoroutine in setId ends it.
        /// </summary>
        IEnumerator rot()
        {
            // 立ち絵が入るコマが無いときはスキップ.
            if (image == null)
            {
                yield break;
            }

            float rz = Random.Range(0, 360);
            while (true)
            {
                rz += 300.0f * Time.deltaTime;
                image.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rz);
                yield return null;
            }
        }

        /// <summary>
        /// Entry point for a slot on the simple panel; it links the simple owner so setId can push
        /// unit text to it.
        /// </summary>
        public IEnumerator Setup(CharacterSelect _chrSelect, CharacterSimple _chrSimple, ulong unit_id)
        {
            if (chrSelect == null)
            {
                chrSelect = _chrSelect;
            }
            if (chrSimple == null)
            {
                chrSimple = _chrSimple;
            }
            yield return Setup(unit_id);
        }

        /// <summary>
        /// Entry point for a table cell. The shared drag root is made only on the first table Setup
        /// for this icon, and only if no other icon made it before.
        /// </summary>
        public IEnumerator Setup(CharacterSelect _chrSelect, CharacterTable _chrTable, ulong unit_id, bool isFolder)
        {
            if (chrSelect == null)
            {
                chrSelect = _chrSelect;
            }
            if (chrTable == null)
            {
                chrTable = _chrTable;

                if (dragRoot == null)
                {
                    dragRoot = new GameObject("DragRoot");
                    dragRoot.transform.SetParent(chrTable.transform.parent);
                }
            }
            yield return Setup(unit_id, isFolder);
        }

        /// <summary>
        /// Entry point for a folder cell. It passes the current isFolder field, not a new value.
        /// </summary>
        public IEnumerator Setup(CharacterSelect _chrSelect, CharacterFolder _chrFolder, ulong unit_id)
        {
            if (chrSelect == null)
            {
                chrSelect = _chrSelect;
            }
            if (chrFolder == null)
            {
                chrFolder = _chrFolder;
            }
            yield return Setup(unit_id, isFolder);
        }

        public IEnumerator Setup(CharacterSelect _chrSelect, CharacterDetail _chrDetail, ulong unit_id)
        {
            if (chrSelect == null)
            {
                chrSelect = _chrSelect;
            }
            if (chrDetail == null)
            {
                chrDetail = _chrDetail;
            }
            yield return Setup(unit_id);
        }

        /// <summary>
        /// Entry point for the change screen; ownerId and chrRooms feed the room tag in ResetTags.
        /// </summary>
        public IEnumerator Setup(CharacterChange _chrChange, ulong unit_id, bool isFolder, ulong ownerId, CharacterRoom[] chrRooms)
        {
            if (chrChange == null)
            {
                chrChange = _chrChange;
            }
            yield return Setup(unit_id, isFolder, ownerId, chrRooms);
        }

        /// <summary>
        /// Waits for the serialized image and the shared level format, then fills the tile. If the
        /// unit id is unknown the spinner keeps going, and only isFolder and the tags are
        /// refreshed.
        /// </summary>
        public IEnumerator Setup(ulong unit_id, bool isFolder = false, ulong ownerId = 0, CharacterRoom[] chrRooms = null)
        {
            yield return new WaitUntil(() =>
            {
                return image != null && levelPrefix != null;
            });

            unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
            if (unitInfo != null)
            {
                SetLevelText(string.Format(levelPrefix, unitInfo.variant.Level));
                SetPanelColor(unitInfo.UnitPanelColorType);

                // Set chara icon image.
                var name = unitInfo.CharaIconNameC;
                if (rarityIcon != null)
                {
                    rarityIcon.gameObject.SetActive(true);
                    // レアリティを指定.
                    rarityIcon.sprite = raritySprite[(int)unitInfo.Rarity];
                }

                // アイコンの読み込み.
                var res = ResourceManager.LoadAssetAsync<Sprite>(name);
                yield return new WaitUntil(() =>
                {
                    return res.IsDone;
                });

                var spr = res.GetAsset<Sprite>();

                // setId stops the spinner, so waiting until started is set makes sure Start has
                // already run; otherwise Start could launch the spinner after the image was placed
                // and leave it spinning.
                yield return new WaitUntil(() =>
                {
                    return started;
                });

                setId(unit_id, spr);
            }

            this.isFolder = isFolder;
            ResetTags(ownerId, chrRooms);
        }

        /// <summary>
        /// Stops the spinner and straightens the image every time. The sprite, unit data, level
        /// text and simple panel text change only when unit_id differs from Id; for the same id it
        /// returns false and the sprite stays as it was.
        /// </summary>
        bool setId(ulong unit_id, Sprite spr)
        {
            if (coRot != null)
            {
                StopCoroutine(coRot);
                coRot = null;
            }

            image.transform.localRotation = Quaternion.identity;

            if (Id != unit_id)
            {
                Id = unit_id;
                image.sprite = spr;

                unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);
                if (unitInfo != null)
                {
                    SetLevelText(string.Format(levelPrefix, unitInfo.variant.Level));
                    if (chrSimple != null)
                    {
                        chrSimple.SetText(unitInfo);
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes another icon's id and sprite. When that changes this icon, intr gets a value from
        /// 1.0 to 1.5, which starts the squash wobble in Update.
        /// </summary>
        public void SetIcon(CharacterIcon icon)
        {
            if (setId(icon.Id, icon.image.sprite))
            {
                intr = 1.0f + Random.Range(0, 0.5f);
            }
        }

        /// <summary>
        /// Sets tags from the current Id. In folder mode leader and sub match on id / 10000: Id
        /// 20003 with leader 20001 gives 2 == 2, so the leader tag shows.
        /// </summary>
        public void ResetTags(ulong ownerId, CharacterRoom[] chrRooms)
        {
            if (tag.Length > 0)
            {
                if (chrSelect != null)
                {
                    if (tag[0] != null)
                    {
                        ulong mod = (ulong)(isFolder ? 10000 : 1);
                        tag[0].SetActive((Id / mod) == (chrSelect.Leader.Id / mod));
                    }
                    if (tag[1] != null)
                    {
                        ulong mod = (ulong)(isFolder ? 10000 : 1);
                        tag[1].SetActive((Id / mod) == (chrSelect.Sub.Id / mod));
                    }
                }

                if (tag[2] != null)
                {
                    tag[2].SetActive(isFolder);
                }

                // The room tag is only switched on here, with text for the current room or another
                // room; when neither matches, its visibility is left as it was. tagText must have
                // an entry at index 3.
                if (tag[3] != null)
                {
                    if (Id == ownerId)
                    {
                        tag[3].SetActive(true);
                        tagText[3].text = ResourceManager.TextDatabase.GetCommonText("CharacterTagInCurrentRoom");
                    }
                    else if (chrRooms != null && System.Array.FindIndex(chrRooms, c => c.Id == Id) >= 0)
                    {
                        tag[3].SetActive(true);
                        tagText[3].text = ResourceManager.TextDatabase.GetCommonText("CharacterTagInOtherRoom");
                    }
                }
            }

            unitInfo = ResourceManager.CharacterDatabase.GetUnitData(Id);
            if (unitInfo != null)
            {
                SetLevelText(string.Format(levelPrefix, unitInfo.variant.Level));
            }

            if (chrSelect != null)
            {
                // The X mark from CheckPairingNg appears only on table and folder cells.
                if (chrFolder != null || chrTable != null)
                {
                    ActivateXMark(chrSelect.CheckPairingNg(Id));
                }

                if ((tag.Length >= 6) && (tag[5] != null))
                {
                    // The level-cap tag lights once the variant level reaches MaxLevel.
                    tag[5].SetActive(unitInfo.variant.Level >= unitInfo.variant.MaxLevel);
                }
            }
        }

        /// <summary>
        /// The gauge's grandparent is toggled, so its whole container hides together with the level
        /// text.
        /// </summary>
        public void ActivateLevelText(bool active)
        {
            if (levelText != null)
            {
                levelText.gameObject.SetActive(active);
            }
            if (bondsGauge != null)
            {
                bondsGauge.transform.parent.parent.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Detail-screen icons keep their level text unchanged.
        /// </summary>
        public void SetLevelText(string text)
        {
            if (chrDetail != null)
            {
                return;
            }

            if (levelText != null)
            {
                levelText.text = text;
            }
        }

        public void ActivateGuestTag(bool active)
        {
            if (tag.Length >= 5 && tag[4] != null)
            {
                tag[4].SetActive(active);
            }
        }

        public void ActivateLevelUnlockTag(bool active)
        {
            if (tag.Length >= 6 && tag[5] != null)
            {
                tag[5].SetActive(active);
            }
        }

        /// <summary>
        /// Puts a number in place of the level: the number text is shown and the level text hidden.
        /// </summary>
        public void SetNumText(string text)
        {
            if (numText != null)
            {
                numText.text = text;
                numText.gameObject.SetActive(true);
                if (levelText != null)
                {
                    levelText.gameObject.SetActive(false);
                }
            }
        }

        public void ActivateXMark(bool active)
        {
            if (xmark != null)
            {
                xmark.SetActive(active);
            }
        }

        /// <summary>
        /// Backgrounds change only for a table cell with a select owner, or for the change screen.
        /// Colours map to sprite indexes 0 to 8, and any other enum value leaves the background
        /// alone. When chrSelect is set, its sprites win over chrChange's.
        /// </summary>
        public void SetPanelColor(EPanelColor c)
        {
            if ((chrSelect != null && chrTable != null) || (chrChange != null))
            {
                if (imageBg != null)
                {
                    int colorIndex = -1;
                    switch (c)
                    {
                        case EPanelColor.Red: colorIndex = 0; break;
                        case EPanelColor.Orange: colorIndex = 1; break;
                        case EPanelColor.Yellow: colorIndex = 2; break;
                        case EPanelColor.Green: colorIndex = 3; break;
                        case EPanelColor.Blue: colorIndex = 4; break;
                        case EPanelColor.Purple: colorIndex = 5; break;
                        case EPanelColor.Pink: colorIndex = 6; break;
                        case EPanelColor.White: colorIndex = 7; break;
                        case EPanelColor.Black: colorIndex = 8; break;
                    }

                    if (colorIndex >= 0)
                    {
                        if (chrSelect != null)
                        {
                            imageBg.sprite = chrSelect.colorSprite[colorIndex];
                        }
                        else if (chrChange != null)
                        {
                            imageBg.sprite = chrChange.colorSprite[colorIndex];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While dragging, each frame covers half the remaining gap, so 100 units becomes 50, then
        /// 25. The step is per frame, not per second.
        /// </summary>
        void Update()
        {
            if (IsDragging)
            {
                Vector3 p = transform.position;
                Vector3 v = (dstPos - p) * 0.5f;
                transform.position += v;
            }

            // The wobble pauses while the icon is under the drag root. intr drops 2.5 per second,
            // so a value of 1.0 lasts 0.4 s. X and Y scale swing in opposite phase by up to 0.1,
            // and both come back to orgSca when intr reaches 0.
            if (intr > 0)
            {
                if (dragRoot == null || transform.parent != dragRoot.transform)
                {
                    intr -= 2.5f * Time.deltaTime;
                    if (intr < 0)
                    {
                        intr = 0;
                    }

                    float x = intr * Mathf.PI * 2;
                    var s = new Vector3(
                        orgSca.x - Mathf.Sin(x) * 0.1f,
                        orgSca.y - Mathf.Sin(x + Mathf.PI) * 0.1f,
                        orgSca.z
                        );
                    transform.localScale = s;
                }
            }
        }

        /// <summary>
        /// Resets drag state and stores the drop-back position, unless the icon is already under
        /// the drag root during a swap. chrSelect must be set whenever one of these owners is.
        /// </summary>
        public void OnBeginDrag(PointerEventData pointerEventData)
        {
            if (chrSimple != null || chrTable != null || chrFolder != null)
            {
                if (dragRoot == null || transform.parent != dragRoot.transform)
                {
                    dragStat = 0;
                    chrSelect.dragIcon = null;

                    orgPos = transform.position;
                }
            }
        }

        /// <summary>
        /// Wobble timer in cycles; Update counts it down to 0.
        /// </summary>
        float intr;
        int dragStat = 0;
        /// <summary>
        /// Shadow added for the drag and destroyed in OnEndDrag.
        /// </summary>
        Shadow dragShadow;

        /// <summary>
        /// Decides the drag once per gesture, while dragStat is 0. Dialogs, an open detail window
        /// or a swap in progress block the decision.
        /// </summary>
        public void OnDrag(PointerEventData pointerEventData)
        {
            bool blocked = EngineSingleton<AppClient>.Instance.IsDialogActive
                || (chrSelect != null && chrSelect.IsOpenDetailWindow)
                || (dragRoot != null && transform.parent == dragRoot.transform);

            if (!blocked && dragStat == 0)
            {
                if (chrSimple != null)
                {
                    dragStat = 1;
                }
                else if ((chrTable != null && !chrTable.PageMoving) || chrFolder != null)
                {
                    // A table cell or folder cell starts a drag only when the move from the
                    // pointer-down point rises more than 10 degrees (PI/18) above horizontal. A
                    // move of (0.1, 0.05) gives about 26.6 degrees and drags. A move of (0.1,
                    // 0.01) gives about 5.7 degrees, and any downward move is negative, so both
                    // get -1 and leave the swipe to the list.
                    Vector3 z = Engine.UiCamera.ScreenToViewportPoint(pointerEventData.position);
                    Vector2 zz = z - org;

                    float xx = Mathf.Abs(zz.x);
                    float yy = zz.y;
                    float ra = Mathf.Atan2(yy, xx);
                    if (ra > Mathf.PI / 18.0f)
                    {
                        dragStat = 1;
                    }
                    else
                    {
                        dragStat = -1;
                    }
                }

                if (dragStat > 0)
                {
                    chrSelect.dragIcon = this;

                    Vector3 px = Engine.UiCamera.ScreenToWorldPoint(pointerEventData.position);
                    px.z = transform.position.z;
                    // Called with one argument, SetParent keeps the world position, so the icon
                    // moves under the shared root without jumping.
                    transform.SetParent(dragRoot.transform);

                    // Add shadow.
                    GameObject objShadow = imageBg != null ? imageBg.gameObject : image.gameObject;
                    dragShadow = objShadow.GetComponent<Shadow>();
                    if (dragShadow == null)
                    {
                        dragShadow = objShadow.AddComponent<Shadow>();
                    }
                    var distance = dragShadow.effectDistance;
                    distance.x = 10.0f;
                    distance.y = -10.0f;
                    dragShadow.effectDistance = distance;

                    if (chrSelect != null)
                    {
                        if (chrFolder != null || chrTable != null)
                        {
                            ActivateXMark(false);

                            // When the dragged card shares a folder with the leader but is not the
                            // leader, the sub slot shows an X, and the same holds the other way
                            // round; OnEndDrag clears both marks.
                            ulong folder = Id / 10000;
                            if (chrSelect.Leader.Id != Id && (chrSelect.Leader.Id / 10000) == folder)
                            {
                                chrSelect.Sub.ActivateXMark(true);
                            }
                            if (chrSelect.Sub.Id != Id && (chrSelect.Sub.Id / 10000) == folder)
                            {
                                chrSelect.Leader.ActivateXMark(true);
                            }
                        }
                    }
                }
            }

            // Each drag frame aims 40 world units above the pointer at the icon's own depth;
            // Update does the easing.
            if (dragStat > 0)
            {
                Vector3 px = Engine.UiCamera.ScreenToWorldPoint(pointerEventData.position);
                px.y += 40;
                px.z = transform.position.z;
                dstPos = px;
            }
        }

        /// <summary>
        /// A real drag puts the icon back under its saved parent and position and removes the
        /// shadow. Every ending resets dragStat, clears the selected drag icon, notifies the first
        /// owner found, and restores the X marks.
        /// </summary>
        public void OnEndDrag(PointerEventData pointerEventData)
        {
            if (chrSimple != null || chrTable != null || chrFolder != null)
            {
                if (dragStat > 0)
                {
                    transform.SetParent(orgRoot);
                    transform.position = orgPos;

                    if (dragShadow != null)
                    {
                        Destroy(dragShadow);
                        dragShadow = null;
                    }
                }
                dragStat = 0;

                chrSelect.dragIcon = null;

                if (chrTable != null)
                {
                    chrTable.OnEndDrag();
                }
                else if (chrFolder != null)
                {
                    chrFolder.OnEndDrag();
                }
                else if (chrDetail != null)
                {
                    chrDetail.OnEndDrag();
                }

                if (chrSelect != null)
                {
                    if (chrFolder != null || chrTable != null)
                    {
                        ActivateXMark(chrSelect.CheckPairingNg(Id));

                        chrSelect.Leader.ActivateXMark(false);
                        chrSelect.Sub.ActivateXMark(false);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the press point for the angle test in OnDrag, then forwards the event to the
        /// first owner present.
        /// </summary>
        public void OnPointerDown(BaseEventData eventData)
        {
            org = Engine.UiCamera.ScreenToViewportPoint((eventData as PointerEventData).position);

            if (chrTable != null)
            {
                chrTable.OnPointerDown(eventData, Id, isFolder);
            }
            else if (chrFolder != null)
            {
                chrFolder.OnPointerDown(eventData, Id);
            }
            else if (chrDetail != null)
            {
                chrDetail.OnPointerDown(eventData);
            }
            else if (chrChange != null)
            {
                chrChange.OnPointerDown(eventData);
            }
        }

        public void OnPointerUp(BaseEventData eventData)
        {
            if (chrTable != null)
            {
                chrTable.OnPointerUp(eventData);
            }
            else if (chrFolder != null)
            {
                chrFolder.OnPointerUp(eventData);
            }
            else if (chrDetail != null)
            {
                chrDetail.OnPointerUp(eventData);
            }
            else if (chrChange != null)
            {
                chrChange.OnPointerUp(eventData);
            }
        }

        /// <summary>
        /// The EventTrigger begin-drag only tells the folder owner that the pointer moved.
        /// </summary>
        public void OnBeginDrag(BaseEventData eventData)
        {
            if (chrFolder != null)
            {
                chrFolder.OnPointerMove();
            }
        }

        /// <summary>
        /// Table and folder clicks are ignored while any icon is marked as dragging. A table cell
        /// in folder mode opens the folder instead of selecting.
        /// </summary>
        public void OnPointerClick(BaseEventData eventData)
        {
            if (chrSimple != null)
            {
                chrSimple.OnPointerClick(eventData);
            }
            else if (chrTable != null && chrSelect.dragIcon == null)
            {
                if (isFolder)
                {
                    chrTable.OpenFolder(Id);
                }
                else
                {
                    chrTable.SetSelected(Id);
                }
            }
            else if (chrFolder != null && chrSelect.dragIcon == null)
            {
                chrFolder.SetSelected(Id);
            }
            else if (chrDetail != null)
            {
                chrDetail.SetSelected(Id);
            }
            else if (chrChange != null)
            {
                chrChange.SetSelected(Id);
            }
        }

        public void OnPointerMove()
        {
        }

        public IEnumerator swapmove(Vector3 a, Vector3 b)
        {
            // The move is skipped while the icon is already under dragRoot; during it the icon is
            // lifted above the lists when dragRoot exists and returned to orgRoot at the end.
            if (dragRoot == null || transform.parent != dragRoot.transform)
            {
                if (dragRoot != null) transform.SetParent(dragRoot.transform);

                // Speed 5 per second makes the move last 0.2 s. The sine gives an ease-out: at t =
                // 0.5 the icon is sin(PI/4), about 70.7% of the way.
                float t = 0;
                while (t < 1)
                {
                    t += 5 * Time.deltaTime;
                    if (t > 1)
                    {
                        t = 1;
                    }
                    transform.position = Vector3.Lerp(a, b, Mathf.Sin(t * Mathf.PI / 2.0f));
                    yield return null;
                }

                transform.SetParent(orgRoot);
            }
        }

        /// <summary>
        /// Spinner handle from Start, set to null once setId stops it.
        /// </summary>
        Coroutine coRot;
        /// <summary>
        /// Set at the end of Start; Setup waits on it before setId.
        /// </summary>
        bool started;
    }
}
