/*
 * Drives the skip-tutorial dialog found under this object. Start wires its yes and no buttons to
 * close it, ShowSkipMenu raises and opens it, and confirming also turns off every tutorial hint
 * found in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class CTutorialControl : MonoBehaviour {
	GameObject skipTutorialMenu;
	Canvas _canvas;
	// Use this for initialization
	void Start () {
		skipTutorialMenu = transform.Find("Skip_tutorial").gameObject;
		Transform skipTutorialMenuBody = skipTutorialMenu.transform.GetChild(0);
		Button yesButton = skipTutorialMenuBody.Find("yes_button").GetComponent<Button>();
		Button noButton = skipTutorialMenuBody.Find("no_button").GetComponent<Button>();

		yesButton.onClick.AddListener(()=>{skipTutorialMenu.SetActive(false);});
		yesButton.onClick.AddListener(allHintOff);

		noButton.onClick.AddListener(()=>{skipTutorialMenu.SetActive(false);});
		
		_canvas = gameObject.GetComponent<Canvas>();
	}


	public void ShowSkipMenu(){
		// Being the last sibling draws it above the other children of the same parent.
		skipTutorialMenu.transform.SetAsLastSibling();

		skipTutorialMenu.SetActive(true);
	}

	public void OffTutorial(){
	}

	private void allHintOff(){
		// FindObjectsOfType returns only active objects, so hints that are already disabled are
		// not touched.
		CTutorialHint[] hints = FindObjectsOfType<CTutorialHint>();
		foreach (CTutorialHint hint in hints) {
			hint.HintOff();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
}
