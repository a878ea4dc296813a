// The developer keys' objects: the Tavern's kept windows that DeveloperScript's keys reach from the dungeon (F5's save
// reads the skill book and the stash, S fills the stash), made as the Tavern makes them when none is there.
using UnityEngine;

namespace Host
{
    public static partial class SceneSetup
    {
        static void DevObjects()
        {
            if (None<global::SkillBook>()) SkillBook();
            if (None<global::SharedStash>())
            {
                SharedStash();
                StashCellParts(GameObject.Find("UserInterfaceCamera").GetComponent<Camera>());
            }
        }
    }
}
