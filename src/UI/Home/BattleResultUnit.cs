/*
 * Runs the unit part of the battle result page. It starts one BattleResultUnitOne per slot, so
 * they all animate at once, then waits until every slot reports IsDone. Outside the tutorial it
 * enables input and both buttons lead to the Mansion page. In the tutorial it disables all
 * buttons, shows three popups in turn and moves to the Mansion page itself without setting
 * IsReady.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace UI.Home
{
    public class BattleResultUnit : PageBase
    {
        public Transform root;
        public BattleResultUnitOne[] units;

        private UITutorial tutorial;

        private IEnumerator Start()
        {
            tutorial = HomeScene.Instance.Tutorial;

            var playerData = ResourceManager.PlayerData;
            var battleResult = playerData.LastBattleResult;

            {
                var score = (battleResult != null) ? (float)battleResult.Score : 0;

                for (var i = 0; i < units.Length; i++)
                {
                    // All slots are started before any wait, so their experience animations
                    // overlap.
                    units[i].Setup(i, root);
                }
                for (var i = 0; i < units.Length; i++)
                {
                    // Waits on the slots one after another; the loop ends only when all of them
                    // are done.
                    yield return new WaitUntil(() => units[i].IsDone);
                }
            }

            HomeScene.Instance.PlayAnimIn("ResultUnitLevelUP");

            // チュートリアル
            if (tutorial != null)
            {
                HomeScene.Instance.ActivateAllButtons(false);

                yield return new WaitForSeconds(0.5f);
                yield return tutorial.PopupAndWait(400120);
                yield return tutorial.PopupAndWait(400130);
                yield return tutorial.PopupAndWait(400140);

                // マンションへ進める
                tutorial.SetStep(UITutorial.StepId.Mansion);
                Selected = PageId.Mansion;
            }
            else
            {
                // Input is enabled only outside the tutorial, because the tutorial path changes
                // page by itself.
                IsReady = true;
            }
        }

        public override void OnClicked(HomeScene.ButtonId id)
        {
            if (!IsReady) { return; }

            switch (id)
            {
                case HomeScene.ButtonId.BattleOk:
                    Selected = PageId.Mansion;
                    break;
                case HomeScene.ButtonId.BattleReturn:
                    Selected = PageId.Mansion;
                    break;
            }
        }
    }
}
