/*
 * Persists GameController's settings and progress in save.dat under
 * Application.persistentDataPath. save snapshots the fields into a SaveInfo and writes it with
 * BinaryFormatter, replacing any earlier file. load reads it back through a binder that resolves
 * only SaveInfo and List<string>, or sets defaults when no file exists.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using UnityEngine;

public static class SaveLoadManager
{
    public static void save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates an existing save.
        FileStream file = new FileStream(Path.Combine(Application.persistentDataPath, "save.dat"), FileMode.Create);

        bf.Serialize(file, new SaveInfo(
            GameController.instance.highscore,
            GameController.instance.playSfx,
            GameController.instance.playMusic,
            GameController.instance.numOfCoins,
            GameController.instance.hatEquipped,
            GameController.instance.hatOwned));
        file.Close();
    }

    public static void load()
    {
        if (File.Exists(Path.Combine(Application.persistentDataPath, "save.dat")))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new SaveInfoBinder();
            using FileStream file = new FileStream(Path.Combine(Application.persistentDataPath, "save.dat"), FileMode.Open);
            // A SerializationException from the binder or a malformed file propagates out of load,
            // and GameController is left unchanged because nothing is assigned before this point.
            SaveInfo saveInfo = (SaveInfo)bf.Deserialize(file);

            GameController.instance.highscore = saveInfo.highscore;
            GameController.instance.playSfx = saveInfo.playSfx;
            GameController.instance.playMusic = saveInfo.playMusic;
            GameController.instance.numOfCoins = saveInfo.numOfCoins;
            // Null hat data falls back to the first entry in hats, the same default used when
            // there is no file.
            GameController.instance.hatOwned = saveInfo.hatOwned ?? new List<string> { GameController.instance.hats[0].name };
            GameController.instance.hatEquipped = saveInfo.hatEquipped ?? GameController.instance.hats[0].name;
        }
        else
        {
            GameController.instance.highscore = 0;
            GameController.instance.playSfx = true;
            GameController.instance.playMusic = true;
            GameController.instance.numOfCoins = 0;
            GameController.instance.hatOwned = new List<string> { GameController.instance.hats[0].name };
            GameController.instance.hatEquipped = GameController.instance.hats[0].name;
        }
    }

    private class SaveInfoBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(SaveInfo).FullName)
            {
                return typeof(SaveInfo);
            }
            // The serialized name of List<string> carries the string type's assembly-qualified
            // name after this prefix, so only the prefix is matched.
            if (typeName.StartsWith("System.Collections.Generic.List`1[[System.String,"))
            {
                return typeof(List<string>);
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }
    }
}

/// <summary>
/// BinaryFormatter stores these fields by name, so renaming or retyping one can stop existing save
/// files from loading.
/// </summary>
[System.Serializable]
public class SaveInfo
{
    public int highscore;
    public bool playSfx;
    public bool playMusic;
    public int numOfCoins;
    public string hatEquipped;
    public List<string> hatOwned;

    public SaveInfo(int highscore, bool playSfx, bool playMusic, int numOfCoins, string hatEquipped, List<string> hatOwned)
    {
        this.highscore = highscore;
        this.playSfx = playSfx;
        this.playMusic = playMusic;
        this.numOfCoins = numOfCoins;
        this.hatEquipped = hatEquipped;
        this.hatOwned = hatOwned;
    }
}
