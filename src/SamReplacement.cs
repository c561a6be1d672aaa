using BepInEx;
using UnityEngine;
using ModelReplacement;

namespace SamModel
{
    // Wears Sam instead of the wearer.
    public class SamReplacement : BodyReplacementBase
    {
        // Set once the API has handed back something we cannot use as a scale.
        static bool apiScaleUnusable;

        /// <summary>
        /// Per instance, so each wearer logs the correction at most once.
        /// </summary>
        bool scaleReported;

        protected override GameObject LoadAssetsAndReturnModel()
        {
            return SamAssets.GetTemplate(controller);
        }

        protected override void AddModelScripts()
        {
            EnforceScale(replacementModel);
        }

        public override void LateUpdate()
        {
            // The base call must come first; it can reset the dead body's scale, which is then
            // overwritten below.
            base.LateUpdate();

            // Runs after the API's own LateUpdate, so the dead body keeps our scale.
            if (apiScaleUnusable && replacementDeadBody != null)
                EnforceScale(replacementDeadBody);
        }

        void EnforceScale(GameObject model)
        {
            if (model == null) return;

            float scale = SamAssets.GetScale(controller);
            Vector3 current = model.transform.localScale;

            // Only x is checked for NaN, infinity or a value at or below zero; y and z fall
            // through to the tolerance test.
            bool usable = !float.IsNaN(current.x) && !float.IsInfinity(current.x) && current.x > 0f;
            if (!usable) apiScaleUnusable = true;

            // Each axis may differ by up to 1% of the target, e.g. a target of 1.2 accepts 1.188
            // to 1.212.
            if (!usable
                || Mathf.Abs(current.x - scale) > 0.01f * scale
                || Mathf.Abs(current.y - scale) > 0.01f * scale
                || Mathf.Abs(current.z - scale) > 0.01f * scale)
            {
                if (!scaleReported)
                {
                    scaleReported = true;
                    Plugin.Log.LogInfo("API scale was " + current.x.ToString("0.000") + ", using " + scale.ToString("0.000") + ".");
                }
                model.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }
}
