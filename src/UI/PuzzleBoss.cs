/*
 * Runs the enemy side of a puzzle stage. SetupBoss binds the stage and stage info, fills life,
 * sets up the enemy models, loads skill prefabs and resets the attack cycle; Update reads the
 * skills it creates, so it must run first. TickBossAction, called from outside, advances a timer
 * through the repeating attack patterns. A standard attack runs a coroutine that throws
 * projectiles at random board pieces, and Update restarts stage spawning once they have all landed
 * or a skill has finished. AddDamage lowers Life, and once the defeat animation ends Update swaps
 * the models for a defeat effect.
 */
namespace UI
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class PuzzleBoss : EngineBehaviour
    {
        public bool IsNormalBossAttack { get; private set; }
        public ulong MaxLife { get; private set; }
        public ulong Life { get; private set; }
        /// <summary>
        /// True only after Update has shown the defeat effect and its one-second timer has run out.
        /// </summary>
        public bool IsDefeatAnimDone => DefeatEffect.activeSelf && defeatTimer <= 0f;

        // 演出中に値を変えることがあるので一応取得する都度取り出しに行く
        public StageInfo StageInfo { get; private set; }
        public EnemyData BossData => StageInfo.EnemyData;
        public EnemyAttackPattern[] AttackPatterns => BossData.AttackPatterns;
        public EnemyAttackPattern CurrentAttack => AttackPatterns[attackIndex];
        /// <summary>
        /// A second visual id of zero means one enemy model; any other value shows a pair.
        /// </summary>
        public int EnemyCount => BossData.VisualId2 == 0 ? 1 : 2;

        public ModelControl ModelSingle;
        public ModelControl ModelDouble1;
        public ModelControl ModelDouble2;
        public ModelControl Model1 => EnemyCount == 1 ? ModelSingle : ModelDouble1;
        /// <summary>
        /// Null for a single enemy, so every use of Model2 is guarded.
        /// </summary>
        public ModelControl Model2 => EnemyCount == 1 ? null : ModelDouble2;
        public BossAnimation Animator;
        public bool IsBoss { get; private set; }

        public Sprite BossIcon1;
        public Sprite BossIcon2;

        public GameObject DefeatEffectPrefab;
        /// <summary>
        /// Created inactive in Awake; Update activates it once, and its active state keeps the
        /// defeat swap from repeating.
        /// </summary>
        private GameObject DefeatEffect;
        private float defeatTimer;

        private int attackIndex;
        private int attackCounter;
        private float attackTimer;
        /// <summary>
        /// Projectiles still in flight; IsAttackCompleted prunes the finished ones.
        /// </summary>
        private List<EnemyAttackProjectile> attackList = new List<EnemyAttackProjectile>();
        /// <summary>
        /// The model that performs the next standard attack; PlayAttackEffect alternates it when
        /// there are two.
        /// </summary>
        private ModelControl AttackModel;
        private PieceTypeData AttackPieceType;
        /// <summary>
        /// Until this is set, TickBossAction only tries the initial attack and the pattern timer
        /// does not advance.
        /// </summary>
        private bool usedStartAttack;
        /// <summary>
        /// True until PlayAttackEffect has launched its projectiles, so Update does not see an
        /// empty attackList and end the attack before it starts.
        /// </summary>
        private bool attackEffectPending;

        private int offsetIndex;
        private Vector3[] offsetList =
        {
            new Vector3(-130, -60, -100),
            new Vector3(-70, 100, -100),
            new Vector3(-70, -30, -100),
            new Vector3(-130, 70, -100),
            new Vector3(0, -60, -100),
            new Vector3(50, 70, -100),
            new Vector3(50, -30, -100),
            new Vector3(0, 100, -100),
        };

        public Vector3 GetDisplayPos()
        {
            // Advances before reading, so the first call returns entry 1, and after entry 7 the
            // index wraps to 0.
            offsetIndex = (offsetIndex + 1) % offsetList.Length;
            return transform.position + offsetList[offsetIndex];
        }

        public PuzzleStage Stage { get; private set; }

        private PuzzleSkillBase[] bossSkills;

        void Awake()
        {
            var pos = transform.localPosition;
            pos.z = 0;
            transform.localPosition = pos;

            DefeatEffect = InstantiatePrefab(DefeatEffectPrefab, this.gameObject);
            DefeatEffect.SetActive(false);
        }

        void Update()
        {
            if (defeatTimer > 0f)
                defeatTimer -= Engine.GameDeltaTime;

            if (IsNormalBossAttack && !attackEffectPending && IsAttackCompleted())
                ProcessStandardAttack();

            if (Animator.IsDefeatAnimDone && !DefeatEffect.activeSelf)
            {
                Model1.gameObject.SetActive(false);
                if (Model2 != null)
                    Model2.gameObject.SetActive(false);
                DefeatEffect.SetActive(true);
                defeatTimer = 1f;
            }

            // Relies on SetupBoss having created bossSkills.
            for (int i = 0; i < bossSkills.Length; i++)
            {
                // Clearing WasActive makes each finished skill reset the models and restart
                // spawning once.
                if (bossSkills[i] != null && bossSkills[i].IsSkillDone && bossSkills[i].WasActive)
                {
                    bossSkills[i].WasActive = false;
                    // VisualUser 1 picks the first model; any other value picks the second, if
                    // there is one.
                    if(BossData.SkillData[i].VisualUser == 1)
                        Model1.SetCurrentAction(ModelControl.EMotion.Base);
                    else if(Model2 != null)
                        Model2.SetCurrentAction(ModelControl.EMotion.Base);
                    Stage.StartSpawnMode();
                }
            }
        }

        private void ProcessStandardAttack()
        {
            IsNormalBossAttack = false;
            Stage.StartSpawnMode();
        }

        private void PlayAttackProjectile(HexSpace space, PuzzleChara chara, PieceTypeData type)
        {
            var attack = Stage.GetEnemyAttackProjectile();
            attackList.Add(attack);
            attack.StartAttack(transform.position, space, chara, type);
        }

        public bool IsAttackCompleted()
        {
            // Walks backward so RemoveAt does not shift entries not yet checked.
            for (var i = attackList.Count - 1; i >= 0; --i)
                if (attackList[i].IsDone)
                    attackList.RemoveAt(i);
            return attackList.Count <= 0;
        }

        public void DelayAttack(float seconds)
        {
            // Can push the timer below zero: at 0.5 with a delay of 2 it becomes -1.5, so 1.5
            // seconds more pass before fDelay starts counting.
            attackTimer -= seconds;
        }

        public void TickBossAction()
        {
            // Life is unsigned, so this means exactly zero; a defeated boss stops acting.
            if (Life <= 0)
                return;

            // If the initial skill is refused because another skill is active, usedStartAttack
            // stays false and the attack is retried on the next tick.
            if (!usedStartAttack)
            {
                if (BossData.InitialEnemyAttackType == EEnemyAttackType.None)
                    usedStartAttack = true;
                else
                    usedStartAttack = PlayAttackType(BossData.InitialEnemyAttackType);
                return;
            }
            else
                attackTimer += Engine.GameDeltaTime;

            if (attackTimer < CurrentAttack.fDelay)
                return;

            // A refused skill leaves the timer unchanged, so the same attack is retried each tick
            // until it can start.
            if (!PlayAttackType(CurrentAttack.EnemyAttackType))
                return;

            // 攻撃できたら1度デクリメント
            attackTimer -= CurrentAttack.fDelay;

            // 繰り返し数以上になったらindexを進める（初期化含む）
            attackCounter++;
            // With RepeatCount 2 and three patterns, pattern 0 fires twice, then 1, then 2, then
            // back to 0; a RepeatCount of 0 or 1 advances after one attack.
            if (attackCounter >= CurrentAttack.RepeatCount)
            {
                attackIndex = (attackIndex + 1) % AttackPatterns.Length;
                attackCounter = 0;
            }
        }

        /// <summary>
        /// Standard always counts as played, skill types count unless PlaySkill refuses them, and
        /// any other type, None included, counts as played.
        /// </summary>
        private bool PlayAttackType(EEnemyAttackType type)
        {
            switch (type)
            {
                case EEnemyAttackType.Standard:
                    PlayBossAttackEffect();
                    return true;
                case EEnemyAttackType.Skill1:
                    return PlaySkill(0);
                case EEnemyAttackType.Skill2:
                    return PlaySkill(1);
                case EEnemyAttackType.Skill3:
                    return PlaySkill(2);
            }

            return true;
        }

        public void SetVisible(bool set)
        {
            gameObject.SetActive(set);
        }

        public void PlayBossAttackEffect()
        {
            StartCoroutine(PlayAttackEffect());
        }

        /// <summary>
        /// Order matters: the attacking model stands up and finishes its action before pieces are
        /// chosen, so targets reflect the board at throw time.
        /// </summary>
        private IEnumerator PlayAttackEffect()
        {
            // IsNormalBossAttack is set here, and Update resumes spawning once the projectiles have
            // been thrown and have all landed.
            Stage.TriggerBossNormalAttack();
            IsNormalBossAttack = true;
            attackEffectPending = true;

            AttackModel.SetCurrentAction(ModelControl.EMotion.Action);
            AttackModel.MoveStandUp();
            yield return null;
            yield return new WaitUntil(() => AttackModel.StandPrioActionDone);
            AttackModel.SetNextAction(ModelControl.EMotion.Base);

            // Alternates between the two models; with a single enemy AttackModel stays Model1.
            if (AttackModel == Model1 && Model2 != null)
                AttackModel = Model2;
            else if (AttackModel == Model2)
                AttackModel = Model1;

            // 飛ばすのはAttackPowerの数だけ
            var changeNum = BossData.AttackPower;

            var randomList = new List<PieceBase>();
            Stage.GetPieceList(randomList, false);

            // Iterates backward so removals do not skip entries; the remaining pieces are all
            // valid targets.
            for (var i = randomList.Count - 1; i >= 0; i--)
            {
                // 現在選択中のピースは除外
                if(randomList[i] == Stage.TouchPiece)
                    randomList.RemoveAt(i);
                // 現在マッチ中のマスは除外
                else if (!randomList[i].IsStandardType || 
                        Stage.IsInComboList(randomList[i]) || 
                        randomList[i].AssignedSpace == null)
                    randomList.RemoveAt(i);
            }

            // 飛ばすキャラ・ピースタイプを決定する
            var chara = Stage.GetCharaPieceType(null, AttackPieceType);

            // Fires at most AttackPower projectiles, fewer if candidates run out, and each piece
            // is hit at most once because it is removed after use; all share one chara and piece
            // type.
            while (changeNum > 0 && randomList.Count > 0)
            {
                var randIndex = Random.Range(0, randomList.Count);
                PlayAttackProjectile(randomList[randIndex].AssignedSpace, chara, AttackPieceType);
                randomList.RemoveAt(randIndex);
                changeNum--;
            }
            // If there were no candidates, attackList is empty and Update ends the attack on its
            // next frame.
            attackEffectPending = false;
        }

        // 既に再生中なら役割放棄
        public bool PlaySkill(int index)
        {
            // Returning false makes TickBossAction keep its timer and retry later.
            if (Stage.IsAnySkillActive())
                return false;

            IsNormalBossAttack = false;
            // An index with no loaded skill still counts as played, so the pattern moves on.
            if (index >= bossSkills.Length || bossSkills[index] == null)
                return true;

            EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0910_Jamming2);
            Stage.TriggerBossSkill();
            // Input stays disabled; Update calls StartSpawnMode once the skill reports done.
            Stage.SetAllDisabled(true);
            if (BossData.SkillData[index].VisualUser == 1)
                Model1.SetCurrentAction(ModelControl.EMotion.Charge);
            else if(Model2 != null)
                Model2.SetCurrentAction(ModelControl.EMotion.Charge);
            Stage.FinishCurrentCombos();
            Stage.SetSpawnDelay(0.3f);
            bossSkills[index].StartCutIn();
            Stage.CheckSkillPoolData(bossSkills[index]);
            return true;
        }

        /// <summary>
        /// True if any loaded skill is unfinished and not letting normal input through.
        /// </summary>
        public bool IsPlayingSkill()
        {
            if (bossSkills == null)
                return false;

            for (var i = 0; i < bossSkills.Length; ++i)
            {
                if (bossSkills[i] == null)
                    continue;

                if (bossSkills[i].IsSkillDone || bossSkills[i].AllowNormalInput)
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// True if any loaded skill is unfinished and still in its intro.
        /// </summary>
        public bool IsSkillIntroPLaying()
        {
            if (bossSkills == null)
                return false;

            for (var i = 0; i < bossSkills.Length; ++i)
            {
                if (bossSkills[i] == null)
                    continue;

                if (bossSkills[i].IsSkillDone || !bossSkills[i].IsIntroPlaying)
                    continue;

                return true;
            }

            return false;
        }

        public void HideAuras()
        {
            if (EnemyCount == 1)
                ModelSingle.HideAura(true);
            else
            {
                ModelDouble1.HideAura(true);
                ModelDouble2.HideAura(true);
            }
        }

        public void ShowBossAura()
        {
            if (Model1.IsBoss)
                Model1.ShowAura();
            if (Model2 != null && Model2.IsBoss)
                Model2.ShowAura();
        }

        public void ChangeModelAction(ModelControl.EMotion action, ModelControl.EMotion postAction = ModelControl.EMotion.Base)
        {
            if (EnemyCount == 1)
                ModelSingle.SetCurrentAction(action, postAction);
            else
            {
                ModelDouble1.SetCurrentAction(action, postAction);
                ModelDouble2.SetCurrentAction(action, postAction);
            }
        }

        public void PauseModelAnim()
        {
            if (EnemyCount == 1)
                ModelSingle.PauseAnimation();
            else
            {
                ModelDouble1.PauseAnimation();
                ModelDouble2.PauseAnimation();
            }
        }

        // スタンドの上に上に上に～
        public void PlayStandMoveUp()
        {
            if (EnemyCount == 1)
                ModelSingle.MoveStandUp();
            else
            {
                ModelDouble1.MoveStandUp();
                ModelDouble2.MoveStandUp();
            }
        }

        public void SetupBoss(PuzzleStage stage, StageInfo stageInfo)
        {
            Stage = stage;
            StageInfo = stageInfo;
            // A new boss always starts at full life.
            MaxLife = StageInfo.BossHP;
            SetLife(MaxLife);
            Animator.ResetBoss();
            AttackPieceType = ResourceManager.CharacterDatabase.GetPiece(BossData.AttackPieceType);
            IsBoss = ResourceManager.StoryCardDatabase.IsCurrentEnemyBoss();

            if (EnemyCount == 1)
            {
                ModelSingle.SetEnemy(stageInfo.EnemyData.EnemyId, stageInfo.EnemyData.VisualId1);
                if (IsBoss)
                    ModelSingle.SetIsBoss(true);
            }
            else
            {
                ModelDouble1.SetEnemy(stageInfo.EnemyData.EnemyId, stageInfo.EnemyData.VisualId1);
                ModelDouble2.SetEnemy(stageInfo.EnemyData.EnemyId, stageInfo.EnemyData.VisualId2);
                if (IsBoss)
                {
                    ModelDouble1.SetIsBoss(true);
                    ModelDouble2.SetIsBoss(true);
                }
            }

            // One slot per skill data entry, matching Skill1 to Skill3; a slot stays null when no
            // prefab loads.
            bossSkills = new PuzzleSkillBase[BossData.SkillData.Length];
            for (int i = 0; i < BossData.SkillData.Length; i++)
            {
                // Tries the special prefab, then the standard one, then the generic one.
                var prefab = ResourceManager.LoadAsset<GameObject>(BossData.GetSpecialSkillPrefabName(i), false);
                if (prefab == null)
                    prefab = ResourceManager.LoadAsset<GameObject>(BossData.GetStandardSkillPrefabName(i), false);
                if (prefab == null)
                    prefab = ResourceManager.LoadAsset<GameObject>(BossData.GetGenericSkillPrefabName(i), false);
                if (prefab != null)
                {
                    var obj = InstantiatePrefab(prefab, this.gameObject, true);
                    bossSkills[i] = obj.GetComponentInChildren<PuzzleSkillBase>();
                    bossSkills[i].SetPuzzleStage(Stage, BossData, BossData.SkillData[i]);
                }
            }

            // スキル画面用アイコンの取得
            string name = ResourceManager.CharacterDatabase.GetCharaIconName(BossData.FilePrefix);
            BossIcon1 = ResourceManager.LoadAsset<Sprite>(name, false);
            name = ResourceManager.CharacterDatabase.GetCharaIconName(BossData.FilePrefix2);
            BossIcon2 = ResourceManager.LoadAsset<Sprite>(name, false);

            // リセット
            attackIndex = 0;
            attackCounter = 0;
            attackTimer = 0f;
            // The standard attack always starts from the first model.
            AttackModel = Model1;
        }

        public void ChangeRoots(GameObject newRoot1, GameObject newRoot2, float time)
        {
            if (Model1 != null)
                Model1.ChangeRoots(newRoot1, newRoot1, time);
            if (Model2 != null)
                Model2.ChangeRoots(newRoot2, newRoot2, time);
        }

        public void CheckSkillPoolData(PuzzleSkillBase skill)
        {
            if (bossSkills == null)
                return;

            for (var i = 0; i < bossSkills.Length; ++i)
            {
                // Stops at the first empty slot, so skills after it are not consulted; the two
                // methods below do the same.
                if (bossSkills[i] == null)
                    return;

                if (bossSkills[i].PoolSkillActivation)
                    bossSkills[i].ProcessSkillData(skill);
            }
        }

        public void CheckMatchPoolData(ComboData data)
        {
            if (bossSkills == null)
                return;

            for (var i = 0; i < bossSkills.Length; ++i)
            {
                if (bossSkills[i] == null)
                    return;

                if (bossSkills[i].PoolMatchData)
                    bossSkills[i].ProcessMatchData(data);
            }
        }

        public void CheckComboPoolData(ComboData data)
        {
            if (bossSkills == null)
                return;

            for (var i = 0; i < bossSkills.Length; ++i)
            {
                if (bossSkills[i] == null)
                    return;

                if (bossSkills[i].PoolComboData)
                    bossSkills[i].ProcessComboData(data);
            }
        }

        public void AddDamage(ulong damage, bool isStand)
        {
            // Damage at or above Life clamps to zero: Life 100 with damage 150 gives 0, and the
            // beat-down sound plays only when Life was above zero.
            if (damage >= Life)
            {
                if (Life > 0)
                    EngineSingleton<CriAudioManager>.Instance.PlaySound(SoundId.SE_0550_BeatDown);
                SetLife(0);
            }
            else
                SetLife(Life - damage);

            PlayShake();
            // A stand hit flashes red and any other hit white, both at 0.8 alpha for 0.5 seconds.
            var color = isStand ? Color.red : Color.white;
            color.a = 0.8f;
            if (Model1 != null)
                Model1.PlayColorFlash(0.5f, color);
            if (Model2 != null)
                Model2.PlayColorFlash(0.5f, color);
        }

        public void PlayShake()
        {
            Animator.AddDamage();
        }

        public void SetLife(ulong life)
        {
            // Keeps Life within 0 to MaxLife.
            Life = (ulong)Mathf.Clamp(life, 0, MaxLife);
        }

        public void PlayDead()
        {
            Animator.PlayDead();
        }
    }
}
