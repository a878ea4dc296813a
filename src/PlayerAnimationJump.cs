/*
 * Each frame it looks up the player model by scene path and gives it an Animation holding the jump
 * clip if it has none. Pressing Space plays that clip.
 */
using UnityEngine;

public class PlayerAnimationJump : MonoBehaviour {

	private GameObject player;
	private Animation playerAnimation;
	public AnimationClip jump;

	void Update()
	{

		if (!player) {
			player = GameObject.Find ("MainPlayer/Movable/chip(Clone)");
		}

		if (player) {
			playerAnimation = player.GetComponent<Animation> ();

			// On the frame the component is added, playerAnimation stays null, so Space does
			// nothing until the next frame.
			if(!playerAnimation)
			{
				player.AddComponent<Animation>();
				player.GetComponent<Animation>().clip = jump;
				player.GetComponent<Animation>().AddClip(jump,jump.name);
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Space))
		{
			makeJump ();
		}
		
	}

	public void makeJump()
	{
		if (playerAnimation) {
			player.GetComponent<Animation> ().Play ();
		}
	}
}
