// The start: the loader's part, then the game's for each suit named.
using System;
using System.Linq;
using ModelReplacement;
using SolriNo;
using UnityEngine;

new GameObject("Loader").AddComponent<SolriNoPlugin>();
foreach (string suit in args)
{
    BodyReplacementBase body = ModelReplacementAPI.PutOnSuit(new GameObject("Player"), suit);
    Console.WriteLine(suit + ": " + (body == null ? "default model" : body.replacementModel.name + ", hand.L " +
        body.replacementViewModel.GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == "hand.L").localScale.x));
}
