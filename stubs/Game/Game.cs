// Stand-in for the game: loads the plug-ins; a player wears a suit and dies.
using System;
using System.IO;
using System.Reflection;
using BepInEx;
using GameNetcodeStuff;
using ModelReplacement;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

var plugins = new GameObject("BepInEx");
foreach (string dll in Directory.GetFiles("BepInEx/plugins", "*.dll", SearchOption.AllDirectories))
    foreach (Type type in Assembly.LoadFrom(dll).GetTypes())
        if (type.IsDefined(typeof(BepInPlugin))) plugins.AddComponent(type);
SceneManager.LoadScene("InitScene");
GraphicsSettings.renderPipelineAsset = "HDRP";
SceneManager.LoadScene("MainMenu");

GameObject player = AssetBundle.LoadFromFile(AppContext.BaseDirectory + "player").LoadAsset<GameObject>("Player");
var controller = player.AddComponent<PlayerControllerB>();
var body = (BodyReplacementBase)ModelReplacementAPI.SetPlayerSuit(controller, args.Length > 0 ? args[0] : "Sam");
if (body == null)
{
    Console.WriteLine("The player wears the game's own suit.");
    return;
}
body.LateUpdate();
controller.isPlayerDead = true;
body.LateUpdate();
GameObject model = body.replacementModel;
Material material = model.GetComponentsInChildren<Renderer>()[0].sharedMaterials[0];
Console.WriteLine($"{model.name} scale {model.transform.localScale.x:0.000} height {model.transform.position.y:0.000} " +
    $"smoothness {material.GetFloat("_Smoothness"):0.000} {material.mainTexture.format} {material.shader?.name ?? "none"} " +
    $"view model {body.replacementViewModel != null} dead body {body.replacementDeadBody.transform.localScale.x:0.000}");
