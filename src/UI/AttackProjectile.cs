/*
 * Flies an effect from a start point to a target over TravelTime, then enlarges the target model's
 * aura and stand scale by amounts derived from the effect's size. SetChara colors the aura
 * particles and picks the target model, and SetSize sets the scale. StartEffect resets the timer
 * and shows the object. Update then steps the flight each frame and hides the object on the frame
 * after arrival.
 */
using UnityEngine;
using TMPro;

namespace UI
{
    public class AttackProjectile : EngineBehaviour
    {
        public GameObject AureEffectPrefab;
        private GameObject auraObj;
        private ParticleSystem[] auraParticles;
        public float TravelTime;
        private float travelTimer;
        private Vector3 startPos;
        private bool PlaySound;

        public PuzzleChara CharaInfo { get; private set; }
        public Vector3 TargetLocation { get; private set; }
        public ModelControl TargetModel { get; private set; }
        public bool HasArrived { get; private set; }
        public bool IsDone { get { return HasArrived; } }
        public float CurrentSize { get; private set; }
        public bool IsVisible { get { return gameObject.activeSelf; } }

        /// <summary>
        /// Creates the aura effect as a child once, starts it hidden, and caches its particle
        /// systems so SetChara can recolor them later.
        /// </summary>
        private void Awake()
        {
            auraObj = EngineBehaviour.InstantiatePrefab(AureEffectPrefab, gameObject, false);
            auraObj.SetActive(false);
            auraParticles = auraObj.GetComponentsInChildren<ParticleSystem>();
        }

        private void Update()
        {
            if (!HasArrived)
            {
                // A timer of zero or less means nothing moves and HasArrived stays false, which
                // happens before StartEffect runs or when TravelTime is not positive.
                if (travelTimer > 0)
                {
                    travelTimer -= Engine.GameDeltaTime;
                    if (travelTimer <= 0)
                    {
                        HasArrived = true;

                        if (PlaySound)
                        {
                            // Play sound
                            CriAudioManager audioManager = EngineSingleton<CriAudioManager>.Instance;
                            audioManager.PlaySound(SoundId.SE_1010_StandCharge, false);
                        }

                        // The last partial frame is not interpolated, so the position is set to
                        // the target directly.
                        transform.position = TargetLocation;
                        if (!TargetModel.IsAuraVisible)
                        {
                            TargetModel.ShowAura();
                        }
                        // Aura growth is 0.1·s² + 0.5·(s − 1), so size 1 adds 0.1 and size 2 adds
                        // 0.4 + 0.5 = 0.9. The stand-scale line uses a tenth of each term, so size
                        // 2 adds 0.09.
                        TargetModel.SetAuraSize(TargetModel.AuraSize + (CurrentSize * CurrentSize * .1f + (CurrentSize - 1) * 0.5f));
                        TargetModel.SetStandScale(TargetModel.StandScale + (CurrentSize * CurrentSize * .01f + (CurrentSize - 1) * 0.05f));
                    }
                    else
                    {
                        Vector3 dir = transform.position;
                        // The finished fraction is 1 − timer/TravelTime; TravelTime 0.5 with 0.2
                        // left gives 0.6. Vector3.Slerp treats the points as directions from the
                        // world origin, so the path arcs around the origin.
                        dir = Vector3.Slerp(startPos, TargetLocation, 1 - travelTimer / TravelTime);
                        transform.position = dir;
                    }
                }
            }
            else if (IsDone)
            {
                gameObject.SetActive(false);
                auraObj.SetActive(false);
            }
        }

        public void StartEffect(Vector3 startPos, Vector3 target, PuzzleBoss boss, bool playSound)
        {
            this.startPos = startPos;
            transform.position = startPos;
                       
            HasArrived = false;

            TargetLocation = target;
            travelTimer = TravelTime;

            gameObject.SetActive(true);

            // Turning the aura off before on makes it pass through enable again even if it was
            // still active from an earlier launch.
            auraObj.SetActive(false);
            auraObj.SetActive(true);

            PlaySound = playSound;
        }

        public void SetChara(PuzzleChara charaInfo, PieceBase tempOrb, ModelControl targetModel)
        {
            CharaInfo = charaInfo;
            TargetModel = targetModel;

            // Every aura particle system gets the same start color from the orb's piece visual,
            // indexed by the character's ColorType. The second list is used when UseSecondaryColor
            // is set.
            for (int i = 0; i < auraParticles.Length; i++)
            {
                ParticleSystem.MainModule main = auraParticles[i].main;
                if (!charaInfo.UseSecondaryColor)
                {
                    main.startColor = tempOrb.PieceType.PieceVisual.AuraColorList[(int)charaInfo.ColorType];
                }
                else
                {
                    main.startColor = tempOrb.PieceType.PieceVisual.AuraColorList2[(int)charaInfo.ColorType];
                }
            }
        }

        public void SetSize(float size)
        {
            CurrentSize = size;
            transform.localScale = new Vector3(CurrentSize, CurrentSize, CurrentSize);
        }
    }
}
