/*
 * Runs one step of a chain of tutorial hints. Start spawns one arrow per config and hides the
 * hint. chainStart shows the hint and its arrows once every predecessor has released it and the
 * start resources are present. The hint ends when all arrows report done or its timer runs out. It
 * then waits for the end resources, destroys its arrows, deactivates itself and starts the next
 * hint.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace game
{
public class CTutorialHint : MonoBehaviour {
	[SerializeField]
	public ResourceList needToStart;

	public float timeToEnd;

	public CTutorialHint nextHint;
	public ResourceList needToEnd;

	public TutorialArrowConfig[] TutorialArrowConfigs;
	
	public CTutorialArrow TutorialArrowPrefrab;
	CTutorialArrow[] TutorialArrows;


	bool isTimeActiv;

	int ActivateArowCount;

	int isChainStart = 0;
	bool isChainEnd = false;

	bool isStartWate = false;

	void Awake(){
		if (nextHint) {
			// Each hint whose nextHint is this one adds one here, and chainStart proceeds only
			// after as many calls have brought it to zero or below.
			nextHint.isChainStart++;
		}

	}

	// Use this for initialization
	void Start () {
		// A zero or negative time means no timer, and the hint then ends only through its arrows.
		isTimeActiv = timeToEnd > 0;
		ActivateArowCount = TutorialArrowConfigs.Length;

		TutorialArrows = new CTutorialArrow[ActivateArowCount];
		for (int i = 0, count = ActivateArowCount; i < count; i++) {
			TutorialArrows[i] = Instantiate(TutorialArrowPrefrab);

			TutorialArrows[i].transform.SetParent(transform.parent);
			TutorialArrows[i].InitializeByParent(this, TutorialArrowConfigs[i]);
		}
		selfShow(false);
		isStartWate = true;
	}
	
	void chainStart(){

		isChainStart--;
		if (isChainStart > 0) {
			return;
		}
		if (CLevelController.Instance.EnoughResources(needToStart) == false)
		{
			StartCoroutine(WaitResAndDo(needToStart,()=>{chainStart();}));
			return;
		}

		// A hint that already finished before its chain reached it forwards the start straight to
		// the next hint.
		if (isChainEnd) {
			if (nextHint) {
				nextHint.chainStart ();
			}
			return;
		}

		foreach (CTutorialArrow i in TutorialArrows) {
			i.Show ();
		}
		selfShow (true);
		isStartWate = false;
	}

	// Update is called once per frame
	void Update () {
		if (!isTimeActiv) {
			return;
		}
		// The countdown begins only after chainStart has shown the hint.
		if (isStartWate) {
			return;
		}
		timeToEnd -= Time.deltaTime;


		if (timeToEnd < 0) {
			GoNextHint ();
		}
	}

	void selfShow(bool isOn){
		foreach(Image i in transform.GetComponentsInChildren<Image>	(true)){
			i.gameObject.SetActive(isOn);
		}
	}

	public void hideHint(){
		selfShow(false);
		// With no arrows left, zeroing the timer lets GoNextHint get past its time check.
		if (ActivateArowCount<=0) {
			timeToEnd=0;
		}
	}
	
	public void SkipTutorial(){
		transform.parent.GetComponent<CTutorialControl>().ShowSkipMenu();
	}
	
	public void ArowDeactiv(){
		ActivateArowCount--;
		if (ActivateArowCount <= 0) {
			GoNextHint();
		}
	}

	void GoNextHint(){
		// Arrows that finish early still wait for the timer. With timeToEnd 5 and the arrows done
		// at 2 s, this returns, and Update calls it again once time passes 5 s.
		if(timeToEnd>0){
			return;
		}
		if(CLevelController.Instance.EnoughResources(needToEnd) == false){
			StartCoroutine(WaitResAndDo(needToEnd, ()=>{GoNextHint();}));
			return;
		}

		foreach(CTutorialArrow i in TutorialArrows)
			Destroy(i.gameObject);
		gameObject.SetActive(false);



		// If predecessors have not yet released this hint, the finish is stored in isChainEnd so
		// that a later chainStart passes through to the next hint.
		if (isChainStart<= 0) {
			if (nextHint){
				nextHint.chainStart();
				}
		}else{
			isChainEnd=true;}
	}

	IEnumerator WaitResAndDo(ResourceList need, SimpleDelegate p){
		// Waits while the dialog panel is open, then for at least one frame, then until the
		// resources are enough.
		while (CLevelController.Instance.GetComponent<CDialog>().dialog_panel.activeSelf) {
			yield return null;
		}
		do{
			yield return null;
		}while(CLevelController.Instance.EnoughResources(need)==false);
		p();
	}



	void chainOff()
	{
		HintOff ();
		gameObject.SetActive (false);
		if (nextHint)
			nextHint.chainOff();
	}

	public void HintOff(){
		selfShow(false);
		if (TutorialArrows == null) return;
		foreach(CTutorialArrow i in TutorialArrows){ if (i) Destroy(i.gameObject);}
		// Replacing the array leaves nothing for a later HintOff or GoNextHint to destroy.
		TutorialArrows = new CTutorialArrow[0];

	}


}
}
