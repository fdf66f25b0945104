/*
 * Fills one prize icon from a PrizeInfo, choosing a layout by whether icon[0] is assigned: without
 * it, the character name and the rate with three decimals and a percent sign (12.5 shows as
 * 12.500%); with it, the remaining count plus a character icon loaded by a coroutine. Either way
 * icon[1] gets the star sprite for the unit's rarity.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Home
{
    /// <summary>
    /// ガチャ景品アイコン.
    /// </summary>
    public class GachaItemIcon : MonoBehaviour
    {
        public Image[] icon;
        public TextMeshProUGUI name;
        public TextMeshProUGUI rate;
        public TextMeshProUGUI num;

        public Sprite[] star;

        public GameObject tagGet;

        void Start()
        {
        }

        public void Setup(PrizeInfo prize)
        {
            if (icon[0] == null)
            {
                name.text = ResourceManager.CharacterDatabase.GetCharacterName(prize.UnitId);
                rate.text = prize.rate.ToString("f3") + "%";
            }
            else
            {
                StartCoroutine(setupBox(prize));
                num.text = prize.Remain.ToString();
            }
            UnitInfo unitInfo = ResourceManager.CharacterDatabase.GetUnitData(prize.UnitId);
            // star is indexed by the rarity's integer value, so it needs an entry for each rarity.
            icon[1].sprite = star[(int)unitInfo.Rarity];
        }

        IEnumerator setupBox(PrizeInfo prize)
        {
            var unitInfo     = ResourceManager.CharacterDatabase.GetUnitData(prize.UnitId);
            ResourceWrapper res           = ResourceManager.LoadAssetAsync<Sprite>(unitInfo.CharaIconName, false);
            // Polls every frame until the asynchronous load finishes.
            yield return new WaitUntil(() => res.IsDone);
            icon[0].sprite = res.GetAsset<Sprite>();
            tagGet.SetActive(prize.boxget);
        }
    }
}
