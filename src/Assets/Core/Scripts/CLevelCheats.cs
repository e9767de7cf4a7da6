/*
 * Keyboard cheats for testing a level. The component destroys itself at Start unless cheat mode is
 * on or no CLevelsConfig instance exists. Number keys add 50 of the matching resource, Enter
 * completes the level, and keypad plus and minus double or halve Time.timeScale.
 */
using UnityEngine;

namespace game
{
public class CLevelCheats : MonoBehaviour {
	public Sprite[] cheatsResources;
	
	// Use this for initialization
	void Start () {
		bool is_cheats_mode = GameController.isGamePlayCheats;
	
		if (!is_cheats_mode && CLevelsConfig.Instance) {
			GameObject.Destroy(this); 
		}
	}
	
	// Update is called once per frame
	void Update () {
		for (int i = 0; i < cheatsResources.Length; i++) {
			// Because Alpha1 + i is used, the first sprite in the array is mapped to key 1, the
			// second to key 2, and so on.
			if (Input.GetKeyUp(KeyCode.Alpha1 + i)) {
				CLevelController.Instance.AddResource(new ResourceList(cheatsResources[i], 50));
			}
		}
		
		if (Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Return)) {
			CLevelController.Instance.setLevelComplete();
		}
		
		if (Input.GetKeyUp(KeyCode.KeypadPlus)) {
			Time.timeScale *= 2f;
		}
		if (Input.GetKeyUp(KeyCode.KeypadMinus)) {
			Time.timeScale /= 2f;
		}
	}
}
}
