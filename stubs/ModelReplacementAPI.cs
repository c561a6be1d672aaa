// Stand-in for ModelReplacementAPI and the game's player.
using System;
using System.Collections.Generic;
using System.Linq;
using GameNetcodeStuff;
using UnityEngine;

namespace ModelReplacement
{
    public static class ModelReplacementAPI
    {
        static readonly Dictionary<string, Type> suits = new Dictionary<string, Type>();

        public static void RegisterSuitModelReplacement(string suitNameToReplace, Type type) => suits[suitNameToReplace] = type;

        public static Component SetPlayerSuit(PlayerControllerB player, string suitName) =>
            suits.TryGetValue(suitName, out Type type) ? player.gameObject.AddComponent(type) : null;
    }

    public class OffsetBuilder : MonoBehaviour
    {
        public Vector3 rootPositionOffset;
        public bool GenerateViewModel;
    }

    public abstract class BodyReplacementBase : MonoBehaviour
    {
        public PlayerControllerB controller;
        public GameObject replacementModel, replacementViewModel, replacementDeadBody;
        Vector3 scale;

        protected abstract GameObject LoadAssetsAndReturnModel();
        protected virtual void AddModelScripts() { }

        protected virtual void Awake()
        {
            controller = gameObject.GetComponent<PlayerControllerB>();
            GameObject model = LoadAssetsAndReturnModel();
            float ratio = Height(controller.gameObject) / Height(model);
            scale = new Vector3(ratio, ratio, ratio);
            var offset = model.GetComponent<OffsetBuilder>();
            replacementModel = Instantiate(model);
            replacementModel.transform.localScale = scale;
            replacementModel.transform.position = controller.transform.position + offset.rootPositionOffset;
            if (offset.GenerateViewModel) replacementViewModel = Instantiate(model);
            AddModelScripts();
        }

        public virtual void LateUpdate()
        {
            if (!controller.isPlayerDead) return;
            if (replacementDeadBody == null) replacementDeadBody = Instantiate(replacementModel);
            replacementDeadBody.transform.localScale = scale;
        }

        static float Height(GameObject root)
        {
            Transform[] all = root.GetComponentsInChildren<Transform>();
            return all.Max(t => t.position.y) - all.Min(t => t.position.y);
        }
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB : MonoBehaviour { public bool isPlayerDead; }
}
