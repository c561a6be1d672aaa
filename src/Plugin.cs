/*
 * Turns suits named in the config into the Sam model through ModelReplacementAPI. On load, Awake
 * binds the settings, records the plugin folder for SamAssets, moves the More Suits texture into
 * place and subscribes to scene loads. Each scene load then checks whether the HDRP/Lit shader can
 * be found. Once it can, or on the fourth scene regardless, the handler unsubscribes, builds the
 * assets through SamAssets.Build and registers SamReplacement for every configured suit name. The
 * static log and config entries are shared with the other classes, and SamReplacement logs through
 * Plugin.Log.
 */
using System;
using System.IO;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using ModelReplacement;

namespace SamModel
{
    /// <summary>
    /// The hard dependency stops the plugin loading without ModelReplacementAPI. The soft one only
    /// makes BepInEx load More Suits first when it is installed.
    /// </summary>
    [BepInPlugin(Guid, Name, Version)]
    [BepInDependency("meow.ModelReplacementAPI", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("x753.More_Suits", BepInDependency.DependencyFlags.SoftDependency)]
    public class Plugin : BaseUnityPlugin
    {
        public const string Guid = "syrelor.sammodel";
        public const string Name = "Sam Model";
        public const string Version = "1.0.1";

        internal static ManualLogSource Log;
        internal static ConfigEntry<string> SuitNames;
        internal static ConfigEntry<string> FitTo;
        internal static ConfigEntry<float> ScaleMultiplier;
        internal static ConfigEntry<float> HipsOffset;
        internal static ConfigEntry<float> MaxSmoothness;
        internal static ConfigEntry<bool> CompressTextures;
        internal static ConfigEntry<bool> GenerateViewModel;

        /// <summary>
        /// These are static so the one-time build guard and the retry count live for the whole
        /// session.
        /// </summary>
        static bool started;
        static int attempts;

        void Awake()
        {
            Log = Logger;

            SuitNames = Config.Bind("General", "SuitNames", "Sam",
                "Comma separated suit names that turn the wearer into Sam.");

            FitTo = Config.Bind("Model", "FitTo", "Arms",
                new ConfigDescription("What the automatic size is matched to. Arms: the hands land on the player's hands (about as tall as a vanilla player). Legs: the legs are as long as the player's (smaller, hands fall short).",
                    new AcceptableValueList<string>("Arms", "Legs")));
            ScaleMultiplier = Config.Bind("Model", "ScaleMultiplier", 1.0f,
                "Extra scale on top of the automatic size.");
            HipsOffset = Config.Bind("Model", "HipsOffset", 0.0f,
                "Raises (positive) or lowers the model, in game units; a player is about 2.6 units tall. The soles are put on the floor automatically, use this only to fine-tune.");
            MaxSmoothness = Config.Bind("Model", "MaxSmoothness", 0.75f,
                "Upper limit of surface smoothness. Lower it if the gear looks too shiny.");
            CompressTextures = Config.Bind("Performance", "CompressTextures", true,
                "Compress textures on load. Uses about a quarter of the video memory; loading takes a little longer.");
            GenerateViewModel = Config.Bind("Model", "GenerateViewModel", false,
                "Let ModelReplacementAPI build first person arms from the model instead of showing the vanilla arms.");

            // This must run before EnsureSuitTexture and before any scene load, since both the
            // texture search and SamAssets read this folder.
            SamAssets.Directory = Path.GetDirectoryName(Info.Location);

            EnsureSuitTexture(SamAssets.Directory);

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        // Makes sure Sam.png lies in a "moresuits" folder; if none does, the
        // first one found is moved into such a folder beside the plugin.
        static void EnsureSuitTexture(string directory)
        {
            try
            {
                // The search is recursive, so a Sam.png in any subfolder of the plugin folder
                // counts.
                string[] existing = Directory.GetFiles(directory, "Sam.png", SearchOption.AllDirectories);
                foreach (string file in existing)
                {
                    string parent = Path.GetFileName(Path.GetDirectoryName(file));
                    if (string.Equals(parent, "moresuits", StringComparison.OrdinalIgnoreCase)) return;
                }
                // When this is reached, no match sits in a moresuits folder, so either there is
                // none at all or every copy is elsewhere.
                if (existing.Length == 0)
                {
                    Log.LogWarning("Sam.png (the suit texture for More Suits) is missing; the suit will not appear on the rack.");
                    return;
                }
                string targetFolder = Path.Combine(directory, "moresuits");
                Directory.CreateDirectory(targetFolder);
                // The file is copied and then the source deleted. If the delete throws, the catch
                // only logs it and the copy stays in place.
                File.Copy(existing[0], Path.Combine(targetFolder, "Sam.png"), true);
                File.Delete(existing[0]);
                Log.LogInfo("Moved Sam.png into " + targetFolder + ".");
            }
            catch (Exception e)
            {
                Log.LogWarning("Could not place Sam.png into a moresuits folder: " + e.Message);
            }
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (started) return;

            // Wait a few scenes for the HDRP/Lit shader to become available.
            if (Shader.Find("HDRP/Lit") == null && ++attempts < 4)
            {
                Log.LogInfo("Render pipeline not ready in scene '" + scene.name + "', building the model on the next scene.");
                return;
            }
            started = true;
            // Unsubscribing, together with started, keeps the build and registration from running
            // more than once.
            SceneManager.sceneLoaded -= OnSceneLoaded;

            // After a failure, started stays true, so the build is not retried. Any suit names
            // registered before the exception stay registered.
            try
            {
                float startTime = Time.realtimeSinceStartup;
                SamAssets.Build();
                // For example, "Sam, Sam2,," registers "Sam" and "Sam2". The blank entries are
                // trimmed to empty strings and skipped.
                foreach (string raw in SuitNames.Value.Split(','))
                {
                    string name = raw.Trim();
                    if (name.Length == 0) continue;
                    ModelReplacementAPI.RegisterSuitModelReplacement(name, typeof(SamReplacement));
                    Log.LogInfo("Suit '" + name + "' now wears the Sam model.");
                }
                Log.LogInfo("Sam model ready in " + (Time.realtimeSinceStartup - startTime).ToString("0.0") + " s.");
            }
            catch (Exception e)
            {
                Log.LogError("Sam model could not be built, the suit will look like a normal suit.\n" + e);
            }
        }
    }
}
