/*
 * Applies a boost chosen by index and records its use. Every call counts a spent boost. Indices 0
 * (power recharger), 1 (stun grenade) and 2 (crystal bullet) each advance the boost tutorial,
 * report an analytics event tagged with the mission type, add bounty progress and apply the item's
 * own effect. Other indices only count the boost. The crystal bullet sets silent and crystal flags
 * that DisableSilentShotBuff clears.
 */
using System.Collections.Generic;
using System;
public class ItemsActivateHelper
{
    public static event System.Action onStunGrenadeUse;

    static void TryCompleteBoostTut(bool isRechargerTutUsage, string usedBoost)
    {
        // Runs only before the player reaches GoToItemsPage, and not for the recharger tutorial
        // use.
        if ((int)TutorialManager.boostStep < (int)BoostTutStep.GoToItemsPage && !isRechargerTutUsage)
        {
            // A boost used at the BoostUsage step finishes the boost tutorial. At any earlier step
            // it sends a one-time event with the chosen boost and the action count, moves to
            // GoToItemsPage and saves.
            if ((int)TutorialManager.boostStep == (int)BoostTutStep.BoostUsage)
            {
                TutorialManager.ChangeBoostStep(BoostTutStep.BoostTutorialComplete);
                TutorialManager.TutorialEventCompleted(TutorialEvent.BoostTut);
            }
            else
            {
                Dictionary<string, string> eventParams = new Dictionary<string, string>();
                eventParams.Add("chosenBoost", usedBoost);
                eventParams.Add("actionsCounterSinceBoostTap", SwrveEventsController.actionsCounterSinceBoostTap.ToString());
                SwrveEventsController.SendEventOnce("tutorial.triggered.boosts.boost_activate", eventParams);
                TutorialManager.ChangeBoostStep(BoostTutStep.GoToItemsPage);
                TutorialManager.Save(false);
            }
        }
    }

    public static void UseItem(int no, bool isRechargerTutUsage)
    {
        SwrveUserAttributesManager.boostsSpended++;

        Dictionary<string, string> eventParams = new Dictionary<string, string>();
        eventParams.Add("missionType", MissionInitializer.instance.thisMission.type.ToString());

        switch (no)
        {
            case 0:
                // The index is cast to SpecialItemElement.UsableItems so that its name is the
                // boost reported to the tutorial event.
                TryCompleteBoostTut(isRechargerTutUsage, ((SpecialItemElement.UsableItems)no).ToString());
                BountyHelper.AddBountyProgress("use_power_recharger", 1);
                SwrveEventsController.SendEvent("boosts.power_recharger.used", eventParams);
                InfraVisionHelper.ResetInfravision();
                break;
            case 1:
                TryCompleteBoostTut(isRechargerTutUsage, ((SpecialItemElement.UsableItems)no).ToString());
                UseStunGrenade();
                SwrveEventsController.SendEvent("boosts.flash_grenade.used", eventParams);
                BountyHelper.AddBountyProgress("use_stun_grenade", 1);
                PersistentSingleton<SoundManager>.Instance.PlayFlashbang();
                break;
            case 2:
                TryCompleteBoostTut(isRechargerTutUsage, ((SpecialItemElement.UsableItems)no).ToString());
                UseSilentShotBuff();
                SwrveEventsController.SendEvent("boosts.crystal_bullet.used", eventParams);
                BountyHelper.AddBountyProgress("use_crystal_bullet", 1);
                break;
        }
    }

    private static void UseStunGrenade()
    {
        GUIController.instance.StartStunGrenadeAnim();

        // The stun also notifies AlertManager.
        AlertManager.Instance.Stun();
    }

    static void UseSilentShotBuff()
    {
        GameStatusHolder.silentShotActive = true;
        GameStatusHolder.crystalBulletActive = true;
    }

    public static void DisableSilentShotBuff()
    {
        GameStatusHolder.silentShotActive = false;
        GameStatusHolder.crystalBulletActive = false;
        GameController.instance.crystalBulletControl.DisableAnim();
    }
}
