/*
 * Lets the base updater assign the first-person view model, then scales its two hand bones by the
 * configured factor.
 */
using ModelReplacement.Scripts.Player;
using UnityEngine;

namespace SolriNo
{
    public sealed class SolriNoViewModelUpdater : ViewModelUpdater
    {
        public override void AssignViewModelReplacement(GameObject player, GameObject replacementViewModel)
        {
            base.AssignViewModelReplacement(player, replacementViewModel);

            // Clamps to 0.2–1.0, so the default 0.5 stays 0.5 and 0.05 becomes 0.2.
            float scale = Mathf.Clamp(SolriNoPlugin.FirstPersonHandScale.Value, 0.2f, 1.0f);
            ScaleHand(GetViewModelTransformFromBoneName("hand.L"), scale);
            ScaleHand(GetViewModelTransformFromBoneName("hand.R"), scale);
            SolriNoPlugin.Log.LogInfo("Applied first-person hand scale: " + scale.ToString("0.00"));
        }

        private static void ScaleHand(Transform hand, float scale)
        {
            // Skips a bone name that the view model lacks; otherwise it sets a uniform local
            // scale, replacing the previous scale rather than multiplying it.
            if (hand != null)
            {
                hand.localScale = Vector3.one * scale;
            }
        }
    }
}
