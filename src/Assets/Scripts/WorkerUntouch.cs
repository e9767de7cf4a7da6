/*
 * Marks a worker as untouchable. It tints every material on the "body" and "head_shape" renderers
 * with invisible_color and toggles the worker's "invisible_particle" effect. Materials are
 * collected on first use, and normal_color is replaced by the body's first material colour at that
 * moment. updateUntouch collects the materials again and reapplies the current flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace game
{
	public class WorkerUntouch : MonoBehaviour {
		
		public bool untouch_enabled = false;

		Color invisible_color = CommonIncludes.ConvertColor(255f, 255f, 255f, 100f);
		Color normal_color = CommonIncludes.ConvertColor (255f, 255f, 255f, 255f);
		
		List<Material> all_materials;

		

		public void enableUntouch (bool b)
		{
			// Materials are collected lazily, so enabling works even when called right after
			// AddComponent.
			if (all_materials == null) createMaterials ();
			untouch_enabled = b;

			Color c = b ? invisible_color : normal_color;



			all_materials.ForEach (mat => mat.color = c);

			GetComponent<CWorker>().setEffectByName("invisible_particle",b);

		}


		void createMaterials() {
			all_materials = new List<Material>();
			GameObject body = CommonIncludes.getChildGameObject (gameObject, "body");
			if (body) {
				Material[] materials;
				materials = body.GetComponent<SkinnedMeshRenderer> ().materials;
				all_materials.AddRange (materials);
				// Records the untinted colour that switching back restores.
				normal_color = materials [0].color;
			}
			GameObject head = CommonIncludes.getChildGameObject (gameObject, "head_shape");
			if (head) {
				Material[] materials;
				materials = head.GetComponent<SkinnedMeshRenderer> ().materials;
				all_materials.AddRange (materials);
			}

		}

		public void updateUntouch() {
			createMaterials ();
			enableUntouch (untouch_enabled);
		
		}
		

	}

}
