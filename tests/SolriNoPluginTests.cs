/*
 * These xUnit tests run the plugin against stub assets and check what the model API then hands out
 * when a player puts on a suit. Start resets the API's static registries, writes a config file and
 * an optional text bundle, and then adds the plugin so that its Awake runs. PutOn and Scale
 * inspect the resulting bodies and their bones. All tests share those statics and files, so each
 * begins with Start.
 */
using System;
using System.IO;
using System.Linq;
using ModelReplacement;
using ModelReplacement.AvatarBodyUpdater;
using UnityEngine;
using Xunit;

namespace SolriNo.Tests
{
    public class SolriNoPluginTests
    {
        /// <summary>
        /// The root SolriNoModel carries an Animator whose avatar A is valid and human, and it has
        /// two hand bones beneath it.
        /// </summary>
        private const string Model = "SolriNoModel Animator:A:valid:human\nSolriNoModel/hand.L\nSolriNoModel/hand.R";

        private static void Start(string config, string bundle)
        {
            // Registrations from an earlier test would otherwise persist in the static class and
            // satisfy later assertions.
            ModelReplacementAPI.overrideModel = null;
            ModelReplacementAPI.suitModels.Clear();
            Directory.CreateDirectory("BepInEx/config");
            File.WriteAllText("BepInEx/config/SylaRa.SolriNo.cfg", config);
            string bundlePath = AppContext.BaseDirectory + "solrinoassets";
            // File.Delete does nothing when the file is missing, and deleting first ensures a null
            // bundle means no file rather than one left over.
            File.Delete(bundlePath);
            if (bundle != null)
            {
                File.WriteAllText(bundlePath, bundle);
            }

            new GameObject("Loader").AddComponent<SolriNoPlugin>();
        }

        private static BodyReplacementBase PutOn(string suit) => ModelReplacementAPI.PutOnSuit(new GameObject("Player"), suit);

        private static float Scale(GameObject model, string bone) =>
            model.GetComponentsInChildren<Transform>(true).Single(t => t.gameObject.name == bone).localScale.x;

        [Fact]
        public void StartPreparesTheModelForTheSuit()
        {
            Start("[Visuals]\nModelVerticalOffset = -2", Model);
            OffsetBuilder offsets = PutOn("SolriNo").replacementModel.GetComponent<OffsetBuilder>();
            Assert.Equal(-0.8f, offsets.rootPositionOffset.y);
            Assert.True(offsets.GenerateViewModel && offsets.RemoveHelmet);
        }

        [Fact]
        public void ReplaceEveryPlayerGivesEverySuitTheModel()
        {
            Start("[Testing]\nReplaceEveryPlayer = true", Model);
            Assert.IsType<SolriNoBodyReplacement>(PutOn("Default"));
        }

        [Fact]
        public void OnlyTheSuitGetsAnInstanceOfTheModel()
        {
            Start("", Model);
            GameObject body = PutOn("SolriNo").replacementModel;
            Assert.Equal("SolriNoModel", body.name);
            // Each PutOn gets its own instance rather than a shared one.
            Assert.NotSame(PutOn("SolriNo").replacementModel, body);
            Assert.Null(PutOn("Default"));
        }

        [Fact]
        public void OnlyTheFirstPersonHandsAreScaled()
        {
            Start("[Visuals]\nFirstPersonHandScale = 0.1", Model);
            // A second body shows that the prefab kept scale 1.
            PutOn("SolriNo");
            BodyReplacementBase body = PutOn("SolriNo");
            // Both view-model hands are expected at 0.2 while the body's hand keeps 1.
            Assert.Equal(new[] { 0.2f, 0.2f, 1f }, new[] { Scale(body.replacementViewModel, "hand.L"),
                Scale(body.replacementViewModel, "hand.R"), Scale(body.replacementModel, "hand.L") });
        }

        [Fact]
        public void FaultyAssetsRegisterNothing()
        {
            Start("", null);
            Assert.Null(PutOn("SolriNo"));
            Start("", "OtherModel");
            Assert.Null(PutOn("SolriNo"));
            // A root without an Animator, and next one whose avatar is valid but not human, must
            // make Start throw.
            Assert.Throws<InvalidOperationException>(() => Start("", "SolriNoModel"));
            Assert.Throws<InvalidOperationException>(() => Start("", "SolriNoModel Animator:A:valid"));
            // The failed Start cleared the registries first, so nothing stays registered.
            Assert.Null(PutOn("SolriNo"));
        }
    }
}
