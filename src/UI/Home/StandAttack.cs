/*
 * Shows a stand's aura without its attack effect, tinting every aura particle system with a colour
 * picked by panel colour and then playing the named animator state. SetSize scales the whole
 * effect uniformly.
 */
using UnityEngine;

namespace UI.Home
{
    /// <summary>
    /// The stand's aura and attack effect, coloured by the panel colour of its character.
    /// </summary>
    public class StandAttack : MonoBehaviour
    {
        public Animator Anim;
        public GameObject AuraRoot;
        public GameObject AttackRoot;
        public ParticleSystem[] AuraParticles;
        // By EPanelColor.
        public Color[] AuraColorList;

        public void SetSize(float size)
        {
            transform.localScale = new Vector3(size, size, size);
        }

        public void ShowAuraOnly(EPanelColor auraColor, string animName)
        {
            gameObject.SetActive(true);
            AuraRoot.SetActive(true);
            AttackRoot.SetActive(false);
            for(int i = 0; i < AuraParticles.Length; i++)
            {
                // The main module is a struct, but setting its properties writes through to the
                // particle system.
                var main = AuraParticles[i].main;
                // The list is indexed by the enum's integer value, so it needs an entry for every
                // EPanelColor passed.
                main.startColor = AuraColorList[(int)auraColor];
            }
            Anim.Play(animName);
        }
    }
}
