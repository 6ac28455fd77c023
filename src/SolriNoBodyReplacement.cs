/*
 * Supplies the body-replacement base with the prefab that the plugin loaded at startup. It also
 * supplies a view-model updater that rescales the first-person hands.
 */
using System;
using ModelReplacement;
using ModelReplacement.Scripts.Player;
using UnityEngine;

namespace SolriNo
{
    public sealed class SolriNoBodyReplacement : BodyReplacementBase
    {
        protected override GameObject LoadAssetsAndReturnModel()
        {
            // Throws rather than returning null when the bundle or the prefab failed to load.
            if (SolriNoPlugin.AlexPrefab == null)
            {
                throw new InvalidOperationException("SolriNo prefab is not loaded.");
            }

            return SolriNoPlugin.AlexPrefab;
        }

        protected override ViewModelUpdater GetViewModelUpdater()
        {
            return new SolriNoViewModelUpdater();
        }
    }
}
