/*
 * Splits a character in two. The coroutine looks for an orthogonally adjacent empty tile. If one
 * exists, ModifySourceCharacter shrinks the source's model and scales its stats, and after a pause
 * SplitSharacter builds a clone on that tile that copies the source's reduced size, stats,
 * generation and skills. Both halves then restart the Bifurcation cooldown, and the use is logged
 * either way. ModifySourceCharacter must run before SplitSharacter, because it sets sourceSize and
 * the generation that the clone copies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;

public class BifurcationAction : BuffAction 
{
    private Vector3 direction;
    private List<Vector3> positions;
    private List<Character> newCharacters;
    private Vector3 sourceSize;
    private float sizemodifier = 0.9f, statModefier=1.0f;
    private float splitTime = 0.75f;
       
    public BifurcationAction(Character source = null,
       BaseEntity target=null,
        params object[] actionParameters)
        : base(source, target, actionParameters)
    {
        newCharacters =new List<Character>();
    }

    public override IEnumerator Coroutine()
    {
        // Stats are scaled by one minus the skill's first effect modifier; for example, a modifier
        // of 0.3 leaves a factor of 0.7.
        statModefier -= currentSkill.effect[0].modifier;
        Vector3 newPos=Vector3.zero;
        FloorScript[] scripts = PathController.GetEmptyTiles(sourceCharacter.position,1,false);

        for (int i = 0; i < scripts.Length; i++)
        {
            if (scripts[i] != null)
            {
                direction = (sourceCharacter.position - scripts[i].transform.position).normalized;
                // A direction with zero x or zero z points at a straight neighbour, so diagonal
                // tiles are passed over and the first straight one wins.
                if (direction.x == 0 || direction.z == 0)
                {
                    newPos = scripts[i].transform.position;
                    break;
                }
            }
        }

        // Vector3.zero stands for no tile found. With no tile, nothing splits, but the use is
        // still logged and the action finishes.
        if (newPos != Vector3.zero)
        {
            GameObject effect = GameObject.Instantiate(ResourceManager.GetObject<GameObject>("BifurcationEffect")) as GameObject;
            effect.transform.position = sourceCharacter.movable.transform.position + new Vector3(0, 1f, 0);
            ModifySourceCharacter();

            yield return new WaitForSeconds(splitTime);
            
            Global.characterSound.PlayBifuractionSound();
            
            SplitSharacter(newPos);

            yield return new WaitForSeconds(splitTime);
        }
        DamageLog(sourceCharacter, damageData);
        if (sourceCharacter is Monster)
        {
            Monstropedia.inst.AccumulateDungeonMonsterDataCombat(damageData, sourceCharacter, true);
        }

        status = ActionStatus.Finished;
    }

    void DamageLog(Character selectedCharacter, DamageData damage)
    {
        List<CombatLogText> combatLogTexts = new List<CombatLogText>();
        string youString = ScriptLocalization.Get("you");
        string combatLogText = ScriptLocalization.Get("Use of skill without direct target");
        // The player appears as capitalized "you" with "use", and others by their localized name
        // with "uses". These fill placeholders 0 and 1 of the localized template, with the
        // coloured skill name as placeholder 2.
        string sourceCharacter = ((this.sourceCharacter == Global.player) ? ExtensionMethods.UppercaseFirst(youString) : ScriptLocalization.Get(this.sourceCharacter.name)).SetColor(CombatLog.inst.casterColor);
        string use = ((this.sourceCharacter == Global.player) ? ScriptLocalization.Get("use") : ScriptLocalization.Get("uses"));
        string skillName = ScriptLocalization.Get(damageData.skillName).SetColor(CombatLog.inst.skillNameColor);
        combatLogText = string.Format(combatLogText, sourceCharacter, use, skillName);
        combatLogTexts.Add(new CombatLogText(combatLogText));

        CombatLog.inst.AddText(combatLogTexts);
    }

    void SplitSharacter(Vector3 position)
    {
        Character clone = Character.Factory.Build(sourceCharacter.type, null, true);
        clone.ID = DungeonBuilder.characterID;
        clone.gameObject.transform.position = sourceCharacter.position;
        clone.countDefeated = false;
        clone.room = sourceCharacter.room;

        clone.inCombat = true;
        clone.room.characters.Add(clone);

        clone.entityType = sourceCharacter.entityType;
        clone.isRevealed = true;
        clone.generation = sourceCharacter.generation;

        // Stats are copied after ModifySourceCharacter has run, so the clone takes the source's
        // values as they stand after the split modifier.
        clone.strength = sourceCharacter.strength;
        clone.intellect = sourceCharacter.intellect;
        clone.agility = sourceCharacter.agility;
        clone.endurance = sourceCharacter.endurance;
        clone.luck = sourceCharacter.luck;
        clone.rank = sourceCharacter.rank;
        clone.nameplateController.SetNameplate(clone);
        for (int i = 0; i < sourceCharacter.skills.Length; i++)
        {
            // Skills are cloned by index, which keeps the clone and source skill arrays aligned
            // for the cooldown loop below. The clone's array must be at least as long as the
            // source's.
            clone.skills[i] = sourceCharacter.skills[i].Clone();
        }
        
        LeanTween.move(clone.gameObject, position, splitTime);
        LeanTween.moveLocalY(clone.gameObject, 0.3f, splitTime / 2).setEase(LeanTweenType.animationCurve);
        LeanTween.moveLocalY(clone.gameObject, 0f, splitTime / 2).setEase(LeanTweenType.animationCurve);
        // Marks the landing tile as occupied in the collision map as soon as the tweens start.
        PathController.ChangeCollisionMapTileState(new CollisionElement(position, true, sourceCharacter.gridSize));

        for (int j = 0; j < clone.skills.Length; j++)
        {
            if (clone.skills[j].name == "Bifurcation")
            {
                // Because indices line up, both halves restart the cooldown of the same
                // Bifurcation skill.
                sourceCharacter.skills[j].currentCooldown = sourceCharacter.skills[j].initialCooldown;
                clone.skills[j].currentCooldown = clone.skills[j].initialCooldown;
            }
        }
        Transform[] model = clone.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < model.Length; i++)
        {
            if (model[i].tag == "Model")
            {
                // sourceSize is the shrunken scale set in ModifySourceCharacter, so the clone
                // starts as small as its parent.
                model[i].localScale = sourceSize;
            }
        }
        MeshRenderer[] renderers = clone.gameObject.transform.GetComponentsInChildren<MeshRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // All renderers are switched on so the clone is visible straight away.
            renderers[i].enabled = true;
        }

        Global.dungeonController.characters.Add(clone);
        newCharacters.Add(clone);
    }

    void ModifySourceCharacter()
    {
        sourceCharacter.ModifyStats(statModefier,sourceCharacter);
		Transform[] model=sourceCharacter.gameObject.GetComponentsInChildren<Transform>();
		for(int i=0;i<model.Length;i++){
			if(model[i].tag=="Model"){
				// Each split shrinks the model to 90 percent, so two splits give 0.81 of the
				// original scale.
				model[i].localScale *= sizemodifier;
                sourceSize = model[i].localScale; 
			}
		}
        newCharacters.Add(sourceCharacter);
        // generation grows by one per split, and the clone later copies the incremented value.
        sourceCharacter.generation++;
    }
	
	static void ClearCharacterFromScene (Character character)
	{
		if (character.originRoom != null) {
			for (int i = 0; i < character.originRoom.characters.Count; ++i) {
				if (character.originRoom.characters [i] == character) {
					character.originRoom.characters.RemoveAt (i);
				}
			}
		}
		PathController.ChangeCollisionMapTileState (new CollisionElement (character.location, false, character.gridSize));
		
		for (int i = 0; i < Global.dungeonController.characters.Count; ++i) {
			if (character == Global.dungeonController.characters [i]) {
				Global.dungeonController.characters.RemoveAt (i);
			}
		}
		for (int i = 0; i < character.gameObject.transform.childCount; ++i) {
			if (character.gameObject.transform.GetChild (i).transform.name == "Main Camera") {
				character.gameObject.transform.GetChild (i).transform.parent=GameObject.Find("InterfaceScreens").transform;
			}
		}
		GameObject.Destroy (character.gameObject);
	}

    public override void ActionLog()
    {
    }
}
