/*
 * Loads the Sam model from an asset bundle, caps its smoothness and can compress its textures,
 * then hands out one shared template with a vertical offset and a scale fitted to each player.
 * Directory must be set and Build run first, because GetTemplate and GetScale both read the
 * template that Build stores.
 */
using System;
using System.IO;
using System.Linq;
using GameNetcodeStuff;
using ModelReplacement;
using UnityEngine;

namespace SamModel
{
    public static class SamAssets
    {
        public static string Directory;

        static GameObject template;
        /// <summary>
        /// Lowest bone height of the unscaled template, measured once in Build.
        /// </summary>
        static float soles;

        public static void Build()
        {
            template = AssetBundle.LoadFromFile(Path.Combine(Directory, "sam")).LoadAsset<GameObject>("Sam");
            Shader lit = Shader.Find("HDRP/Lit");
            foreach (Material material in template.GetComponentsInChildren<Renderer>().SelectMany(r => r.sharedMaterials))
            {
                if (lit != null) material.shader = lit;
                // Smoothness can only go down, so a material at 0.9 with a cap of 0.5 ends at 0.5.
                material.SetFloat("_Smoothness", Math.Min(material.GetFloat("_Smoothness"), Plugin.MaxSmoothness.Value));
                if (Plugin.CompressTextures.Value) ((Texture2D)material.mainTexture).Compress(true);
            }
            soles = template.GetComponentsInChildren<Transform>().Min(t => t.position.y);
            template.AddComponent<OffsetBuilder>().GenerateViewModel = Plugin.GenerateViewModel.Value;
        }

        public static GameObject GetTemplate(PlayerControllerB controller)
        {
            // Each call overwrites the offset on the one shared template. For example, soles -0.1
            // at scale 2 with a hips offset of 0 gives a y of 0.2.
            template.GetComponent<OffsetBuilder>().rootPositionOffset =
                new Vector3(0f, Plugin.HipsOffset.Value - soles * GetScale(controller), 0f);
            return template;
        }

        public static float GetScale(PlayerControllerB controller)
        {
            bool legs = Plugin.FitTo.Value == "Legs";
            // Any FitTo other than Legs measures the arm. A player limb of 0.9 over a template
            // limb of 0.45, with a multiplier of 1, gives a scale of 2.
            return Limb(controller.gameObject, legs ? "thigh.L" : "arm.L_upper", legs ? "foot.L" : "hand.L")
                / Limb(template, legs ? "LeftUpperLeg" : "LeftUpperArm", legs ? "LeftFoot" : "LeftHand")
                * Plugin.ScaleMultiplier.Value;
        }

        static float Limb(GameObject root, string from, string to)
        {
            Transform[] bones = root.GetComponentsInChildren<Transform>();
            return Vector3.Distance(bones.First(b => b.name == from).position, bones.First(b => b.name == to).position);
        }
    }
}
