/*
 * Places and animates an arrow that points at a tutorial target, which is a button or a universal
 * object's main image, and tells its owning hint when the arrow is done. The hint creates the
 * arrow, calls InitializeByParent and later Show. After that, Update shows the image only while
 * the target is active and bobs it up and down. The stop count drops once per click on the target
 * button, or once per stage change of the universal object, and reaching zero calls the hint's
 * ArowDeactiv and hides the arrow.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
public class CTutorialArrow : MonoBehaviour {
	Button tipButton;
	string tipObjectName;
	GameObject tipObject;
	CUniversalObject universalObject;
	bool isUniversalObject;
	bool isShow;
	CTutorialHint parent;
	Image self;
	int lastUOStage;
	int stopCount=1;
	float time;

	Transform arrowTransform;

	/// <summary>
	/// The target is resolved in order: a given button, then a button found by name among the level
	/// controller's children, including inactive ones, then a universal object, which overrides the
	/// target object. The name search does not stop at a match, so the last button with that name
	/// wins.
	/// </summary>
	public void InitializeByParent(CTutorialHint _parent, TutorialArrowConfig config){
		tipButton = config.tipButton;
		tipObjectName = config.tipObjectName;
		universalObject = config.universalObject;
		stopCount = config.stopCount;
			
		gameObject.GetComponentInChildren<Image> ().enabled = false;

		parent = _parent;

		if (tipButton){
			tipObject = tipButton.gameObject;
		}else if(tipObjectName!=string.Empty){
			Debug.Log("Find Button Name "+ tipObjectName);
			Button[] buttons = CLevelController.Instance.transform.GetComponentsInChildren<Button>(true);
			foreach(Button button in buttons){
				if(button.name != tipObjectName){
					continue;
				}
				tipButton = button;
			}
			Debug.Log(buttons.Length.ToString());
			Debug.Log(tipButton.ToString());
			tipObject = tipButton.gameObject;
			if(!tipButton){
				parent.ArowDeactiv();
			}
		}

		if(tipButton != null){
			tipButton.onClick.AddListener(()=>{decriseStopCount();});
		}

		if (universalObject) {
			Debug.Log(universalObject.name);
			Transform main_image_trans = universalObject.transform.Find("main_image");
			if(main_image_trans){
				tipObject = main_image_trans.gameObject;
			}else{
				tipObject = universalObject.gameObject;
			}
			// Stores the current stage so that Update can count each later change as one stop.
			lastUOStage = universalObject.config.current_stage;
			isUniversalObject = true;
		}

		SetTransform ();
		isShow = false;
		
		// A stop count of zero or less already counts as finished for the parent.
		if(stopCount <= 0)
		{
			parent.ArowDeactiv();
		}
		
		self = gameObject.GetComponentInChildren<Image> ();

		if(config.isHide){
			self.gameObject.SetActive(false);
		}
		arrowTransform = transform.GetChild(0);
	}



	public void Show(){
		isShow = true;
		if (transform.position.y > 4.5) {
			transform.localRotation = Quaternion.Euler(0f,0f,120f);
		}
	}

	void SetTransform(){
		if(tipButton != null){
			transform.SetParent(tipObject.transform);
		}
		transform.localScale = Vector3.one;
		transform.position = tipObject.transform.position;
		// Casting to Vector2 drops z, so the arrow sits at local z 0 under its parent.
		transform.localPosition = (Vector2)transform.localPosition;

	}

	void decriseStopCount(){
		stopCount--;
		if(stopCount <= 0)
		{
			parent.ArowDeactiv();
			gameObject.SetActive(false);
		}
	}

	void Update(){
		if(self  == null || tipObject == null){
			if(tipObjectName != string.Empty){
				Debug.Log("Err "+tipObjectName);
			}

		}
		
		// The image is enabled only after Show has been called and while the target is active in
		// the hierarchy.
		self.enabled = !(!isShow || tipObject.activeInHierarchy == false);

		upAndDown();
		if (!isUniversalObject)
			return;
		if (lastUOStage != universalObject.config.current_stage) {
			lastUOStage = universalObject.config.current_stage;
			decriseStopCount();
		}
	}

	void upAndDown(){
		// Unscaled time keeps the bobbing going when the time scale is zero. The phase grows by 2
		// per second, so one 25-unit sine swing lasts about 3.14 seconds.
		time += Time.unscaledDeltaTime*2;
		arrowTransform.localPosition = new Vector3(0,Mathf.Sin(time) * 25);
	}
}
}
