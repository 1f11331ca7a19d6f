/*
 * Sets up the tile art on an object tagged TileAssets, then a World_Main and a LayeredPCGTest that
 * share one locator. Both start switched off and are listed on an ActivateOnStart object, which
 * comes first in the scene array, so one "Start" pass turns them on before they receive it too.
 * Five "Update" frames then move the locator and print the tile count and the player's position. A
 * last series of messages draws gizmos before and after a calculation, clears the preview and logs
 * a test.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds in code the scene that the editor would hold, with blank
/// placeholders for the art, then sends the messages that the engine and the editor would.
/// The first argument, when given, is World_Main's tileModule: SimpleTile or MapTile.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // The tag equals the type name, which is what Hierarchy.GetComponentWithTag<TileAssets>
        // searches for.
        GameObject tileAssetsObject = new GameObject("TileAssets") { tag = "TileAssets" };
        TileAssets tileAssets = tileAssetsObject.AddComponent<TileAssets>();
        // Fills all 16 slots, so GetTilePrefab finds a placeholder for any waterIndex from 0 to
        // 15.
        for (int i = 0; i < tileAssets.tilePrefabs.Length; i++)
            tileAssets.tilePrefabs[i] = new GameObject("tile with waterIndex " + i);
        tileAssets.grasstiles_water_dirt_side = new GameObject("grasstiles_water_dirt_side");
        tileAssets.grasstiles_water_dirt_side_with_water = new GameObject("grasstiles_water_dirt_side_with_water");
        tileAssets.grasstiles_water_dirt_corner = new GameObject("grasstiles_water_dirt_corner");

        Transform locator = new GameObject("Locator").transform;
        GameObject worldObject = new GameObject("World");
        World_Main world = worldObject.AddComponent<World_Main>();
        world.locator = locator;
        world.player = new GameObject("Player").transform;
        world.generatedContent = new GameObject("GeneratedContent").transform;
        // With no argument, World_Main keeps its own default tileModule.
        if (args.Length > 0) world.tileModule = args[0];

        GameObject previewObject = new GameObject("LayeredPCGTest");
        LayeredPCGTest preview = previewObject.AddComponent<LayeredPCGTest>();
        preview.locator = locator;
        preview.size = 1;

        GameObject activator = new GameObject("ActivateOnStart");
        activator.AddComponent<ActivateOnStart>().gameObjects = new[] { worldObject, previewObject };
        // Switched off after setup, so they skip messages until the activator's Start turns them
        // on again.
        worldObject.SetActive(false);
        previewObject.SetActive(false);

        GameObject[] scene = { activator, worldObject, previewObject };
        void Send(string message)
        {
            // Objects get the message in array order, and inactive ones ignore it. A component
            // without a parameterless method of that name is skipped.
            foreach (GameObject gameObject in scene) gameObject.SendMessage(message);
        }
        Send("Start");

        for (int frame = 1; frame <= 5; frame++)
        {
            // The locator moves 3 in x and 2 in z per frame, from (3, 0, 2) at frame 1 to (15, 0,
            // 10) at frame 5.
            locator.position = new Vector3(frame * 3, 0, frame * 2);
            Send("Update");
            Console.WriteLine("Frame " + frame + ": locator at " + locator.position + ", " +
                              world.generatedContent.Cast<Transform>().Count() + " tiles, player at " + world.player.position);
        }

        // OnDrawGizmos is sent before and after Calculate, so the output shows the drawing both
        // without and with a calculation.
        foreach (string message in new[] { "OnDrawGizmos", "Calculate", "OnDrawGizmos", "Clear", "Test" })
        {
            Console.WriteLine("-- " + message);
            Send(message);
        }
    }
}
