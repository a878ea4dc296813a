/*
 * Runs a character's death as a coroutine. It first removes the character from its room and the
 * dungeon, sets its collision state, updates the player's kill counts, quest items and highlights,
 * and dismisses summons whose master it was. It then searches outward from the death cell for a
 * nearby spot on the saved dungeon map, using map values and downward raycasts to reject spots,
 * and slides the body there with a small hop. The chosen cell is written with 666 into the map
 * array held by the initial save. ActionLog writes the defeat line and, for non-player deaths, the
 * player's on-kill health and mana regeneration amounts.
 */
using UnityEngine;
using System.Collections;

public class DyingAction : BaseAction
{
    #region Private

    /// <summary>
    /// World position captured when the coroutine starts. Every raycast origin, marker and slide
    /// target in the corpse search is an offset from it, not from the live position.
    /// </summary>
    Vector3 charPos;

    private Bounds bounds;
    
    /// <summary>
    /// Origin of the most recent downward raycast in the corpse search.
    /// </summary>
    private Vector3 pos;

    /// <summary>
    /// Results of that raycast; only the number of hits is used, to reject a spot.
    /// </summary>
    private RaycastHit[] hitColliders;

    private Collider[] colliderArray;

    /// <summary>
    /// Marker object with a half-unit BoxCollider placed at the accepted corpse spot; it is
    /// destroyed when the horizontal slide tween completes.
    /// </summary>
    private GameObject dead;

    #endregion

    #region Abilities

    /// <summary>
    /// Reads the world bounds of the MeshRenderer on the source's deep child tagged Model, so the
    /// source needs such a child with a MeshRenderer when the action is created.
    /// </summary>
    public DyingAction(Character source, BaseEntity target = null, params object[] actionParameters) :
        base(source, target, actionParameters)
    {

        bounds = source.gameObject.transform.FindDeepChildByTag("Model").GetComponent<MeshRenderer>().bounds;
        Vector3 result = MathHelper.GetDirection(source.position, new Vector3(-124, 0, 35));

    }

    /// <summary>
    /// Bookkeeping and list removal all happen on the first step, up to the first yield. The boss
    /// outro wait, corpse search and body animation follow over later frames.
    /// </summary>
    public override IEnumerator Coroutine()
    {
        charPos = sourceCharacter.position;

        // Set before the summon check, so it is set for every dying character, including summons
        // that skip the rest.
        sourceCharacter.isDying = true;

        // Everything below, including marking the action finished, runs only for a character that
        // is not a summon or that carries the Possession status.
        if (!(sourceCharacter.behavior is SummonBehaviour) || sourceCharacter.characterStatus.Contains(CharacterStatus.Possession))
        {
            // On level index 1, the tutorial lieutenant's death flashes each prison door in its
            // room that at least one prisoner in the room has a path to. A non-null path result
            // counts as reachable, and the first such prisoner ends the check for that door.
            if (sourceCharacter.type == CharactersEnums.TutorialLieutenant && Global.GetCurrentLevelIndex == 1)
            {
                for (int i = 0; i < sourceCharacter.room.interactableEntities.Count; i++)
                {
                    if (Global.GetCurrentLevelIndex == 1 && sourceCharacter.room.interactableEntities[i].entityType == InteractableEntityType.PrisonDoor)
                    {
                        bool check = false;

                        for (int j = 0; j < sourceCharacter.room.characters.Count; j++)
                        {
                            if (sourceCharacter.room.characters[j].behavior is PrisonerBehavior)
                            {
                                if (PathController.CheckPathToDestination(sourceCharacter.room.characters[j].position, sourceCharacter.room.interactableEntities[i].position, sourceCharacter.room.characters[j]) != null)
                                {
                                    check = true;
                                    break;
                                }
                            }
                        }

                        if (check)
                        {
                            sourceCharacter.room.interactableEntities[i].gameObject.GetComponentInChildren<HighlightScriptDoors>().highlight.FlashingOn(Color.yellow, Color.clear, 0.5f);
                        }
                    }
                }
            }

            // If the monster-range highlight is anchored on the tile this character stands on, its
            // mouse-exit handler is invoked to clear that range display.
            if (Global.isHighlightMonsterRangeCurrentTile != null && sourceCharacter.location == Global.isHighlightMonsterRangeCurrentTile.entity.location)
            {
                Global.isHighlightMonsterRangeCurrentTile.HighlightMonstersAttackRangeMouseExit();
            }

            // In combat with movement left, the player's path highlight is cleared and redrawn.
            // Out of combat it is only cleared, and in combat with no distance left it is left as
            // is.
            if(Global.player.distanceLeft > 0 && Global.player.inCombat)
            {
                Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
                Global.player.gameObject.GetComponentInChildren<PathHighlight>().UpdateHighlight();
            }
            else if (!Global.player.inCombat)
            {
                Global.player.gameObject.GetComponentInChildren<PathHighlight>().ClearHighlight();
            }

            Global.characterSound.PlayEnemyDeathSound();

            // Sets the collision state of the character's location to false for its gridSize.
            PathController.ChangeCollisionMapTileState(
                new CollisionElement(sourceCharacter.location, false, sourceCharacter.gridSize));

            // The saved map is indexed [row, column] as [location.y, location.x]. The corpse
            // search reads it and writes into this same array.
            int[,] dungeonMap = SaveManager.inst.initialSave.dungeonData.dungeonMap;

            sourceCharacter.nameplateController.SetNameplateState(false);
            // Removal happens before the summon loop, so the snapshot taken below no longer
            // contains the dying character.
            sourceCharacter.room.characters.Remove(sourceCharacter);
            Global.dungeonController.characters.Remove(sourceCharacter);

            // Only the first quest item is handed to the player; any others stay on the dead
            // character.
            if(sourceCharacter.questItems.Count > 0)
            {
                Global.player.AddQuestItem(sourceCharacter.questItems[0]);
            }

            sourceCharacter.inCombat = false;

            // Kill statistics and the Monstropedia count change only for Monster instances. The
            // boss counter below is keyed on behavior and does not depend on this check.
            if (sourceCharacter is Monster)
            {
                Global.player.EnemyKilled(sourceCharacter);
                Global.player.totalEnemiesDefeated++;
                Monstropedia.inst.AccumulateDungeonMonsterKillCount(sourceCharacter);
            }

            if (sourceCharacter.behavior is BossBehavior)
            {
                Global.player.bossDefeated++;
            }

            // Snapshot of the dungeon list, taken after this character left it. Every character
            // whose SummonBehaviour master is the dying one has its actions cleared and a desummon
            // executed at once. Iterating the copy means the loop does not depend on whether those
            // calls change the list.
            Character[] charArray = Global.dungeonController.characters.ToArray();

            for (int i = 0; i < charArray.Length; i++)
            {
                if (charArray[i].behavior is SummonBehaviour && ((SummonBehaviour)(charArray[i].behavior)).master == sourceCharacter)
                {
                    DesumonAction desum = new DesumonAction(charArray[i]);
                    charArray[i].ClearActions();
                    charArray[i].AddAction(desum);
                    desum.Execute();
                    charArray[i].inCombat = false;

                }
            }


            PathController.ChangeCollisionMapTileState(
                new CollisionElement(sourceCharacter.location, false, sourceCharacter.gridSize));

            // Set here, before the outro wait and corpse animation, so the action already reports
            // finished while the rest of this coroutine still runs over later frames.
            status = ActionStatus.Finished;

            #region Wizard of Gems death animation

            // For the Wizard of Gems boss, input is blocked and the outro flag raised, then the
            // outro plays after 2.5 seconds. The corpse handling below still continues afterwards.
            if (sourceCharacter.behavior is WizardOfGemsBoss)
            {
                InputBlocker.inst.blockEnable = true;

                OutroLoader.inst.movieIsPlaying = true;
                yield return new WaitForSeconds(2.5f);
                OutroLoader.inst.PlayOutro();
            }

            #endregion

            #region CorpseMovement

            // positionX/positionY start at the death cell and end as the corpse cell.
            // startx/starty keep the start for the slide, and i1 is the distance tried in the
            // current pass.
            int positionX = (int)sourceCharacter.location.x;
            int positionY = (int)sourceCharacter.location.y;
            float startx = positionX, starty = positionY;
            bool findTile = true;
            int i1 = 0;
            bool changePosition = false;

            #region Highlight

                // Each hover or click component gets its exit call, where it has one, before it is
                // destroyed, so any highlight it shows is turned off rather than left on.
                if (sourceCharacter.gameObject.GetComponentInChildren<HighlightScriptChip>() != null)
                {
                    sourceCharacter.gameObject.GetComponentInChildren<HighlightScriptChip>().OnMouseExit();
                    Destroy(sourceCharacter.gameObject.GetComponentInChildren<HighlightScriptChip>());
                }

                if (sourceCharacter.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>() != null)
                {
                    sourceCharacter.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>().ConstantOffImmediate();
                    Destroy(sourceCharacter.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>());
                }

                if (sourceCharacter.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>() != null)
                {
                    Destroy(sourceCharacter.gameObject.GetComponentInChildren<HighlightingSystem.Highlighter>());
                }

                if (sourceCharacter.gameObject.GetComponentInChildren<ModelClickHandler>() != null)
                {
                    sourceCharacter.gameObject.GetComponentInChildren<ModelClickHandler>().OnMouseExit();
                    Destroy(sourceCharacter.gameObject.GetComponentInChildren<ModelClickHandler>());
                }

                if (sourceCharacter.gameObject.GetComponentInChildren<HighlightScript>() != null)
                {
                    sourceCharacter.gameObject.GetComponentInChildren<HighlightScript>().OnMouseExit();
                    Destroy(sourceCharacter.gameObject.GetComponentInChildren<HighlightScript>());
                }

            #endregion

            yield return new WaitForSeconds(.1f);

            // Single-cell characters search from their grid location. Each pass tries +row,
            // +column, -row and -column in that order, but the branches are else-if. Only the
            // first direction whose map test passes gets a raycast in that pass, and if the
            // raycast rejects it the others wait until i1 grows.
            if (sourceCharacter.gridSize <= 1)
            {
                while (findTile)
                {
                    // A row above 54 and below 65 passes without a map read; otherwise the cell
                    // must hold 0. At i1 = 0 this tests the death cell itself: for location (10,
                    // 20) with dungeonMap[20, 10] == 0 and a clear raycast, the body stays put and
                    // no slide runs.
                    if (positionY + i1 > 54 && positionY + i1 < 65 || positionY + i1 <= 54 && dungeonMap[positionY + i1, positionX] == 0)
                    {
                        if (positionY + i1 <= 54 && dungeonMap[positionY + i1, positionX] != 0)
                        {
                            changePosition = true;
                        }

                        pos = new Vector3(charPos.x, charPos.y + 1f, charPos.z + i1);
                        // Casts from one unit above the candidate straight down for 11 units. Two
                        // or more hits reject the spot, and a marker box that still exists there
                        // adds one hit.
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x, charPos.y, charPos.z + i1);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            // The corpse cell is recorded from location rather than charPos, and
                            // it is stamped only when it lies within the bound checked here.
                            positionY = (int)sourceCharacter.location.y + i1;

                            if (positionY <= 54)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionX + i1 > 54 && positionX + i1 < 65 || positionX + i1 <= 54 && dungeonMap[positionY, positionX + i1] == 0)
                    {
                        if (positionX + i1 <= 54 && dungeonMap[positionY, positionX + i1] != 0)
                        {
                            changePosition = true;
                        }

                        pos = new Vector3(charPos.x - i1, charPos.y + 1f, charPos.z);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x - i1, charPos.y, charPos.z);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionX = (int)sourceCharacter.location.x + i1;

                            if (positionX <= 54)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionY - i1 < 0 && positionY - i1 > -10 || positionY - i1 >= 0 && dungeonMap[positionY - i1, positionX] == 0)
                    {
                        if (positionY - i1 >= 0 && dungeonMap[positionY - i1, positionX] != 0)
                        {
                            changePosition = true;
                        }
                        
                        pos = new Vector3(charPos.x, charPos.y + 1f, charPos.z - i1);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x, charPos.y, charPos.z - i1);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionY = (int)sourceCharacter.location.y - i1;

                            if (positionY >= 0)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionX - i1 < 0 && positionX - i1 > -10 || positionX - i1 >= 0 && dungeonMap[positionY, positionX - i1] == 0)
                    {
                        if (positionX - i1 >= 0 && dungeonMap[positionY, positionX - i1] != 0)
                        {
                            changePosition = true;
                        }

                        pos = new Vector3(charPos.x + i1, charPos.y + 1f, charPos.z);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x + i1, charPos.y, charPos.z);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionX = (int)sourceCharacter.location.x - i1;

                            if (positionX >= 0)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    // Grows the search distance after every pass, whether or not a branch ran; the
                    // loop ends only when a spot is accepted.
                    i1++;
                }
            }
            else
            {
                // Larger characters search from the absolute integer parts of world x and z. Their
                // world offsets are one cell further (i1 + 1) than in the single-cell search.
                positionX = Mathf.Abs((int) sourceCharacter.position.x);
                positionY = Mathf.Abs((int) sourceCharacter.position.z);
                startx = positionX;
                starty = positionY;
                findTile = true;
               
                while (findTile)
                {
                    // Each candidate is tested against a footprint with height 2 and width 2,
                    // where width / 2 is 1 in integer division. For the +row branch at column 10,
                    // row 20 and i1 = 0, rows 20 and 22 at columns 8, 10 and 11 must all hold 0,
                    // or the spot is rejected.
                    int height = 2;
                    int width = 2;

                    // The outer +row test needs the row two past the candidate to be 54 or below,
                    // unless the candidate row itself is above 54 and below 65.
                    if (positionY + i1 > 54 && positionY + i1 < 65 || positionY + i1 + height <= 54 && dungeonMap[positionY + i1, positionX] == 0)
                    {
                        if (positionY + i1 + height <= 54)
                        {
                            if (dungeonMap[positionY + i1 + height, (int)(positionX - width)] != 0 || dungeonMap[positionY + i1 + height, (int)(positionX + width / 2)] != 0 ||dungeonMap[positionY + i1, (int)(positionX + width / 2)] != 0 || dungeonMap[positionY + i1, (int)(positionX - width)] != 0 || dungeonMap[positionY + i1, positionX] != 0 || dungeonMap[positionY + i1, positionX] != 0 ||dungeonMap[positionY + i1 + height, positionX] != 0 || dungeonMap[positionY + i1 + height, positionX] != 0)
                            {
                                changePosition = true;
                            }
                        }

                        pos = new Vector3(charPos.x, charPos.y + 1f, charPos.z + i1 + 1);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x, charPos.y, charPos.z + i1 + 1);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            // The recorded row is location.y + i1 + 1, matching the i1 + 1 world
                            // offset used for the marker.
                            positionY = (int)sourceCharacter.location.y + i1 + 1;

                            if (positionY <= 53)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionX + i1 > 54 && positionX + i1 < 65 || positionX + i1 + height <= 55 && dungeonMap[positionY, positionX + i1] == 0)
                    {
                        if (positionX + i1 + height <= 54)
                        {
                            if (dungeonMap[(int)(positionY - width / 2), positionX + i1 + height] != 0 || dungeonMap[(int)(positionY + width), positionX + i1 + height] != 0 || dungeonMap[(int)(positionY - width / 2), positionX + i1]  != 0 || dungeonMap[(int)(positionY + width), positionX + i1] != 0 || dungeonMap[positionY, positionX + i1] != 0 || dungeonMap[positionY, positionX + i1] != 0 || dungeonMap[positionY, positionX + i1 + height] != 0 || dungeonMap[positionY, positionX + i1 + height] != 0)
                            {
                                changePosition = true;
                            }
                        }

                        pos = new Vector3(charPos.x - i1 - 1, charPos.y + 1f, charPos.z);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x - i1 - 1, charPos.y, charPos.z);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionX = (int)sourceCharacter.location.x + i1 + 1;

                            if (positionX <= 54)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionY - i1 < -1 && positionY - i1 > -10 || positionY - i1 - height >= 0 && dungeonMap[positionY - i1, positionX] == 0)
                    {
                        if (positionY - i1 - height >= 0)
                        {
                            if (dungeonMap[positionY - i1 - height, (int)(positionX - width / 2)] != 0 || dungeonMap[positionY - i1 - height, (int)(positionX + width)] != 0 || dungeonMap[positionY - i1, (int)(positionX - width / 2)] != 0 || dungeonMap[positionY - i1, (int)(positionX + width)] != 0 || dungeonMap[positionY - i1, positionX] != 0 || dungeonMap[positionY - i1, positionX] != 0 || dungeonMap[positionY - i1 - height, positionX] != 0 || dungeonMap[positionY - i1 - height, positionX] != 0)
                            {
                                changePosition = true;
                            }
                        }

                        pos = new Vector3(charPos.x, charPos.y - 1f, charPos.z - i1);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x, charPos.y, charPos.z - i1 - 1);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionY = (int) sourceCharacter.location.y - i1 - 1;

                            if (positionY >= 0)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    else if (positionX - i1 < -1 && positionX - i1 > -10 || positionX - i1 - height >= 0 && dungeonMap[positionY, positionX - i1] == 0)
                    {
                        if (positionX - i1 - height >= 0)
                        {
                            if (dungeonMap[positionY - width, positionX - i1 - height] != 0 || dungeonMap[positionY + width / 2, positionX - i1 - height] != 0 || dungeonMap[positionY - width, positionX - i1] != 0 || dungeonMap[positionY + width / 2, positionX - i1] != 0 || dungeonMap[positionY, positionX - i1] != 0 || dungeonMap[positionY, positionX - i1] != 0 || dungeonMap[positionY, positionX - i1 - height] != 0 || dungeonMap[positionY, positionX - i1 - height] != 0)
                            {
                                changePosition = true;
                            }
                        }

                        pos = new Vector3(charPos.x + i1 + 1, charPos.y + 1f, charPos.z);
                        hitColliders = Physics.RaycastAll(pos, Vector3.down, 11f);

                        if (hitColliders.Length >= 2)
                        {
                            changePosition = true;
                        }

                        if (changePosition == false)
                        {
                            dead = new GameObject();
                            dead.transform.position = new Vector3(charPos.x + i1 + 1, charPos.y, charPos.z);
                            dead.AddComponent<BoxCollider>();
                            dead.GetComponent<BoxCollider>().size = new Vector3(.5f, .5f, .5f);
                            dead.GetComponent<BoxCollider>().enabled = true;
                            findTile = false;

                            positionX = (int) sourceCharacter.location.x - i1 - 1;

                            if (positionX >= 0)
                            {
                                dungeonMap[positionY, positionX] = 666;
                            }
                        }

                        changePosition = false;
                    }
                    i1++;
                }
            }

            #endregion

            i1 = 0;

            // Pause between choosing the spot and starting the body's movement.
            yield return new WaitForSeconds(.5f);

            int offset = 2;

            int rotateCoefficient = 100;
            int rotateCoefficient2 = -40;
            int rotateCoefficient3 = 125;

            float animationTime = 0;
            float timeCoefficent = .3f;
            float posDifference = 0;
            
            // The slide runs only if exactly one of column or row changed, at 0.3 s per cell. From
            // column 10 to 12, posDifference = -12 - -10 = -2 and animationTime = 0.6 s. If the
            // body stayed on its cell, animationTime stays 0 and no slide runs.
            if (startx != positionX && starty == positionY)
            {
                if (startx <= positionX)
                {
                    posDifference = -positionX - -startx;
                    animationTime = Mathf.Abs(posDifference) * timeCoefficent;
                }
                else
                {
                    posDifference = -positionX - -startx;
                    animationTime = Mathf.Abs(posDifference) * timeCoefficent;
                }

                // Slides along local x to -positionX, the negated column, with ease-out. The
                // marker box is destroyed when the slide completes.
                LeanTween.moveLocalX(sourceCharacter.gameObject, -positionX, animationTime).setEase(LeanTweenType.easeOutSine).onComplete = () =>
                {
                    if (dead != null)
                    {
                        Destroy(dead);
                    }
                };
            }
            else if (startx == positionX && starty != positionY)
            {
                if (starty <= positionY)
                {
                    posDifference = -positionY - -starty;
                    animationTime = Mathf.Abs(posDifference) * timeCoefficent;
                }
                else
                {
                    posDifference = -positionY - -starty;
                    animationTime = Mathf.Abs(posDifference) * timeCoefficent;
                }

                // Row changes slide along local z to positionY itself, not negated as the column
                // is.
                LeanTween.moveLocalZ(sourceCharacter.gameObject, positionY, animationTime).setEase(LeanTweenType.easeOutSine).onComplete = () =>
                {
                    if (dead != null)
                    {
                        Destroy(dead);
                    }
                };
            }
            // The hop runs in every case. The movable part rises to 2.5 × gridSize (5 for gridSize
            // 2) over half the slide time, then drops to -0.15 over the other half and plays the
            // move sound. With animationTime 0, both halves get zero duration.
            LeanTween.moveLocalY(sourceCharacter.movable.gameObject, 2.5f * sourceCharacter.gridSize, animationTime / 2).setEase(LeanTweenType.easeOutSine).onComplete = () =>
            {
                LeanTween.moveLocalY(sourceCharacter.movable.gameObject, -0.15f, animationTime / 2)
                    .setEase(LeanTweenType.easeInSine).onComplete = () =>
                    {
                        // Finds the sound controller by scene object name when the drop ends, so
                        // an object named SoundManager with a CharacterSoundController must exist
                        // at that point.
                        GameObject.Find("SoundManager").GetComponent<CharacterSoundController>().PlayMoveSound();
                    };
            };
            yield return new WaitForSeconds(.3f);

            // 0.3 s after the hop starts, the Rigidbody under the character is removed and every
            // transform in its hierarchy is moved to layer 11.
            if (sourceCharacter.gameObject.GetComponentInChildren<Rigidbody>() != null)
            {
                Destroy(sourceCharacter.gameObject.GetComponentInChildren<Rigidbody>());
            }

            Transform[] childrenTransform = sourceCharacter.gameObject.GetComponentsInChildren<Transform>();

            for (int i = 0; i < childrenTransform.Length; i++)
            {
                childrenTransform[i].gameObject.layer = 11;
            }

            yield return new WaitForSeconds(.1f);

            // As the last step, 0.1 s after the layer change, the dungeon event handler is updated
            // once.
            Global.dungeonEvent.Update();
        }
    }

    /// <summary>
    /// Chooses the player or monster defeat template and fills its first placeholder with the
    /// character's localized name. The name string itself serves as the localization key.
    /// </summary>
    public override void ActionLog()
    {
        string log = string.Empty;

        if (sourceCharacter == Global.player)
        {
            log = I2.Loc.ScriptLocalization.Get("Was defeated");
        }else
        {
            log = I2.Loc.ScriptLocalization.Get("Was defeated monster");
        }

        log = string.Format(log,
            I2.Loc.ScriptLocalization.Get(sourceCharacter.name));

        CombatLog.inst.AddText(new CombatLogText(log));

        // For a non-player death, each non-zero on-kill regeneration rate of the player is logged
        // as (int)(max × rate) in the heal color. For example, max health 200 and rate 0.05 log
        // 10.
        if (!(sourceCharacter is Player) && Global.player.regeneratesHealthWhenDefeatingEnemyByValue != 0f)
        {
            string str2 = string.Format(I2.Loc.ScriptLocalization.Get("Gem HP After Kill Log"),
                new CombatLogText(((int) (Global.player.health.max * Global.player.regeneratesHealthWhenDefeatingEnemyByValue)).ToString(),
                    CombatLog.inst.healColor));
            CombatLog.inst.AddText(new CombatLogText(str2));
        }

        // Mana follows the same rule, using the player's maximum mana.
        if (!(sourceCharacter is Player) && Global.player.regeneratesManaWhenDefeatingEnemyByValue != 0f)
        {
            string str2 = string.Format(I2.Loc.ScriptLocalization.Get("Gem MP After Kill Log"),
                new CombatLogText(((int)(Global.player.mana.max * Global.player.regeneratesManaWhenDefeatingEnemyByValue)).ToString(),
                    CombatLog.inst.healColor));
            CombatLog.inst.AddText(new CombatLogText(str2));
        }
    }

    #endregion
}
