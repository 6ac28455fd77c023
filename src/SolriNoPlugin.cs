/*
 * Loads the SolriNo model from an AssetBundle beside the plugin, sets its offsets and registers
 * the body replacement with the model-replacement API at startup. Awake binds the config entries
 * first, because PreparePrefab reads ModelVerticalOffset, and the view-model updater later reads
 * FirstPersonHandScale and Log through these static fields. If the bundle or prefab cannot be
 * loaded, Awake logs an error and returns before registering, leaving AlexPrefab null.
 */
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using ModelReplacement;
using ModelReplacement.AvatarBodyUpdater;
using ModelReplacement.Scripts.Player;
using UnityEngine;

namespace SolriNo
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency("meow.ModelReplacementAPI", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class SolriNoPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "SylaRa.SolriNo";
        public const string PluginName = "SolriNo";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Static so the body replacement and the view-model updater can reach the logger and
        /// settings without a plugin reference; all of them are set in Awake.
        /// </summary>
        internal static ManualLogSource Log;
        internal static AssetBundle Bundle;
        internal static GameObject AlexPrefab;
        internal static ConfigEntry<float> FirstPersonHandScale;
        internal static ConfigEntry<float> ModelVerticalOffset;

        private ConfigEntry<bool> replaceEveryPlayer;

        private void Awake()
        {
            Log = Logger;
            replaceEveryPlayer = Config.Bind(
                "Testing",
                "ReplaceEveryPlayer",
                false,
                "Replace every player with SolriNo. Leave disabled to use the selectable suit.");

            FirstPersonHandScale = Config.Bind(
                "Visuals",
                "FirstPersonHandScale",
                0.5f,
                "Scale applied only to Alex's hands in first person. Does not change the full model.");

            ModelVerticalOffset = Config.Bind(
                "Visuals",
                "ModelVerticalOffset",
                -0.35f,
                "Vertical offset for Alex's full body. Negative values lower the model without moving the camera or collider.");

            // Expects a file named solrinoassets in the same folder as the plugin assembly.
            string bundlePath = Path.Combine(Path.GetDirectoryName(Info.Location), "solrinoassets");
            Bundle = AssetBundle.LoadFromFile(bundlePath);
            if (Bundle == null)
            {
                Logger.LogError("Could not load SolriNo AssetBundle: " + bundlePath);
                return;
            }

            AlexPrefab = Bundle.LoadAsset<GameObject>("SolriNoModel");
            if (AlexPrefab == null)
            {
                Logger.LogError("AssetBundle did not contain SolriNoModel.");
                return;
            }

            // Runs before registration, so an exception thrown here leaves Awake and no
            // replacement is registered.
            PreparePrefab(AlexPrefab);

            // Chooses between overriding every player's model and registering only for the suit
            // named after PluginName.
            if (replaceEveryPlayer.Value)
            {
                ModelReplacementAPI.RegisterModelReplacementOverride(typeof(SolriNoBodyReplacement));
                Logger.LogInfo("Registered SolriNo as the global player model replacement for testing.");
            }
            else
            {
                ModelReplacementAPI.RegisterSuitModelReplacement(PluginName, typeof(SolriNoBodyReplacement));
                Logger.LogInfo("Registered SolriNo for the suit named " + PluginName + ".");
            }

            Logger.LogInfo(PluginName + " " + PluginVersion + " loaded.");
        }

        private static void PreparePrefab(GameObject prefab)
        {
            var animator = prefab.GetComponentInChildren<Animator>();
            if (animator == null)
            {
                throw new System.InvalidOperationException("SolriNoModel has no Animator.");
            }

            // Rejects a missing avatar, an invalid one and a non-humanoid one.
            if (animator.avatar == null || !animator.avatar.isValid || !animator.avatar.isHuman)
            {
                throw new System.InvalidOperationException("SolriNoModel does not contain a valid humanoid Avatar.");
            }

            // Reuses an OffsetBuilder already on the animator's object, otherwise adds one; the
            // assignments below overwrite whatever values it held.
            var offsets = animator.GetComponent<OffsetBuilder>() ?? animator.gameObject.AddComponent<OffsetBuilder>();
            // Keeps the offset within -0.8 to 0.1: the default -0.35 passes through unchanged,
            // while -1.2 becomes -0.8.
            float verticalOffset = Mathf.Clamp(ModelVerticalOffset.Value, -0.8f, 0.1f);
            offsets.rootPositionOffset = new Vector3(0f, verticalOffset, 0f);
            offsets.rootScale = Vector3.one;
            offsets.itemPositonOffset = Vector3.zero;
            offsets.itemRotationOffset = Quaternion.identity;
            offsets.UseNoPostProcessing = false;

            var renderers = prefab.GetComponentsInChildren<Renderer>(true);
            // Turns on view-model generation, which gives the custom view-model updater a
            // first-person model to adjust.
            offsets.GenerateViewModel = true;
            offsets.RemoveHelmet = true;
            // The renderer count includes inactive children because of the true argument above.
            Log.LogInfo("Prepared SolriNo humanoid prefab. " +
                        "Renderers=" + renderers.Length + "; " +
                        "avatar=" + animator.avatar.name + "; verticalOffset=" + verticalOffset.ToString("0.000"));
        }
    }
}
