/*
 * Loads the current round theme's tile sprites from Resources on Awake and publishes them in
 * SpriteSwapper's static dictionary under theme-independent keys such as "Floor_1" or "Door_Side".
 * Awake sizes the arrays from the public counts, loadSprites fills them from numbered asset paths,
 * and addSpritesToDict then rebuilds the dictionary from those arrays, so RoundController.instance
 * must already hold a theme. Missing splinter sprites fall back to a shared general set.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteSwapSetup : MonoBehaviour
{
    public static SpriteSwapSetup instance = null;

    Sprite[] floors;
    Sprite[] hallwayWalls;
    Sprite[] roomWalls;
    Sprite outlineStraight;
    Sprite outlineCorner;
    Sprite doorFront;
    Sprite doorFrontCrack;
    Sprite doorSide;
    Sprite[] splinters;

    /// <summary>
    /// These counts are read once in Awake to size the arrays, and each one also fixes how many
    /// numbered keys get added.
    /// </summary>
    public int numOfFloorTiles = 2;
    public int numOfHallwayWallTiles = 4;
    public int numOfRoomWallTiles = 3;
    public int numOfSplinters = 9;

    void Awake()
    {
        instance = this;

        floors = new Sprite[numOfFloorTiles];
        hallwayWalls = new Sprite[numOfHallwayWallTiles];
        roomWalls = new Sprite[numOfRoomWallTiles];
        splinters = new Sprite[numOfSplinters];

        loadSprites();
        addSpritesToDict();
    }

    void loadSprites()
    {
        // A theme value named X builds the prefix "Themes/X/Tiles/x", to which each asset suffix
        // is appended.
        string path = "Themes/" + RoundController.instance.theme.ToString() + "/Tiles/"
            + RoundController.instance.theme.ToString().ToLower();

        for (int i = 0; i < floors.Length; i++)
        {
            // Asset numbers start at 1, so index 0 loads "_floor_1"; a missing asset leaves a null
            // entry that is still added to the dictionary.
            floors[i] = (Sprite)Resources.Load(path + "_floor_" + (i+1).ToString(), typeof(Sprite));
        }

        for (int i = 0; i < hallwayWalls.Length; i++)
        {
            hallwayWalls[i] = (Sprite)Resources.Load(path + "_hallway_wall_" + (i + 1).ToString(), typeof(Sprite));
        }

        for (int i = 0; i < roomWalls.Length; i++)
        {
            roomWalls[i] = (Sprite)Resources.Load(path + "_room_wall_" + (i + 1).ToString(), typeof(Sprite));
        }

        outlineStraight = (Sprite)Resources.Load(path + "_outline_straight", typeof(Sprite));
        outlineCorner = (Sprite)Resources.Load(path + "_outline_corner", typeof(Sprite));

        doorFront = (Sprite)Resources.Load(path + "_door_front", typeof(Sprite));
        doorFrontCrack = (Sprite)Resources.Load(path + "_door_front_crack", typeof(Sprite));
        doorSide = (Sprite)Resources.Load(path + "_door_side", typeof(Sprite));

        for (int i = 0; i < splinters.Length; i++)
        {
            Sprite tempSplinter = (Sprite)Resources.Load(path + "_splinter_" + (i + 1).ToString(), typeof(Sprite));

            // Theme-specific splinters are optional: a missing splinter 3, for example, loads
            // "general_splinter_3" instead.
            if (tempSplinter != null)
            {
                splinters[i] = tempSplinter;
            }
            else
            {
                splinters[i] = (Sprite)Resources.Load("Themes/General/Tiles/general_splinter_" + (i + 1).ToString(), typeof(Sprite));
            }
        }
    }

    void addSpritesToDict()
    {
        // A fresh dictionary replaces any earlier one, so running setup again does not make Add
        // throw on duplicate keys.
        SpriteSwapper.spriteSwapDict = new Dictionary<string, Sprite>();

        for (int i = 0; i < floors.Length; i++)
        {
            SpriteSwapper.spriteSwapDict.Add("Floor_" + (i + 1).ToString(), floors[i]);
        }

        for (int i = 0; i < hallwayWalls.Length; i++)
        {
            SpriteSwapper.spriteSwapDict.Add("Hallway_Wall_" + (i + 1).ToString(), hallwayWalls[i]);
        }

        for (int i = 0; i < roomWalls.Length; i++)
        {
            SpriteSwapper.spriteSwapDict.Add("Room_Wall_" + (i + 1).ToString(), roomWalls[i]);
        }

        SpriteSwapper.spriteSwapDict.Add("Outline_Straight", outlineStraight);
        SpriteSwapper.spriteSwapDict.Add("Outline_Corner", outlineCorner);

        SpriteSwapper.spriteSwapDict.Add("Door_Front", doorFront);
        SpriteSwapper.spriteSwapDict.Add("Door_Front_Crack", doorFrontCrack);
        SpriteSwapper.spriteSwapDict.Add("Door_Side", doorSide);

        for (int i = 0; i < splinters.Length; i++)
        {
            SpriteSwapper.spriteSwapDict.Add("Splinter_" + (i + 1).ToString(), splinters[i]);
        }
    }
}
