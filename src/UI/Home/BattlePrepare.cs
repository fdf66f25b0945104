/*
 * Drives the pre-battle page: it shows the player's leader and sub characters and the chosen enemy
 * as 3D models, lets the player toggle four boost items paid with tickets or coins, and sends the
 * battle start request. Start, and OnEnable on later visits, first picks the enemy, then loads
 * models per slot, reloading only slots whose unit id changed. Each BattlePrepareItem reports
 * toggles back through OnClickedItem. The BattleStart button spends the items and one stamina,
 * stores the enemy and boost choices in PlayerData, and runs startBattle. The coStartBattle field
 * guards against overlapping starts, including across the stamina refill dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;



namespace UI.Home
{
    /// <summary>
    /// Page shown before a battle; IsReady is set only at the end of Start, so OnEnable does its
    /// refresh work only on later activations, not on the first one.
    /// </summary>
    public class BattlePrepare : PageBase
    {
        public Sprite iconCoin;
        public Sprite[] iconTicket;
        public TextMeshProUGUI enemyName;
        public TextMeshProUGUI stageDesc;
        public TextMeshProUGUI itemDesc;
        public TextMeshProUGUI textAtkPower;
        public TextMeshProUGUI mansionBuff;
        public Transform[] modelRootLeader;
        public Transform[] modelRootSub;
        public Transform[] modelRootEnemy1_1;
        public Transform[] modelRootEnemy2_1;
        public Transform[] modelRootEnemy2;
        /// <summary>
        /// Set in loadModel to whichever of modelRootEnemy1_1 (single enemy) or modelRootEnemy2_1
        /// (two enemies) is in use; index 0 takes the character model and index 1 its stand.
        /// </summary>
        private Transform[] modelRootEnemy1;
        public Text[] levelText;
        public GameObject bossTag;
        public GameObject auraPrefab;
        private StandAttack standAura;
        private EPanelColor auraColor;
        public Animator startAnim;
        public Transform itemRoot;
        public Button helpButton;
        /// <summary>
        /// Instantiated models by slot: 0 and 1 are the leader and its stand, 2 and 3 the sub and
        /// its stand, 4 and 5 the first enemy and its stand, 6 and 7 the second enemy and its
        /// stand; a ModelType k starts at slot k*2.
        /// </summary>
        private GameObject[] modelObj;
        private BattlePrepareItem[] boostItem;
        /// <summary>
        /// Unit ids last loaded per ModelType; they start as zeros, so the first loadModel for any
        /// non-zero id reloads.
        /// </summary>
        ulong[] org_id;
        /// <summary>
        /// Wanted unit ids per ModelType, indexed Leader 0, Sub 1, Enemy 2; loadModel compares each
        /// with org_id.
        /// </summary>
        ulong[] cur_id;
        enum ModelType
        {
            Leader = 0,
            Sub = 1,
            Enemy = 2,
        }
        private UITutorial tutorial;

        /// <summary>
        /// Text keys for item descriptions: entries 0 to 3 belong to the item with that id, and
        /// entry 4 is shown when an item is switched off.
        /// </summary>
        static string[] itemDescKey = new string[]
        {
            "BoostItem01Desc",
            "BoostItem02Desc",
            "BoostItem03Desc",
            "BoostItem04Desc",
            "BoostItemDefaultDesc",
        };

        private ulong enemyId;
        private int enemyLevel;
        /// <summary>
        /// Holds the startBattle coroutine from the BattleStart press until the request ends or is
        /// abandoned; while it is non-null, further BattleStart presses return at once.
        /// </summary>
        private IEnumerator coStartBattle;
        /// <summary>
        /// Id of the story card whose banner is shown; it is 0 until setStoryCardBanner runs, and
        /// it is the story_card_id sent in the start request.
        /// </summary>
        private int cardId;
        public const float DIALOG_OZ = -20;
        /// <summary>
        /// Makes loadStoryCardEnemy call AppClient.LoadStoryCardEnemy only once per page instance.
        /// </summary>
        private bool loadCardEnemy;
        /// <summary>
        /// Player experience taken just before the battle starts, kept static so it outlives this
        /// page.
        /// </summary>
        public static ulong ExpPrev;

        private void Start()
        {
            tutorial = HomeScene.Instance.Tutorial;
            StartCoroutine(setStoryCardBanner());
            loadStoryCardEnemy();

            var playerData = ResourceManager.PlayerData;

            setPowerText();

            // Items are found as children of itemRoot in hierarchy order, and that order becomes
            // the item id 0 to 3 used for ticket counts, prices, icons and description keys.
            boostItem = itemRoot.GetComponentsInChildren<BattlePrepareItem>();
            if (boostItem != null)
            {
                for (var i = 0; i < boostItem.Length; ++i)
                {
                    boostItem[i].Reset();
                }
            }

            // An item with tickets gets its ticket count passed as the price, plus the matching
            // ticket icon, so its label shows the tickets left; for example, 3 tickets shows 3. An
            // item without tickets gets the global coin price and the coin icon.
            var tickets = new int[]{
                playerData.BoostTicket1,
                playerData.BoostTicket2,
                playerData.BoostTicket3,
                playerData.BoostTicket4,
            };
            for (var i = 0; i < boostItem.Length; ++i)
            {
                if (tickets[i] > 0)
                {
                    boostItem[i].Setup(this, i, tickets[i], iconTicket[i]);
                }
                else
                {
                    boostItem[i].Setup(this, i, ResourceManager.GlobalDatabase.GetGlobalSettings().Price[i], iconCoin);
                }
            }


            modelObj = new GameObject[10];//4だと4体目だけ強制的に残ったまま表示されてしまう現象を回避(同じキャラ二体インスタンスを入れ込むため)

            var nofLevelText = levelText.Length;
            for (var i = 0; i < nofLevelText; ++i)
            {
                levelText[i].text = "0";
            }
            // Hidden before setupEnemy, which turns it on only for a mission boss; loadModel reads
            // it to decide whether the enemy gets the aura.
            bossTag.SetActive(false);

            // setupEnemy must run before cur_id is built, since it fills enemyId.
            setupEnemy();
            org_id = new ulong[nofLevelText];
            cur_id = new ulong[]
            {
                ResourceManager.PlayerData.LeaderCharaID,
                ResourceManager.PlayerData.SubCharaID,
                enemyId,
            };
            // One loadModel coroutine is started per ModelType, cast from the loop index.
            for (var i = 0; i < nofLevelText; ++i)
            {
                StartCoroutine(loadModel((ModelType)i));
            }

            helpButton.onClick.AddListener(
                () =>
                {
                    onClickedHelp(true);
                });

            IsReady = true;
        }

        /// <summary>
        /// Opens the help overlay without a click sound, only outside the main tutorial and only
        /// when the spot tutorial check reports false.
        /// </summary>
        public override void OpenSpotTutorial()
        {
            if (tutorial == null && AppClient.SpotTutorial.CheckBattlePreparation() == false)
            {
                onClickedHelp(false);
                return;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Skipped on the first activation, where Start does the same work; on later returns
            // the banner, the enemy and any changed models are refreshed.
            if (IsReady)
            {
                StartCoroutine(setStoryCardBanner());
                loadStoryCardEnemy();
                setupEnemy();
                // Refilled in place so loadModel sees changed leader, sub or enemy ids against
                // org_id; unchanged ids only refresh the level and power texts.
                if (cur_id != null)
                {
                    cur_id[0] = ResourceManager.PlayerData.LeaderCharaID;
                    cur_id[1] = ResourceManager.PlayerData.SubCharaID;
                    cur_id[2] = enemyId;
                    for (int i = 0; i < cur_id.Length; ++i)
                    {
                        StartCoroutine(loadModel((ModelType)i));
                    }
                }

                // Restarts the boss aura loop with the color saved when the aura was created.
                if (standAura != null)
                {
                    standAura.ShowAuraOnly(auraColor, "StandAttackLoop");
                }
            }
        }

        private void loadStoryCardEnemy()
        {
            if (loadCardEnemy)
            {
                return;
            }
            AppClient.LoadStoryCardEnemy();
            loadCardEnemy = true;
        }

        /// <summary>
        /// Chooses enemyId and enemyLevel in this order: the mansion tutorial's fixed enemy at its
        /// minimum level; an override enemy from AppOptions at the override level; the current
        /// mission's enemy with its level and boss flag; otherwise a story-card enemy at the card
        /// level.
        /// </summary>
        private void setupEnemy()
        {
            StoryCardInfo card = ResourceManager.StoryCardDatabase.GetCurrentCard();
            MissionIndex missionIndex = ResourceManager.StoryCardDatabase.GetMissionIndex(card, card.progress.mission_idx);
            MissionInfo mission = ResourceManager.StoryCardDatabase.GetMission(missionIndex.Id);
            bool isBoss = false;
            // Looked up first; a null result means no override applies, and the tutorial branch
            // replaces it anyway.
            EnemyData enemyData = ResourceManager.CharacterDatabase.GetEnemyData(AppClient.AppOptions.EnemyOverrideID);

            if(tutorial != null && tutorial.IsMansion)
            {
                enemyData = ResourceManager.CharacterDatabase.GetEnemyData(ResourceManager.GlobalDatabase.GetGlobalSettings().TutorialEnemy3Id);
                // If the tutorial enemy is missing, enemyId and enemyLevel keep their previous
                // values.
                if (enemyData != null)
                {
                    enemyId = enemyData.EnemyId;
                    enemyLevel = enemyData.LevelMin;
                }
            }
            else if (enemyData != null)
            {
                enemyId = enemyData.EnemyId;
                enemyLevel = AppClient.AppOptions.EnemyOverrideLevel;
            }
            else if(missionIndex.EnemyId > 0)
            {
                enemyId = missionIndex.EnemyId;
                enemyLevel =missionIndex.EnemyLevel;
                // Only this branch can mark the enemy as a boss; every other branch leaves bossTag
                // off.
                isBoss = ResourceManager.StoryCardDatabase.IsCurrentEnemyBoss();
            }
            else
            {
                // A story-card enemy already stored for this card is reused, so reopening the page
                // shows the same enemy until OnClicked clears the store at battle start.
                var storyCardEnemy = AppClient.GetStoryCardEnemy(card.Id);
                if (storyCardEnemy != null)
                {
                    enemyId = storyCardEnemy.enemy_id;
                }
                else
                {
                    // With no stored enemy, one is drawn from the list for the card's mode, or
                    // from the debug list when that list is empty. It is then stored and saved for
                    // later visits.
                    EnemyData[] enemyList = ResourceManager.CharacterDatabase.GetEnemyList((int)card.CardMode);
                    if (enemyList == null || enemyList.Length == 0)
                    {
                        enemyList = ResourceManager.CharacterDatabase.DebugGetEnemyList();
                    }
                    int index = UnityEngine.Random.Range(0, enemyList.Length - 1);
                    enemyId = enemyList[index].EnemyId;

                    AppClient.SetStoryCardEnemy(card.Id, enemyId);
                    AppClient.SaveStoryCardEnemy();
                }

                enemyLevel = card.CardLevel;
            }

            if (bossTag != null)
            {
                bossTag.SetActive(isBoss);
            }
        }

        /// <summary>
        /// Loads the models for one ModelType. When the wanted id differs from the last loaded one,
        /// the old slots are destroyed, the new loads start in parallel, and the coroutine then
        /// waits for each in turn. Otherwise only the level and power texts are refreshed, and only
        /// for leader and sub.
        /// </summary>
        private IEnumerator loadModel(ModelType type)
        {
            var k = (int)type;
            if (cur_id[k] != org_id[k])
            {
                // The character and stand slots of this type are cleared; for the enemy this also
                // covers the second enemy's slots 6 and 7.
                for (var i = k * 2; i <= k * 2 + (type == ModelType.Enemy ? 3 : 1); ++i)
                {
                    if (modelObj[i] != null)
                    {
                        Destroy(modelObj[i], 0);
                        modelObj[i] = null;
                    }
                }
                var coLoad = new List<Coroutine>();
                // org_id is updated before loading finishes, so a second call for the same id
                // during loading falls into the refresh branch.
                var unit_id = org_id[k] = cur_id[k];
                switch (type)
                {
                    case ModelType.Leader:
                    case ModelType.Sub:
                        // Index 0 of the root array holds the character and index 1 its stand; for
                        // Sub (k = 1) they fill slots 2 and 3.
                        var modelRoot = (type == ModelType.Leader) ? modelRootLeader : modelRootSub;
                        var unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
                        {
                            if (unitInfo != null)
                            {
                                var modelName = ResourceManager.CharacterDatabase.GetCharaModelName(unitInfo.Id);
                                coLoad.Add(StartCoroutine(loadModelOne(modelName, modelRoot[0], k * 2)));
                                levelText[k].text = unitInfo.variant.Level.ToString();
                            }
                        }

                        if ((unitInfo != null) && (unitInfo.HasStand))
                        {
                            var modelName = ResourceManager.CharacterDatabase.GetStandModelName(unitInfo.Id);
                            coLoad.Add(StartCoroutine(loadModelOne(modelName, modelRoot[1], k * 2 + 1)));
                        }
                        setPowerText();
                        break;
                    case ModelType.Enemy:
                        // Any old boss aura is removed before the new enemy loads; loadModelOne
                        // makes a new one only if bossTag is active.
                        if (standAura != null)
                        {
                            Destroy(standAura.gameObject);
                            standAura = null;
                        }
                        var data = ResourceManager.CharacterDatabase.GetEnemyData(enemyId);
                        // A non-zero second visual id selects the two-enemy layout, whose parent
                        // is shown while the single-enemy parent is hidden; otherwise the reverse
                        // applies.
                        if (data.VisualId2 > 0)
                        {
                            modelRootEnemy1 = modelRootEnemy2_1;
                            modelRootEnemy2_1[0].parent.gameObject.SetActive(true);
                            modelRootEnemy1_1[0].parent.gameObject.SetActive(false);
                        }
                        else
                        {
                            modelRootEnemy1 = modelRootEnemy1_1;
                            modelRootEnemy1_1[0].parent.gameObject.SetActive(true);
                            modelRootEnemy2_1[0].parent.gameObject.SetActive(false);
                        }
                        {
                            unitInfo = ResourceManager.CharacterDatabase.GetUnitData(data.VisualId1);
                            var modelName = ResourceManager.CharacterDatabase.GetCharaModelName(data.FilePrefix);
                            // The first enemy goes in slot 4; bossTag, set earlier by setupEnemy,
                            // decides whether it gets the aura, and the unit's panel color tints
                            // that aura.
                            coLoad.Add(StartCoroutine(loadModelOne(modelName, modelRootEnemy1[0], k * 2, bossTag.activeSelf, unitInfo.UnitPanelColorType)));
                            levelText[k].text = enemyLevel.ToString();
                            if (enemyName != null)
                            {
                                enemyName.text = data.Name;
                            }
                            if (stageDesc != null)
                            {
                                stageDesc.text = data.StageText;
                                // The stage panel is hidden when the enemy has no stage text.
                                stageDesc.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(stageDesc.text));
                            }

                            if ((unitInfo != null) && (unitInfo.HasStand))
                            {
                                var modelName1 = ResourceManager.CharacterDatabase.GetStandModelName(unitInfo.Id);
                                coLoad.Add(StartCoroutine(loadModelOne(modelName1, modelRootEnemy1[1], k * 2 + 1)));
                            }

                            // The second enemy and its stand use modelRootEnemy2 and slots 6 and
                            // 7.
                            if (data.VisualId2 > 0)
                            {
                                var unitInfo2 = ResourceManager.CharacterDatabase.GetUnitData(data.VisualId2);
                                {
                                    var modelName2 = ResourceManager.CharacterDatabase.GetCharaModelName(data.FilePrefix2);
                                    coLoad.Add(StartCoroutine(loadModelOne(modelName2, modelRootEnemy2[0], k * 2 + 2)));
                                }
                                if ((unitInfo2 != null) && (unitInfo2.HasStand))
                                {
                                    var modelName3 = ResourceManager.CharacterDatabase.GetStandModelName(unitInfo2.Id);
                                    coLoad.Add(StartCoroutine(loadModelOne(modelName3, modelRootEnemy2[1], k * 2 + 3)));
                                }
                            }
                            if (standAura != null)
                            {
                                Destroy(standAura.gameObject);
                                standAura = null;
                            }
                        }

                        break;
                }

                // Waiting on each started coroutine in order ends this coroutine only after every
                // model of this type is placed.
                var len = coLoad.Count;
                for (var i = 0; i < len; ++i)
                {
                    yield return coLoad[i];
                }
            }
            else
            {
                // Same id as before: the model stays, but for leader and sub the level text and
                // attack power are re-read from current data.
                if ((type == ModelType.Leader) || (type == ModelType.Sub))
                {
                    var unit_id = cur_id[k];
                    var unitInfo = ResourceManager.CharacterDatabase.GetUnitData(unit_id);
                    if (unitInfo != null)
                    {
                        levelText[k].text = unitInfo.variant.Level.ToString();
                    }
                    setPowerText();
                }
            }
        }

        /// <summary>
        /// Loads one model asset asynchronously and instantiates it under parent, keeping its local
        /// transform. It then starts the BattleWait motion, adds a soft shadow and stores the
        /// object in modelObj[k]; for a boss it also adds the aura.
        /// </summary>
        private IEnumerator loadModelOne(string modelName, Transform parent, int k, bool isBoss = false, EPanelColor panelColor = EPanelColor.None)
        {
            var res = ResourceManager.LoadAssetAsync<GameObject>(modelName);
            yield return new WaitUntil(() => res.IsDone);

            var src = res.GetAsset<GameObject>();
            var obj = Instantiate(src, parent, false);

            // The model is pushed 10000 units back in local z until its motion plays, then
            // returned to the same position, so it doesn't appear before it is animated.
            var _pos = obj.transform.localPosition;
            _pos.z -= 10000;
            obj.transform.localPosition = _pos;
            var controller = obj.GetComponent<CharaController>();
            var motion = ECharaMotion.BattleWait;
            controller.LoadModelForMotion(motion);
            // LoadModelForMotion fills in the model data later, so the coroutine polls until it
            // exists.
            yield return new WaitUntil(() => controller.GetModelData(motion) != null);
            var model = controller.GetModelData(motion).gameObject;

            model.SetActive(true);
            controller.PlayMotion(motion);

            // The shadow's x offset scales with the ratio of virtual to base screen height; for
            // example, virtual 2560 over base 1280 gives 12 * 2 = 24.
            var sx = 12 * (Engine.ScreenManager.VirtualGameHeight / Engine.ScreenManager.BaseGameHeight);
            var sy = 4;
            var sz = -10;
            var shadowCharacter = model.AddComponent<UIShadowCharacter>();
            shadowCharacter.SetOffset(-sx, sy, -sz);
            // Slots below 4 are the player's side, where the shadow gets (-sx, 4, 10); enemy slots
            // 4 and up get it mirrored as (sx, 4, -10).
            if (k < 4)
            {
                shadowCharacter.SetOffset(-sx, sy, -sz);
            }
            else if(k >= 4)
            {
                shadowCharacter.SetOffset(sx, sy, sz);
            }
            shadowCharacter.SetColor(0, 0, 0, 0.2f);

            // Stored before the motion wait, so OnDestroy or a later reload can remove the object
            // while it is still starting up.
            modelObj[k] = obj;

            yield return new WaitUntil(() => controller.IsPlayingSuccessfully);

            _pos.z += 10000;
            obj.transform.localPosition = _pos;

            // プレイヤー名パネルの上に出す特殊エフェクトは、通常FGeachのプレハブには含まれていない為
            // ここで生成する 
            if(isBoss)
            {
                // 「親」の「オブジェクト」に読み込んだプレハブを紐づける
                // this.gameObject は生成部分にて決まっているので、これでプレハブを直接格納できる
                obj = Instantiate(auraPrefab, parent, false);

                // 出来上がったプレハブが持つスクリプトの情報を格納する
                standAura = obj.GetComponent<StandAttack>();

                // エフェクト再生
                standAura.SetSize(1 / obj.transform.lossyScale.x * 1.2f);
                // SetSize above divides by the aura's world x scale to cancel it; for example, a
                // lossy x scale of 0.5 gives 1 / 0.5 * 1.2 = 2.4. The aura is then raised 0.5 in
                // local y.
                Vector3 _aurapos = obj.transform.localPosition;
                _aurapos.y += 0.5f; 
                obj.transform.localPosition = _aurapos;
                // The color is kept so OnEnable can replay the aura loop when the page is shown
                // again.
                auraColor = panelColor;

                standAura.ShowAuraOnly(auraColor, "StandAttackLoop");
            }
        }

        /// <summary>
        /// Refreshes the attack power and mansion bonus labels from PlayerData. It is called after
        /// unit loads and after boost item 0 changes, so the labels follow the stored boost values.
        /// </summary>
        private void setPowerText()
        {
            textAtkPower.text = ResourceManager.PlayerData
                .CalculateCharaAtkPower(false, 0, 0).ToString();
            mansionBuff.text = string.Format(ResourceManager.TextDatabase.GetCommonText("BattleBonus"), ResourceManager.PlayerData.GetMansionBuffPercent());
        }

        /// <summary>
        /// Updates the header banner and progress text only when the current story card differs
        /// from cardId, so repeated activations on the same card skip the sprite load.
        /// </summary>
        private IEnumerator setStoryCardBanner()
        {
            StoryCardInfo card = ResourceManager.StoryCardDatabase.GetCurrentCard();
            if (cardId != card.Id)
            {
                var res = card.LoadBannerSprite();
                yield return new WaitUntil(() => res.IsDone);
                HomeScene.Instance.uiHeader.storyCardBanner.sprite = res.GetAsset<Sprite>();
                cardId = card.Id;

                StoryCardInfo[] groupCards = ResourceManager.StoryCardDatabase.GetCardAllByGroupId(card.GroupId);
                // Position of the card inside its group, shown one-based; for example, the third
                // of five cards yields 3 and 5 for the format.
                int idx = System.Array.FindIndex(groupCards, (c) =>
                {
                    return (c.Id == card.Id);
                });
                HomeScene.Instance.uiHeader.storyCardProgress.text = string.Format(ResourceManager.TextDatabase.GetCommonText("StoryCardProgress"), idx + 1, groupCards.Length);
            }
        }

        /// <summary>
        /// Called by a BattlePrepareItem after a successful toggle. The description shows the
        /// toggled item's text when it is on and the default text when it is off.
        /// </summary>
        public void OnClickedItem(int id, bool is_on)
        {
            HomeScene.PlaySound(SoundId.SE_0070_Toggle, false);
            if (is_on == true)
            {
                itemDesc.text = ResourceManager.TextDatabase.GetCommonText(itemDescKey[id]);
            }
            else
            {
                itemDesc.text = ResourceManager.TextDatabase.GetCommonText(itemDescKey[4]);
            }

            // Only item 0 reflects its toggle here, as 1 for coins or 2 for a ticket while it is
            // on. Items 1 to 3 pass their ConsumeStat, which only Use sets. setPowerText then
            // recomputes from the stored values.
            if (id == 0)
            {
                ResourceManager.PlayerData.SetBoost(new int[]{
                    boostItem[0].GetConsumeStat(),
                    boostItem[1].ConsumeStat,
                    boostItem[2].ConsumeStat,
                    boostItem[3].ConsumeStat,
                });
                
                //ここでBPへの復元処理を書くとアイテムを元に戻さずに戦闘に移行できるバグが発生するので別の場所に移設する
                setPowerText();
            }
        }

        /// <summary>
        /// Handles footer buttons: Back and Character only set Selected, and BattleStart runs the
        /// start sequence.
        /// </summary>
        public override void OnClicked(HomeScene.ButtonId id)
        {
            switch (id)
            {
                case HomeScene.ButtonId.Back:
                    Selected = PageId.Mansion;
                    break;

                case HomeScene.ButtonId.BattleStart:
                    // Both leader and sub must resolve to unit data before anything is spent.
                    if (ResourceManager.CharacterDatabase.GetUnitData(ResourceManager.PlayerData.LeaderCharaID) == null || ResourceManager.CharacterDatabase.GetUnitData(ResourceManager.PlayerData.SubCharaID) == null)
                    {
                        return;
                    }

                    if (coStartBattle != null)
                    {
                        return;
                    }

                    // Nothing starts while a page change is pending, the battle's own included.
                    if (Selected != PageId.None)
                    {
                        return;
                    }
                    
                    // Assigned before the stamina check, so presses while the refill dialog is
                    // open are rejected by the coStartBattle check above.
                    coStartBattle = startBattle();
                    PlayerData playerData = ResourceManager.PlayerData;

                    // Stamina is checked before any boost item is spent or the enemy and boosts
                    // are stored. With no stamina the refill dialog opens instead; after a
                    // confirmed refill this same branch runs again with coStartBattle cleared.
                    if (playerData.Stamina <= 0)
                    {
                        StartCoroutine(lessStamina(playerData));
                        return;
                    }

                    // Each switched-on item is consumed: a ticket item spends one ticket and gets
                    // ConsumeStat 2, and a coin item, already paid when toggled, gets 1. Items are
                    // indexed 0 to 3, so four are expected.
                    for (var i = 0; i < 4; ++i)
                    {
                        if (boostItem[i].IsOn)
                        {
                            if (boostItem[i].Use())
                            {
                            }
                        }
                    }

                    // In the tutorial, the default leader and sub replace the player's choice
                    // before the battle data is saved.
                    if (tutorial != null)
                    {
                        playerData.SetLeaderCharaID(AppSettings.DefaultUnit.Leader);
                        playerData.SetSubCharaID(AppSettings.DefaultUnit.Sub);
                    }

                    playerData.SetEnemyID(enemyId);
                    playerData.SetEnemyLevel(enemyLevel);
                    // Unlike OnClickedItem, all four entries come from ConsumeStat as left by Use,
                    // so a switched-off item sends 0 unless an earlier Use on it set a value.
                    playerData.SetBoost(new int[]{
                        boostItem[0].ConsumeStat,
                        boostItem[1].ConsumeStat,
                        boostItem[2].ConsumeStat,
                        boostItem[3].ConsumeStat,
                    });

                    ExpPrev = playerData.Exp;

                    // One stamina is spent locally before the server request. PopulateOtherCharas
                    // runs before startBattle, which reads UseCharaIDs entries 2 to 5.
                    playerData.SetStamina(playerData.Stamina - 1);
                    playerData.PopulateOtherCharas();

                    AppClient.SaveSettings();
                    // The stored story-card enemy is cleared and saved, so the next visit draws a
                    // new one in setupEnemy.
                    AppClient.ResetStoryCardEnemy();
                    AppClient.SaveStoryCardEnemy();

                    StartCoroutine(coStartBattle);
                    break;

                case HomeScene.ButtonId.Character:
                    Selected   = PageId.CharacterSelect;
                    break;
            }
        }

        /// <summary>
        /// Destroys each instantiated model slot and the boss aura when the page itself is
        /// destroyed; empty slots are skipped.
        /// </summary>
        private void OnDestroy()
        {
            for (int i=0; i<modelObj.Length; i++)
            {
                if (modelObj[i] != null)
                {
                    Destroy(modelObj[i], 0);
                }
            }

            if (standAura != null)
            {
                Destroy(standAura.gameObject);
            }
        }

        /// <summary>
        /// Stamina refill flow, run with the start button disabled. With enough diamonds, a confirm
        /// window is loaded and opened; a result of 1 presses BattleStart again. Otherwise the
        /// purchase window opens. Each path re-enables the button and clears coStartBattle, the
        /// confirmed path just before pressing again.
        /// </summary>
        private IEnumerator lessStamina(PlayerData playerData)
        {
            HomeScene.Instance.uiFooter.EnableBattleStartButton(false);
            var textDb = ResourceManager.TextDatabase;
            var diac = ResourceManager.GlobalDatabase.GetGlobalSettings().StaminaRecoveryPrice;
            var heartc = ResourceManager.GlobalDatabase.GetGlobalSettings().StaminaRecoveryAmount;
            if (playerData.TotalDiamonds >= diac)
            {
                var res = ResourceManager.LoadAssetAsync<GameObject>("DiaConsumptionWindow");
                yield return new WaitUntil(() => res.IsDone);
                var prefab = res.GetAsset<GameObject>();
                var obj = Instantiate(prefab, transform.parent, false);
                var diaConfirmWindow = obj.GetComponent<DiaConfirmWindow>();
                string text = string.Format(textDb.GetCommonText("WindowMessageRefillStaminaCheck"), diac, heartc);
                yield return diaConfirmWindow.Open(text, diac, heartc);
                // Waits until the window object is destroyed, which Unity's null comparison
                // reports; the static Result then holds the choice.
                yield return new WaitUntil(() => diaConfirmWindow == null);
                if (DiaConfirmWindow.Result == 1)
                {
                    HomeScene.Instance.uiFooter.EnableBattleStartButton(true);
                    coStartBattle = null;
                    OnClicked(HomeScene.ButtonId.BattleStart);
                    yield break;
                }
            }
            else
            {
                // Without enough diamonds the purchase window opens instead, and the battle is not
                // retried after it closes.
                yield return HomeScene.Instance.OpenPurchaseWindow(diac);
                yield return new WaitUntil(() => !HomeScene.Instance.IsOpenPurchaseWindow);
            }
            HomeScene.Instance.uiFooter.EnableBattleStartButton(true);
            coStartBattle = null;
            
        }

        /// <summary>
        /// Sends the puzzle start request with the enemy, boost stats and party that OnClicked
        /// stored in PlayerData, plus cardId and the current mission. On OK the page switches to
        /// Battle and the start animation plays. On any error coStartBattle is cleared, so
        /// BattleStart can be pressed again.
        /// </summary>
        private IEnumerator startBattle()
        {
            WebApiManager.ApiPuzzleStart webApi = WebApiManager.CreateApiPuzzleStart();
            PlayerData playerData = ResourceManager.PlayerData;
            
            webApi.enemy_id = playerData.EnemyID;
            webApi.boost_type_1 = playerData.BoostStat1;
            webApi.boost_type_2 = playerData.BoostStat2;
            webApi.boost_type_3 = playerData.BoostStat3;
            webApi.boost_type_4 = playerData.BoostStat4;
            webApi.story_card_id = cardId;
            webApi.mission_id = ResourceManager.StoryCardDatabase.GetCurrentMission().Id;
            // The list is sized to UseCharaIDs and slots 0 to 5 are filled, with the leader and
            // sub taken from their own fields.
            webApi.unit_id_list = new ulong[playerData.UseCharaIDs.Length];
            webApi.unit_id_list[0] = playerData.LeaderCharaID;
            webApi.unit_id_list[1] = playerData.SubCharaID;
            webApi.unit_id_list[2] = playerData.UseCharaIDs[2];
            webApi.unit_id_list[3] = playerData.UseCharaIDs[3];
            webApi.unit_id_list[4] = playerData.UseCharaIDs[4];
            webApi.unit_id_list[5] = playerData.UseCharaIDs[5];

            webApi.Post();
            yield return new WaitUntil(() => webApi.IsDone);

            switch (webApi.StatusCode)
            {
                case WebApiStatus.OK:
                    break;

                case WebApiStatus.PlayerException:
                    // Error code 6 reopens the stamina refill flow; the other listed codes take no
                    // action beyond clearing coStartBattle.
                    switch (webApi.ErrorCode)
                    {
                        case 6:
                            StartCoroutine(lessStamina(playerData));
                            break;
                        case 26:

                            break;
                        case 28:

                            break;
                        case 30:

                            break;
                        case 32:

                            break;

                        case 8:

                            break;
                        case 7:

                            break;
                    }

                    coStartBattle = null;
                    yield break;

                default:
                    coStartBattle = null;
                    yield break;
            }

            WebApiManager.ApiPuzzleStart.Response response = webApi.ResponseData;
            
            // Selected is set before the animation plays, which also makes OnClicked reject
            // further BattleStart presses.
            Selected = PageId.Battle;
            coStartBattle = null;
            startAnim.Play("BattleStart");
        }

        /// <summary>
        /// Opens the battle preparation help on this page's transform and disables the start button
        /// until waitHelp sees the help closed.
        /// </summary>
        public void onClickedHelp(bool sfx)
        {
            if(sfx)
            {
                HomeScene.PlaySound(SoundId.SE_0010_OK, false);
            }
            HomeScene.Instance.uiFooter.EnableBattleStartButton(false);
            AppClient.SpotTutorial.OpenBattlePreparation(transform);
            StartCoroutine(waitHelp());
        }

        private IEnumerator waitHelp()
        {
            yield return new WaitUntil(() => !HomeScene.Instance.IsActiveHelp);
            HomeScene.Instance.uiFooter.EnableBattleStartButton(true);
        }
    }

    /// <summary>
    /// One boost item button. It is paid either with one ticket of its own kind, or with coins
    /// charged when switched on and refunded when switched off. A ticket is spent only in Use at
    /// battle start.
    /// </summary>
    public class BattlePrepareItem : MonoBehaviour
    {
        public bool IsOn { get; private set; }
        /// <summary>
        /// 0 when unused, 1 when paid with coins, 2 when paid with a ticket; only Use sets it.
        /// </summary>
        public int ConsumeStat { get; private set; }
        private bool isReady;
        private BattlePrepare battlePrepare;
        private int id;
        /// <summary>
        /// Coin price, or in ticket mode the ticket count shown on the label.
        /// </summary>
        private int price;
        /// <summary>
        /// Set by Setup to id + 1 when that item's ticket count is above zero; it starts at 0,
        /// which means coin mode.
        /// </summary>
        private int ticket;
        public Text text;
        public Image icon;
        public Animator anim;
        public Color consumeColor;
        /// <summary>
        /// Label color captured in Setup and restored when a ticket item is switched off.
        /// </summary>
        private Color orgColor;
        private UITutorial tutorial;

        private void Start()
        {
            tutorial = HomeScene.Instance.Tutorial;
            var button = GetComponentInChildren<Button>();
            if (button != null)
            {
                // During the tutorial the button is disabled and no listener is added, so items
                // can't be toggled.
                if (tutorial == null)
                {
                    button.onClick.AddListener(
                        delegate()
                        {
                            onClicked();
                        });
                }
                else
                {
                    button.enabled = false;
                }
            }

            setAnim();

            isReady = true;
        }

        /// <summary>
        /// After the first Start, re-enabling replays the ON or OFF animation to match IsOn.
        /// </summary>
        private void OnEnable()
        {
            if (isReady)
            {
                setAnim();
            }
        }

        private void setAnim()
        {
            if (IsOn)
            {
                anim.Play("ON");
            }
            else
            {
                anim.Play("OFF");
            }
        }

        /// <summary>
        /// Switching on in ticket mode shows one ticket fewer in consumeColor without spending it,
        /// so 3 becomes 2. In coin mode it deducts the price if affordable; otherwise the toggle
        /// fails with a buzzer. Switching off restores the label or refunds the coins.
        /// </summary>
        private void onClicked()
        {
            var playerData = ResourceManager.PlayerData;
            var success = true;
            if (!IsOn)
            {
                if (ticket > 0)
                {
                    text.text = (price - 1).ToString();
                    text.color = consumeColor;
                }
                else if (playerData.Coins >= price)
                {
                    playerData.AddCoins(-price);
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                if (ticket > 0)
                {
                    text.text = price.ToString();
                    text.color = orgColor;
                }
                else
                {
                    playerData.AddCoins(price);
                }
            }
            if (success)
            {
                IsOn = !IsOn;
                setAnim();
                battlePrepare.OnClickedItem(id, IsOn);
            }
            else
            {
                HomeScene.PlaySound(SoundId.SE_0040_Buzzer, false);
            }
        }

        /// <summary>
        /// Re-reads the ticket counts from PlayerData to set ticket; for an id outside 0 to 3 it is
        /// 0.
        /// </summary>
        public void Setup(BattlePrepare battlePrepare, int id, int price, Sprite spr)
        {
            this.battlePrepare = battlePrepare;
            this.id = id;
            this.price = price;
            var playerData = ResourceManager.PlayerData;
            switch (id)
            {
                case 0:
                    if (playerData.BoostTicket1 > 0)
                    {
                        ticket = 1;
                    }
                    break;
                case 1:
                    if (playerData.BoostTicket2 > 0)
                    {
                        ticket = 2;
                    }
                    break;
                case 2:
                    if (playerData.BoostTicket3 > 0)
                    {
                        ticket = 3;
                    }
                    break;
                case 3:
                    if (playerData.BoostTicket4 > 0)
                    {
                        ticket = 4;
                    }
                    break;
                default:
                    ticket = 0;
                    break;
            }
            text.text = price.ToString();
            icon.sprite = spr;
            // Captured right after the price text is set, before any consumeColor is applied.
            orgColor = text.color;
        }

        /// <summary>
        /// Only IsOn is cleared; ConsumeStat and the ticket mode stay as they were.
        /// </summary>
        public void Reset()
        {
            IsOn = false;
            setAnim();
        }

        /// <summary>
        /// Preview value for OnClickedItem: 0 when off, 2 in ticket mode and 1 in coin mode,
        /// matching what Use sets.
        /// </summary>
        public int GetConsumeStat()
        {
            if (IsOn)
            {
                return (ticket > 0) ? 2 : 1;
            }
            return 0;
        }

        /// <summary>
        /// Called at battle start for items that are on. Ticket mode spends one ticket of the
        /// matching kind and sets 2; otherwise ConsumeStat becomes 1 if it was 0. The result is
        /// true in every case, since ConsumeStat ends as 1 or 2.
        /// </summary>
        public bool Use()
        {
            var playerData = ResourceManager.PlayerData;
            switch (ticket)
            {
                case 1:
                    ConsumeStat = 2;
                    playerData.AddBoostTicket1(-1);
                    break;
                case 2:
                    ConsumeStat = 2;
                    playerData.AddBoostTicket2(-1);
                    break;
                case 3:
                    ConsumeStat = 2;
                    playerData.AddBoostTicket3(-1);
                    break;
                case 4:
                    ConsumeStat = 2;
                    playerData.AddBoostTicket4(-1);
                    break;
            }

            if (ConsumeStat == 0)
            {
                ConsumeStat = 1;
            }

            return (ConsumeStat > 0);
        }
    }
}
