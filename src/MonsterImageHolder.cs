/*
 * Builds a lookup from sprite name to Sprite for the Monstropedia by loading every sprite in a
 * fixed list of atlases from the Unity Resources folder. All loading happens in the constructor.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterImageHolder
{
    //Словарь со всеми монстрами.
    public Dictionary<string,Sprite> monsterImages = new Dictionary<string, Sprite>();

    //Названия текстурных атласов

    private string[] monsterAtlaseNames = new string[]{
        "MonstersTileset10",
        "MonstersTileset9",
        "MonstersTileset8",
        "MonstersTileset7",
        "MonstersTileset6",
        "MonstersTileset5",
        "MonstersTileset4",
        "MonstersTileset3",
        "MonstersTileset2",
        "MonstersTileset1",
        "MonstersAdds"
    };

    public MonsterImageHolder()
    {
        for(int i = 0;i < monsterAtlaseNames.Length;i++)
        {
            UploadSpritesFromResources(monsterAtlaseNames[i]);
        }
    }
    
    /// <summary>
    /// Resources.LoadAll returns every Sprite stored at that Resources path.
    /// </summary>
    private void UploadSpritesFromResources(string name)
    {
        Sprite[] images = Resources.LoadAll<Sprite>("Sprites/Monstropedia/" + name);
        for (int i = 0; i < images.Length; i++)
        {
            // Dictionary.Add throws on a duplicate key, so sprite names must be unique across all
            // the atlases.
            monsterImages.Add(images[i].name, images[i]);
        }
    }

}
