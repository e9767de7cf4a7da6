/*
 * Gives panels of Image items mouse hover and click handling by distance to each item, not
 * per-item colliders. A subclass registers named child groups with AddGroup and then calls
 * PanelAwake, which fills each group from its named child, picks up the Tip object and its texts,
 * and keeps the first group as Items. OnMouseOver finds the first item within range, calls the
 * Panel hooks and moves the tip there, and falls back to OnMouseExit when none is in range. The
 * Tip component separately binds three child texts by name for setText.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace game
{
	public abstract class ItemsPanel : MonoBehaviour {
		/// <summary>
		/// Panel which have list of GameObjects with Image component.
		/// In all Images panel make field OnMouseOver procedures
		/// </summary>

		public float itemSize;
		protected List<Image> Items = null;
		private List<KeyValuePair<string,List<Image>>> GroupsAndNames = new List<KeyValuePair<string, List<Image>>>();
		protected GameObject Tip = null;
		protected List<Text> TipTexts = new List<Text>();

		protected bool isFirstEnable = true;
		private int lastIndex = 0;
		/// <summary>
		/// Groups are held only until PanelAwake, which clears the list after using it.
		/// </summary>
		protected void AddGroup(string name, List<Image> group ){GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name,group));}

		protected void PanelAwake() {
			foreach (KeyValuePair<string, List<Image>> entry in GroupsAndNames) {
				GameObject go = CommonIncludes.getChildGameObject (gameObject, entry.Key);
				if (go != null) {
					entry.Value.AddRange(go.GetComponentsInChildren<Image> ());
				}
			}

			GameObject tipObj = CommonIncludes.getChildGameObject(gameObject, "Tip");
			Tip = tipObj.gameObject;
			TipTexts.AddRange (tipObj.GetComponentsInChildren<Text>());

			// Hides the tip at startup; Tip must already be set, because OnMouseExit uses it
			// without a null check.
			OnMouseExit ();
			// Only the first registered group becomes Items; the other groups are filled but not
			// tracked by this class.
			if (GroupsAndNames.Count>0) { Items = GroupsAndNames [0].Value;}
				
			GroupsAndNames.Clear ();
		}

		void OnEnable(){
			// The first enable happens before Start, so Start makes the first PanelOnEnable call
			// and later enables make it here.
			if (isFirstEnable) {
				return;
			}
			PanelOnEnable ();
		}

		void Start(){
			transform.localPosition = new Vector3 (0, 0, -0.1f);
			isFirstEnable = false;
			PanelOnEnable ();
		}

		void OnMouseOver() {
			Vector2 currfentMousePos =Camera.main.ScreenToWorldPoint (Input.mousePosition);

			for (int i=0;i<Items.Count;i++){
				Image item = Items[i];
				Vector2 pos =item.transform.position;
				// itemSize is compared with the squared distance, so the hit radius is its square
				// root; itemSize 4 gives a radius of 2 world units.
				if ((pos-currfentMousePos).sqrMagnitude<itemSize){

					if (Input.GetKeyDown(KeyCode.Mouse0)){
						PanelOnMouseDown (i);
					}
					// Moving onto a different item first runs the exit path for the old one.
					if (lastIndex!=i){
						OnMouseExit ();
					}
					PanelOnMouseOver (i);
					ShowTip (item.transform.position);
					lastIndex=i;
					return;
				} 

			}
			OnMouseExit ();
		}



		internal virtual void ShowTip(Vector3 position){
			if (Tip==null) return;
			Tip.transform.position =position;
			Tip.gameObject.SetActive (true);
		}
		internal virtual void OnMouseExit(){
			Tip.gameObject.SetActive(false);
			PanelOnMouseExit ();
		}


		internal virtual void PanelOnEnable(){;}
		internal virtual void PanelOnMouseOver(int index){;}
		internal virtual void PanelOnMouseDown(int index){;}
		internal virtual void PanelOnMouseExit(){;}



	}

	public class Tip:MonoBehaviour {
		Text[] texts;
		void Awake(){
			texts = new Text[3];
			foreach (Text tx in this.gameObject.GetComponentsInChildren<Text> (true)) {
				if (tx.name == "Name") {
					texts [0] = tx;
				} if (tx.name == "Text") {
					texts [1] = tx;
				} if (tx.name == "Result") {
					texts [2] = tx;
				} 
			}	
			gameObject.SetActive (false);
		}
		/// <summary>
		/// tipText needs at least three entries, in the order Name, Text, Result.
		/// </summary>
		internal void setText(string[] tipText){ for (int i = 0; i < texts.Length; i++) {
				texts [i].text = tipText [i]; }
		}
	}

}
